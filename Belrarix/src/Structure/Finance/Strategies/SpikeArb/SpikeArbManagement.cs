using System.Collections.Concurrent;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Toolbox.Collections;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    /// <summary>
    /// Builds and updates the SpikeArbStocks, one per symbol, each subscribed to its stock's bids,
    /// asks and phases, and records their fills.
    /// </summary>
    public class SpikeArbManagement
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Fields
        private readonly IMarketFeedAdaptor _marketFeed;
        private readonly ConcurrentDictionary<string, SpikeArbStock> _strategies = new ConcurrentDictionary<string, SpikeArbStock>();
        private ConcurrentObservableCollection<SpikeArbFill> _executions = new ConcurrentObservableCollection<SpikeArbFill>();
        private System.Windows.Data.ListCollectionView _viewExecutions;
        #endregion

        public SpikeArbManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed, SmartStoplossManagement smartStoploss)
        {
            _marketFeed = marketFeed;
            TradingFeed = tradingFeed;
            SmartStoploss = smartStoploss;
            ViewSettings = new ConcurrentObservableDictionary<string, SpikeArbStockView>();
        }

        #region Properties
        public ConcurrentDictionary<string, SpikeArbStock> Strategies { get { return _strategies; } }

        public ConcurrentObservableDictionary<string, SpikeArbStockView> ViewSettings { get; set; }

        /// <summary>
        /// Set by the UI only. Its source collection is where fills are recorded from then on, so
        /// the trading path never touches the view itself.
        /// </summary>
        public System.Windows.Data.ListCollectionView ViewExecutions
        {
            get { return _viewExecutions; }
            set
            {
                _viewExecutions = value;
                _executions = (ConcurrentObservableCollection<SpikeArbFill>)value.SourceCollection;
            }
        }

        internal ITradingFeedAdaptor TradingFeed { get; private set; }

        internal SmartStoplossManagement SmartStoploss { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds and subscribes the stock on its first call, then applies the settings: the venue
        /// switches and the four collars (enabled, value, percent, window), in the order of the
        /// settings table. The id stays as first given.
        /// </summary>
        public SpikeArbStock AddOrUpdate(int id, StockSecurity stock, bool isEnabledPrimary, bool isEnabledChix, bool isEnabledBats,
            bool mainEnabled, decimal mainBandValue, decimal mainBandPercent, decimal mainBandWindow,
            bool upperEnabled, decimal upperBandValue, decimal upperBandPercent, decimal upperBandWindow,
            bool lowerEnabled, decimal lowerBandValue, decimal lowerBandPercent, decimal lowerBandWindow,
            bool lowerPlusEnabled, decimal lowerPlusBandValue, decimal lowerPlusBandPercent, decimal lowerPlusBandWindow)
        {
            Log.Info("AddOrUpdate SpikeArbStock {0} Id({1}) venues {2}/{3}/{4}", stock, id, isEnabledPrimary, isEnabledChix, isEnabledBats);
            SpikeArbStock strategy = _strategies.GetOrAdd(stock.Symbol, symbol =>
            {
                var created = new SpikeArbStock(this, id, stock);
                _marketFeed.SubscribeBid(stock, created);
                _marketFeed.SubscribeAsk(stock, created);
                _marketFeed.SubscribePhase(stock, created);
                ViewSettings.AddOrUpdate(symbol, key => created.View, (key, view) => created.View);
                return created;
            });

            strategy.ListingPrimary.IsEnabled = isEnabledPrimary;
            strategy.ListingChix.IsEnabled = isEnabledChix;
            strategy.ListingBats.IsEnabled = isEnabledBats;
            strategy.SetCollar(strategy.Collar1, mainEnabled, mainBandValue, mainBandPercent, mainBandWindow);
            strategy.SetCollar(strategy.Collar2, upperEnabled, upperBandValue, upperBandPercent, upperBandWindow);
            strategy.SetCollar(strategy.Collar3, lowerEnabled, lowerBandValue, lowerBandPercent, lowerBandWindow);
            strategy.SetCollar(strategy.Collar4, lowerPlusEnabled, lowerPlusBandValue, lowerPlusBandPercent, lowerPlusBandWindow);
            return strategy;
        }

        /// <summary>
        /// Cancels every resting entry; open fills keep their stoplosses.
        /// </summary>
        public void StopStrategy()
        {
            foreach (SpikeArbStock strategy in _strategies.Values) strategy.StopStrategy();
        }

        public void RemoveAll()
        {
            foreach (SpikeArbStock strategy in _strategies.Values)
            {
                _marketFeed.UnsubscribeBid(strategy.Stock, strategy);
                _marketFeed.UnsubscribeAsk(strategy.Stock, strategy);
                _marketFeed.UnsubscribePhase(strategy.Stock, strategy);
            }
            _strategies.Clear();
            ViewSettings.Clear();
        }
        #endregion

        internal void AddFill(SpikeArbFill fill)
        {
            _executions.Add(fill);
        }
    }
}
