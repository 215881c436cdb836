/*
 * Holds a security's reference data, its listings keyed by exchange, and a StockWatch of its own
 * that is separate from every listing's.
 */
using System.Collections.Concurrent;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Structure.Finance.Prices;

namespace Belrarix.Objects.Finance.Assets.Stock
{
    /// <summary>
    /// A security with its reference data, its listings by exchange and its own prices.
    /// </summary>
    public class StockSecurity : IStock
    {
        private Phase _phase;

        public StockSecurity(string symbol, MarketMIC market)
        {
            Symbol = symbol;
            Market = market;
            // Starts empty and is filled by callers. The exchange key allows at most one listing
            // per exchange.
            Listings = new ConcurrentDictionary<ExchangeMIC, StockListing>();
            // Built with the security itself as the watched stock.
            Prices = new StockWatch(this);
        }

        public string Symbol { get; private set; }

        public MarketMIC Market { get; private set; }

        public Currency Currency { get; set; }

        public string Index { get; set; }

        public string Sector { get; set; }

        public string IndustryGroup { get; set; }

        public string Industry { get; set; }

        public string ISIN { get; set; }

        public ConcurrentDictionary<ExchangeMIC, StockListing> Listings { get; private set; }

        public StockWatch Prices { get; private set; }

        public Phase Phase
        {
            get { return _phase; }
            // Each set keeps the value it replaces in PhasePrevious.
            set { PhasePrevious = _phase; _phase = value; }
        }

        public Phase PhasePrevious { get; private set; }

        public override string ToString()
        {
            return Symbol;
        }
    }
}
