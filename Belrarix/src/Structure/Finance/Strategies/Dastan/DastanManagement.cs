using System;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Dastan
{
    /// <summary>
    /// Builds, updates and removes the DastanStocks and records the units they open.
    /// </summary>
    public class DastanManagement : StrategyManagement<DastanStock, DastanUnit>
    {
        /// <summary>
        /// Session times of day: no entry from 16:27, open units exit from 16:45.
        /// </summary>
        public static readonly TimeSpan TIME_LAST_ENTRY = new TimeSpan(16, 27, 0);
        public static readonly TimeSpan TIME_EXIT_ALL = new TimeSpan(16, 45, 0);

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public DastanManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed)
            : base(marketFeed, tradingFeed)
        {
        }

        #region Public Methods
        /// <summary>
        /// Builds and subscribes a new stock, or updates the settings of the one with this id;
        /// security and account stay as first created.
        /// </summary>
        public DastanStock AddOrUpdate(Guid id, StockSecurity security, string account, int unitValue, int entryBars, int exitBars, int fastEMA, int slowSMA)
        {
            Log.Info("Creating DastanStock {0} with a UnitValue({1}), EntryBars({2}), ExitBars({3}), FastEMA({4}), SlowSMA({5})",
                security, unitValue, entryBars, exitBars, fastEMA, slowSMA);
            return AddOrUpdate(id,
                () => new DastanStock(this, _tradingFeed, security, id, account, unitValue, entryBars, exitBars, fastEMA, slowSMA),
                stock =>
                {
                    stock.UnitValue = unitValue;
                    stock.EntryBars = entryBars;
                    stock.ExitBars = exitBars;
                    stock.FastEMA = fastEMA;
                    stock.SlowSMA = slowSMA;
                });
        }

        public void Remove(DastanStock strategy)
        {
            Remove(strategy, strategy.DatabaseId);
        }
        #endregion
    }
}
