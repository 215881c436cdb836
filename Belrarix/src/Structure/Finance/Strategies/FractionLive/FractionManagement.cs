/*
 * Keeps the live fraction strategies keyed by database id and connects each one to the market feed
 * for last-price updates. It also hands each strategy the trading feed through its constructor.
 * AddOrUpdate creates a strategy for a new id or rewrites the tuning parameters of the stored one.
 * Remove and RemoveAll unsubscribe a strategy from last prices before dropping its entry.
 * AddStrategyUnit feeds the unit view and a per-strategy summary, which also subscribes to last
 * prices for that strategy's security. Nothing here creates the unit view or the summary
 * dictionary, so both must be assigned before any unit is added.
 */
using System;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Toolbox.Collections;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.FractionLive
{
    public class FractionManagement
    {
        /// <summary>
        /// Session times of day: bars from 08:00, no entry from 16:27, open units exit from 16:45.
        /// </summary>
        public static readonly TimeSpan TIME_BARS_START = TimeSpan.FromHours(8);
        public static readonly TimeSpan TIME_LAST_ENTRY = new TimeSpan(16, 27, 0);
        public static readonly TimeSpan TIME_EXIT_ALL = new TimeSpan(16, 45, 0);

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Private fields
        private IMarketFeedAdaptor _marketFeed;
        private ITradingFeedAdaptor _tradingFeed;
        #endregion

        public FractionManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed)
        {
            _marketFeed = marketFeed;
            _tradingFeed = tradingFeed;
        }

        #region Properities
        public bool IsLoaded { get; private set; }
        public bool IsStarted { get; private set; }
        public ConcurrentObservableDictionary<Guid, FractionStock> Strategies { get; set; }
        public ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> ViewUnitSummary { get; set; }
        public System.Windows.Data.ListCollectionView ViewUnits { get; set; }
        
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns null without touching the dictionary when the security has no BATE listing, so
        /// callers must check the result.
        /// </summary>
        public FractionStock AddOrUpdate(Guid id, StockSecurity security, string account, int unitValue, int rsiTop, int rsiBottom, int rsiRetrace, int bollyPeriod, double bollyStdDevs)
        {
            // Created lazily here because the property has no initializer and can also be set from
            // outside.
            if (Strategies == null)
            {
                Strategies = new ConcurrentObservableDictionary<Guid, FractionStock>();
            }

            if (!security.Listings.ContainsKey(ExchangeMIC.BATE))
            {
                Log.Info("Failed to create FractionStock {0} as couldn't not find a BATSEU listing", security);
                return null;
            }

            Log.Info("Creating FractionStock {0} with a UnitValue({1}), RSITop({2}), RSIBottom({3}), RSIRetrace({4}), BollyPeriod({5}), BollySTDEV({6})",
                security, unitValue, rsiTop, rsiBottom, rsiRetrace, bollyPeriod, bollyStdDevs);
            // The add delegate builds the strategy with this manager and the trading feed, then
            // subscribes it to last prices for the security. The update delegate never changes the
            // stored security, account or subscription.
            return Strategies.AddOrUpdate(id, key =>
            {
                FractionStock opp = new FractionStock(this, _tradingFeed, security, id, account, unitValue, rsiTop, rsiBottom, rsiRetrace, bollyPeriod, bollyStdDevs);
                _marketFeed.SubscribeLast(security, opp);
                return opp;
            }, (key, inStrategy) =>
            {
                // Parameters change only when the stored strategy's DatabaseId equals the id
                // passed in; otherwise the stored entry is returned unchanged.
                if (id == inStrategy.DatabaseId)
                {
                    inStrategy.UnitValue = unitValue;
                    inStrategy.RSITop = rsiTop;
                    inStrategy.RSIBottom = rsiBottom;
                    inStrategy.RSIRetrace = rsiRetrace;
                    inStrategy.BollyPeriod = bollyPeriod;
                    inStrategy.BollySTDEV = bollyStdDevs;
                }
                return inStrategy;
            });
        }

        /// <summary>
        /// The cast throws InvalidCastException if the view was built over any other kind of source
        /// collection.
        /// </summary>
        public void AddStrategyUnit(FractionUnit unit)
        {
            ((ConcurrentObservableCollection<FractionUnit>)ViewUnits.SourceCollection).Add(unit);

            // The first unit of a strategy creates its summary and subscribes that summary to last
            // prices; later units are only appended to it.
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

        /// <summary>
        /// Unsubscribes the strategy from last prices first, then removes it using its DatabaseId
        /// as the key.
        /// </summary>
        public void Remove(FractionStock strategy)
        {
            _marketFeed.UnsubscribeLast(strategy.Security, strategy);
            Strategies.TryRemove(strategy.DatabaseId);
        }

        public void RemoveAll()
        {
            // Each stored strategy is unsubscribed before the single Clear, so none keeps a
            // market-feed subscription after the dictionary is emptied.
            foreach (var pair in Strategies)
            {
                _marketFeed.UnsubscribeLast(pair.Value.Security, pair.Value);
            }
            Strategies.Clear();
        }

        #endregion

    }
}
