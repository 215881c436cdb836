using System;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Toolbox.Collections;

namespace Belrarix.Structure.Finance.Strategies
{
    /// <summary>
    /// What the Terrapin, Dastan and Moss managers share: their stocks by database id, each
    /// subscribed to its last prices, the units the stocks open, and one StrategyUnitSummary per
    /// strategy.
    /// </summary>
    public abstract class StrategyManagement<TStock, TUnit>
        where TStock : Strategy, IMarketUpdateLast
        where TUnit : IStrategyUnit
    {
        #region Fields
        private readonly IMarketFeedAdaptor _marketFeed;
        protected readonly ITradingFeedAdaptor _tradingFeed;
        private ConcurrentObservableCollection<TUnit> _units = new ConcurrentObservableCollection<TUnit>();
        private System.Windows.Data.ListCollectionView _viewUnits;
        #endregion

        protected StrategyManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed)
        {
            _marketFeed = marketFeed;
            _tradingFeed = tradingFeed;
        }

        #region Properities
        public ConcurrentObservableDictionary<Guid, TStock> Strategies { get; set; }
        public ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> ViewUnitSummary { get; set; }

        /// <summary>
        /// Set by the UI only. Its source collection is where AddStrategyUnit records the units
        /// from then on, so the trading path never touches the view itself.
        /// </summary>
        public System.Windows.Data.ListCollectionView ViewUnits
        {
            get { return _viewUnits; }
            set
            {
                _viewUnits = value;
                _units = (ConcurrentObservableCollection<TUnit>)value.SourceCollection;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Records the unit and adds it to its strategy's summary, which the first unit creates
        /// and subscribes to the security's last prices.
        /// </summary>
        public void AddStrategyUnit(TUnit unit)
        {
            _units.Add(unit);

            ViewUnitSummary.AddOrUpdate(unit.Strategy, key =>
            {
                var summary = new StrategyUnitSummary(key, unit.Name);
                _marketFeed.SubscribeLast(key.Security, summary);
                summary.AddUnit(unit);
                return summary;
            }, (key, value) =>
            {
                value.AddUnit(unit);
                return value;
            });
        }

        public void RemoveAll()
        {
            foreach (var pair in Strategies)
            {
                _marketFeed.UnsubscribeLast(pair.Value.Security, pair.Value);
            }
            Strategies.Clear();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Adds the stock that create builds and subscribes it to its last prices, or passes the
        /// stock already under id to update.
        /// </summary>
        protected TStock AddOrUpdate(Guid id, Func<TStock> create, Action<TStock> update)
        {
            if (Strategies == null)
            {
                Strategies = new ConcurrentObservableDictionary<Guid, TStock>();
            }

            return Strategies.AddOrUpdate(id, key =>
            {
                TStock stock = create();
                _marketFeed.SubscribeLast(stock.Security, stock);
                return stock;
            }, (key, stock) =>
            {
                update(stock);
                return stock;
            });
        }

        protected void Remove(TStock strategy, Guid id)
        {
            _marketFeed.UnsubscribeLast(strategy.Security, strategy);
            Strategies.TryRemove(id);
        }
        #endregion
    }
}
