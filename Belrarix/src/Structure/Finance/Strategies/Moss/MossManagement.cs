using System;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Moss
{
    /// <summary>
    /// Builds, updates and removes the MossStocks and records the units they open.
    /// </summary>
    public class MossManagement : StrategyManagement<MossStock, MossUnit>
    {
        /// <summary>
        /// Session time of day: bars from 08:00.
        /// </summary>
        public static readonly TimeSpan TIME_BARS_START = TimeSpan.FromHours(8);

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public MossManagement(IMarketFeedAdaptor marketFeed, ITradingFeedAdaptor tradingFeed)
            : base(marketFeed, tradingFeed)
        {
        }

        #region Public Methods
        /// <summary>
        /// Builds and subscribes a new stock, or updates the settings of the one with this id;
        /// security and account stay as first created. Returns null for a security without a
        /// BATE listing, where the stock places its entries.
        /// </summary>
        public MossStock AddOrUpdate(Guid id, StockSecurity security, string account, int unitValue, int rsiTop, int rsiBottom, int rsiRetrace, int bollyPeriod, double bollyStdDevs)
        {
            if (!security.Listings.ContainsKey(ExchangeMIC.BATE))
            {
                Log.Info("Failed to create MossStock {0} as couldn't not find a BATSEU listing", security);
                return null;
            }

            Log.Info("Creating MossStock {0} with a UnitValue({1}), RSITop({2}), RSIBottom({3}), RSIRetrace({4}), BollyPeriod({5}), BollySTDEV({6})",
                security, unitValue, rsiTop, rsiBottom, rsiRetrace, bollyPeriod, bollyStdDevs);
            return AddOrUpdate(id,
                () => new MossStock(this, _tradingFeed, security, id, account, unitValue, rsiTop, rsiBottom, rsiRetrace, bollyPeriod, bollyStdDevs),
                stock =>
                {
                    stock.UnitValue = unitValue;
                    stock.RSITop = rsiTop;
                    stock.RSIBottom = rsiBottom;
                    stock.RSIRetrace = rsiRetrace;
                    stock.BollyPeriod = bollyPeriod;
                    stock.BollySTDEV = bollyStdDevs;
                });
        }

        public void Remove(MossStock strategy)
        {
            Remove(strategy, strategy.DatabaseId);
        }
        #endregion
    }
}
