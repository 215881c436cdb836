using System;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Structure.Finance.Strategies.Dastan;
using Belrarix.Structure.Finance.Strategies.Terrapin;
using Belrarix.Toolbox.Collections;
using Xunit;

namespace Belrarix.Tests
{
    public class TerrapinDastanTests
    {
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        private static StockSecurity NewSecurity()
        {
            // GBX, the default currency: prices in pence, values in pounds.
            var security = new StockSecurity("ISYS.LN", MarketMIC.XLON);
            security.Listings[ExchangeMIC.XLON] = new StockListing(security, ExchangeMIC.XLON, TickStatic.Default(), 1);
            return security;
        }

        /// <summary>
        /// Five-minute bars at 100 and 101 make the channel; a rise to 102 in the third bar turns
        /// the filter to Buy and breaks out, so a unit of 1000 / 1.02 = 980 shares buys at 102
        /// with its exit at the channel low, 100. At TIME_EXIT_ALL it sells there: -2 * 980 / 100.
        /// </summary>
        private static void BreakOutAndExit(IMarketUpdateLast stock, IStock security, Func<string> phase,
            ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> summaries, TimeSpan exitAll)
        {
            double[] prices = { 100, 101, 100.5, 102 };
            TimeSpan[] times = { TimeSpan.FromHours(9), new TimeSpan(9, 5, 0), new TimeSpan(9, 10, 0), new TimeSpan(9, 10, 30) };
            for (int i = 0; i < prices.Length; i++)
            {
                stock.OnPriceLast(security, new PriceVolume(PriceVolume.PriceType.Last, prices[i], 100, Day + times[i]));
            }
            Assert.Equal("Triggered", phase());
            StrategyUnitSummary summary = summaries.Values.Single();
            Assert.True(SpinWait.SpinUntil(() => summary.Position == 980, 5000));

            stock.OnPriceLast(security, new PriceVolume(PriceVolume.PriceType.Last, 103, 100, Day + exitAll));
            Assert.True(SpinWait.SpinUntil(() => phase() == "BuildingData", 5000));
            Assert.Equal(0, summary.Position);
            Assert.Equal(-19.6, summary.RealPL, 9);
        }

        [Fact]
        public void TerrapinUnitEntersOnBreakoutAndExitsAtExitTime()
        {
            var manager = new TerrapinManagement(new RandomMarketSimulator(), new TradingSimulator());
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            StockSecurity security = NewSecurity();
            TerrapinStock stock = manager.AddOrUpdate(Guid.NewGuid(), security, "ACC1", 1000, 2, 2, 2, 2);
            stock.IsEnabled = true;

            BreakOutAndExit(stock, security, () => stock.Phase.ToString(), manager.ViewUnitSummary, TerrapinManagement.TIME_EXIT_ALL);
        }

        [Fact]
        public void DastanUnitEntersOnBreakoutAndExitsAtExitTime()
        {
            var manager = new DastanManagement(new RandomMarketSimulator(), new TradingSimulator());
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            StockSecurity security = NewSecurity();
            DastanStock stock = manager.AddOrUpdate(Guid.NewGuid(), security, "ACC1", 1000, 2, 2, 2, 2);
            stock.IsEnabled = true;

            BreakOutAndExit(stock, security, () => stock.Phase.ToString(), manager.ViewUnitSummary, DastanManagement.TIME_EXIT_ALL);
        }

        /// <summary>
        /// A trading feed that fills half of the first order, then refuses every order.
        /// </summary>
        private class HalfFillFeed : ITradingFeedAdaptor
        {
            private int _submits;
            public event Action OnTradingFeedShutdown;
            public string FeedName { get { return "HalfFill"; } }
            public bool IsStarted { get { return true; } }
            public bool Start() { return true; }
            public void Stop() { }
            public bool TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out string message) { return TrySubmitOrder(order, callback, out message); }
            public bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0, uint newQuantity = 0) { message = "Refused"; return false; }
            public bool TryCancelOrder(Order order, out string message) { message = "Refused"; return false; }
            public bool TryGetOrder(string clientOrderId, out Order order) { order = null; return false; }

            public bool TrySubmitOrder(Order order, IOrderEvent callback, out string message)
            {
                message = "Refused";
                if (Interlocked.Increment(ref _submits) > 1) return false;
                order.QuantityFilled = order.Quantity / 2;
                order.PriceAverage = order.Price;
                ThreadPool.QueueUserWorkItem(state => callback.OrderUpdate(order, Order.Status.Canceled));
                return true;
            }
        }

        [Fact]
        public void PartlyFilledEntryKeepsTheFilledQuantity()
        {
            var feed = new HalfFillFeed();
            var manager = new DastanManagement(new RandomMarketSimulator(), feed);
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            DastanStock stock = manager.AddOrUpdate(Guid.NewGuid(), NewSecurity(), "ACC1", 1000, 2, 2, 2, 2);
            var unit = new DastanUnit(stock, feed, stock, true, 102, 100, 980);
            manager.AddStrategyUnit(unit);

            unit.EnterUnit(Day.AddHours(9));
            StrategyUnitSummary summary = manager.ViewUnitSummary.Values.Single();
            Assert.True(SpinWait.SpinUntil(() => summary.Position != 0, 5000));
            Assert.Equal(490, summary.Position);
            Assert.Equal(490u, unit.Quantity);
            Assert.Equal(490u, unit.Remaining);
        }
    }
}
