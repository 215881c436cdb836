using System.Collections.Generic;
using System.Linq;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    /// <summary>
    /// One stock under SpikeArb: its primary, Chi-X and BATS listings and four collars. The
    /// stock's bids, asks and auctions go to every collar; switching a venue off pauses the
    /// collars there.
    /// </summary>
    public class SpikeArbStock : Strategy, IMarketUpdateBid, IMarketUpdateAsk, IMarketUpdatePhase
    {
        /// <summary>
        /// Collar1 to Collar4, the main, upper, lower and lower-plus bands of the settings.
        /// </summary>
        public enum SpikeArbCollar { Main, Upper, Lower, LowerPlus }

        /// <summary>
        /// Where a filled entry's stoploss exits, in percent of the gap between the fill price and
        /// the touch the entry was priced from: Target back towards the touch, Stop the other way.
        /// </summary>
        public class ExitPercentages
        {
            public ExitPercentages(double target, double stop)
            {
                Target = target;
                Stop = stop;
            }

            public double Target { get; private set; }

            public double Stop { get; private set; }
        }

        private readonly SpikeArbLeg[] _collars;
        private ExitPercentages _exits = new ExitPercentages(100, 100);

        /// <summary>
        /// The primary listing is the stock's first by priority off Chi-X and BATS; a venue the
        /// stock is not yet listed on holds no listing. The collars start disabled, paused and unset.
        /// </summary>
        public SpikeArbStock(SpikeArbManagement manager, int id, StockSecurity stock)
            : base(stock)
        {
            Manager = manager;
            Id = id;
            Stock = stock;
            ListingPrimary = new SpikeArbStockListing(FindPrimary());
            ListingChix = new SpikeArbStockListing(stock.Listings.GetValueOrDefault(ExchangeMIC.CHIX));
            ListingBats = new SpikeArbStockListing(stock.Listings.GetValueOrDefault(ExchangeMIC.BATE));
            Collar1 = new SpikeArbLeg(this, SpikeArbCollar.Main, 0, 0, 0);
            Collar2 = new SpikeArbLeg(this, SpikeArbCollar.Upper, 0, 0, 0);
            Collar3 = new SpikeArbLeg(this, SpikeArbCollar.Lower, 0, 0, 0);
            Collar4 = new SpikeArbLeg(this, SpikeArbCollar.LowerPlus, 0, 0, 0);
            _collars = new[] { Collar1, Collar2, Collar3, Collar4 };
            ListingPrimary.OnEnabledChanged += isEnabled => { foreach (SpikeArbLeg leg in _collars) leg.IsPausedPrimary = !isEnabled; };
            ListingChix.OnEnabledChanged += isEnabled => { foreach (SpikeArbLeg leg in _collars) leg.IsPausedChix = !isEnabled; };
            ListingBats.OnEnabledChanged += isEnabled => { foreach (SpikeArbLeg leg in _collars) leg.IsPausedBats = !isEnabled; };
            View = new SpikeArbStockView(this);
            OnPhaseChange(stock);
        }

        #region Properties
        public SpikeArbManagement Manager { get; private set; }

        /// <summary>
        /// The stock's database id.
        /// </summary>
        public new int Id { get; private set; }

        public StockSecurity Stock { get; private set; }

        public SpikeArbStockListing ListingPrimary { get; private set; }

        public SpikeArbStockListing ListingChix { get; private set; }

        public SpikeArbStockListing ListingBats { get; private set; }

        public SpikeArbLeg Collar1 { get; private set; }

        public SpikeArbLeg Collar2 { get; private set; }

        public SpikeArbLeg Collar3 { get; private set; }

        public SpikeArbLeg Collar4 { get; private set; }

        public SpikeArbStockView View { get; private set; }

        /// <summary>
        /// 100 and 100 unless set: take profit at the touch, stop out as far beyond the entry.
        /// Fills from then on exit at the new percentages.
        /// </summary>
        public ExitPercentages Exits
        {
            get { return _exits; }
            set
            {
                _exits = value;
                foreach (SpikeArbLeg leg in _collars) leg.ChangeExits(value);
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// The listing a venue quotes on: the one it was built with, else the stock's listing
        /// there now (a stock listed after it was added).
        /// </summary>
        internal StockListing GetListing(SpikeArbStockListing venue)
        {
            if (venue.Listing != null) return venue.Listing;
            if (venue == ListingChix) return Stock.Listings.GetValueOrDefault(ExchangeMIC.CHIX);
            if (venue == ListingBats) return Stock.Listings.GetValueOrDefault(ExchangeMIC.BATE);
            return FindPrimary();
        }

        /// <summary>
        /// A new band cancels the collar's orders; the collar then quotes from the next price if
        /// enabled, and a stopped stock quotes again.
        /// </summary>
        internal void SetCollar(SpikeArbLeg leg, bool isEnabled, decimal value, decimal percentage, decimal window)
        {
            leg.SetCollar((double)percentage, (double)value, (double)window);
            leg.IsEnabled = isEnabled;
            leg.IsPaused = false;
        }

        /// <summary>
        /// Pausing cancels every collar's orders on every venue.
        /// </summary>
        internal void StopStrategy()
        {
            foreach (SpikeArbLeg leg in _collars) leg.IsPaused = true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The stock's first listing by priority off Chi-X and BATS.
        /// </summary>
        private StockListing FindPrimary()
        {
            return Stock.Listings.Where(p => p.Key != ExchangeMIC.CHIX && p.Key != ExchangeMIC.BATE)
                .OrderBy(p => p.Value.Priority).Select(p => p.Value).FirstOrDefault();
        }
        #endregion

        #region Market events
        /// <summary>
        /// A price of 0 (an empty side of the book) is no price.
        /// </summary>
        public void OnPriceBid(IStock stock, PriceVolume bid)
        {
            if (bid.Price > 0)
                foreach (SpikeArbLeg leg in _collars) leg.OnPriceBid(bid);
        }

        public void OnPriceAsk(IStock stock, PriceVolume ask)
        {
            if (ask.Price > 0)
                foreach (SpikeArbLeg leg in _collars) leg.OnPriceAsk(ask);
        }

        /// <summary>
        /// Any auction phase stops the collars; leaving it lets them quote from the next price.
        /// </summary>
        public void OnPhaseChange(IStock stock)
        {
            bool isAuction = stock.Phase == Phase.OpeningAuction || stock.Phase == Phase.ClosingAuction
                || stock.Phase == Phase.IntradayAuction || stock.Phase == Phase.Auction;
            foreach (SpikeArbLeg leg in _collars) leg.IsAuction = isAuction;
            View.IsAuction = isAuction;
        }
        #endregion
    }
}
