/*
 * Tests the Moss and FractionLive strategies end to end. A price path sent as last trades takes a
 * stock through its RSI phases to an entry order on BATE, and units then sell, or buy back, at
 * their targets. RecordedSimulator fills orders through TradingSimulator and queues every
 * submitted order, so a test can wait for both the order and the position that follows it.
 * ScriptedTradingFeed lets the test hand out orders, fill or refuse them, and report their status
 * through each order's callback. Positions and realised profit are read from the manager's
 * ViewUnitSummary, which NewManager sets up.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Belrarix.Data.Finance;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Structure.Finance.Strategies.FractionLive;
using Belrarix.Structure.Finance.Strategies.Moss;
using Belrarix.Toolbox.Collections;
using Xunit;

namespace Belrarix.Tests
{
    public class MossFractionLiveTests
    {
        /// <summary>
        /// Every price is stamped as a minute offset from this time, so minute 15 is 08:15.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4, 8, 0, 0);

        /// <summary>
        /// A TradingSimulator that keeps each order it is sent.
        /// </summary>
        private class RecordedSimulator : ITradingFeedAdaptor
        {
            /// <summary>
            /// Orders are recorded before they reach the simulator, so an order the simulator
            /// refuses still appears in Orders.
            /// </summary>
            private readonly TradingSimulator _simulator = new TradingSimulator();
            public readonly BlockingCollection<Order> Orders = new BlockingCollection<Order>();
            public event Action OnTradingFeedShutdown;
            public string FeedName { get { return _simulator.FeedName; } }
            public bool IsStarted { get { return true; } }
            public bool Start() { return true; }
            public void Stop() { }
            public bool TrySubmitOrder(Order order, IOrderEvent callback, out string message) { Orders.Add(order); return _simulator.TrySubmitOrder(order, callback, out message); }
            public bool TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out string message) { Orders.Add(order); return _simulator.TrySubmitOrder(order, callback, dest, out message); }
            /// <summary>
            /// Replace, cancel and lookup pass straight through to the simulator without being
            /// recorded, so Orders holds only submitted orders.
            /// </summary>
            public bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0, uint newQuantity = 0) { return _simulator.TryReplaceOrder(order, out message, newPrice, newQuantity); }
            public bool TryCancelOrder(Order order, out string message) { return _simulator.TryCancelOrder(order, out message); }
            public bool TryGetOrder(string clientOrderId, out Order order) { return _simulator.TryGetOrder(clientOrderId, out order); }
        }

        private static SterlingTestData NewData()
        {
            // Supplies the stocks the tests use, such as VOD.LN and BP.LN, and the stored Moss
            // settings that TryLoadStrategyMoss reads.
            return new SterlingTestData(new ConcurrentDictionary<string, StockSecurity>());
        }

        private static MossManagement NewManager(ITradingFeedAdaptor trading)
        {
            // RandomMarketSimulator is the market feed, but the tests push their own prices by
            // calling the stock's OnPriceLast directly.
            var manager = new MossManagement(new RandomMarketSimulator(), trading);
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            return manager;
        }

        private static void Last(IMarketUpdateLast stock, IStock security, int minute, double price)
        {
            // Each tick is a last trade of 100 shares at the given price and minute.
            stock.OnPriceLast(security, new PriceVolume(PriceVolume.PriceType.Last, price, 100, Day.AddMinutes(minute)));
        }

        /// <summary>
        /// Settings 70/30/5/14/1.5 (SterlingTestData's): the 08:00 price fills the bars at 100 and
        /// the 08:15 one counts 15 bars, past BollyPeriod. Each later tick opens a bar and reads
        /// the RSI of the bars closed before it, gains / (gains + losses) of the one-minute closes:
        /// 08:16 reads -10, RSI 0, oversold (Phase1); 08:17 adds -10: 0, a new low at 85; 08:18
        /// adds +5: 20 (Phase2); 08:19 adds -15: 12.5, 20 - 0 >= 5 (Phase3 at 71.25); 08:20 adds
        /// +1.25: 15.15, up 5 / 2.0 and 71.25 below 85, so it buys 1000 / 71.25 = 14 at 80.
        /// Mirrored (200 - p) the RSI reads 100, 100, 80, 87.5, 84.85 and it sells
        /// 1000 / 128.75 = 7 at 120.
        /// </summary>
        private static void TakeToEntry(IMarketUpdateLast stock, IStock security, bool mirrored)
        {
            int[] minutes = { 0, 15, 16, 17, 18, 19, 20 };
            double[] prices = { 100, 90, 80, 85, 70, 71.25, 80 };
            for (int i = 0; i < minutes.Length; i++)
            {
                // Mirroring each price as 200 - p turns each fall into an equal rise, so the same
                // path reaches a sell entry.
                Last(stock, security, minutes[i], mirrored ? 200 - prices[i] : prices[i]);
            }
        }

        private static void AssertEntry(Order order, bool isBuy, decimal price, uint quantity)
        {
            // Entries are expected only on the BATE listing, as immediate-or-cancel orders.
            Assert.Equal(ExchangeMIC.BATE, order.Listing.Exchange);
            Assert.Equal(isBuy, order.IsBuy);
            Assert.Equal(price, order.Price);
            Assert.Equal(quantity, order.Quantity);
            Assert.Equal(Order.TimeInForce.IOC, order.Duration);
        }

        /// <summary>
        /// After the buy of 14 at 80 (units of 7 selling at the moving average and the upper band,
        /// weighted 1 to 14 over 14 bar mids): 08:33 at 60 gives an average of 80 - 14 * 20 / 105
        /// = 77.33, no exit; 08:40 at 75 (6 mids 80, 7 of 60, 75) gives (1680 + 4200 + 1050) / 105
        /// = 66, so unit 1 sells at 66 while the upper band, 66 + 1.5 * 9.72, stays above 75; by
        /// 08:54 every mid is 75 and unit 2 sells at 75: 7 * (66 - 80) + 7 * (75 - 80) = -133.
        /// </summary>
        [Fact]
        public void MossEntersOnBateAndItsTwoUnitsExitAtTheirTargets()
        {
            var trading = new RecordedSimulator();
            MossManagement manager = NewManager(trading);
            var data = NewData();
            // Loads the settings stored under LQA001 into the manager, which must then hold
            // exactly one strategy for Single to pass.
            data.TryLoadStrategyMoss("LQA001", manager);
            MossStock stock = manager.Strategies.Values.Single();
            StockSecurity vod = data.Stocks["VOD.LN"];
            // The stock is enabled before the path runs, because a disabled stock completes the
            // pattern without sending an entry.
            stock.IsEnabled = true;

            TakeToEntry(stock, vod, false);
            Assert.Equal(MossStock.Phases.Triggered, stock.Phase);
            AssertEntry(trading.Orders.Wait("no entry"), true, 80m, 14);
            // The position is polled for up to five seconds rather than read straight after the
            // order.
            Assert.True(SpinWait.SpinUntil(() => manager.ViewUnitSummary.Values.Sum(value => value.Position) == 14, 5000));
            StrategyUnitSummary summary = manager.ViewUnitSummary.Values.Single();

            Last(stock, vod, 33, 60);
            Assert.Empty(trading.Orders);
            Last(stock, vod, 40, 75);
            Assert.Equal(66m, trading.Orders.Wait("no exit").Price);
            // Unit 1's exit sells 7, which leaves half the position.
            Assert.True(SpinWait.SpinUntil(() => summary.Position == 7, 5000));
            Last(stock, vod, 54, 75);
            Assert.Equal(75m, trading.Orders.Wait("no exit").Price);
            // Selling the last unit returns the stock to BuildingData.
            Assert.True(SpinWait.SpinUntil(() => stock.Phase == MossStock.Phases.BuildingData, 5000));
            Assert.Equal(0, summary.Position);
            Assert.Equal(-133, summary.RealPL, 9);
        }

        /// <summary>
        /// The buy of 14 at 80, filled by the test. The feed refuses unit 1's exit at the average,
        /// which disables the stock, but it stays Triggered and unit 2 still sells at 75.
        /// </summary>
        [Fact]
        public void MossKeepsTheOtherUnitExitingWhenOneUnitFails()
        {
            var trading = new ScriptedTradingFeed();
            var data = NewData();
            StockSecurity vod = data.Stocks["VOD.LN"];
            // The arguments are the id, security, account, unit value, RSI top and bottom,
            // retrace, Bollinger period and standard deviations. This order matches the properties
            // read back in the test that updates an existing id.
            MossStock stock = NewManager(trading).AddOrUpdate(Guid.NewGuid(), vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            stock.IsEnabled = true;
            TakeToEntry(stock, vod, false);
            // The test acts as the exchange: it fills all 14 at 80 and reports this through the
            // callback that was sent with the order.
            Tuple<Order, IOrderEvent> entry = trading.Next();
            entry.Item1.QuantityFilled = 14;
            entry.Item1.PriceAverage = 80m;
            entry.Item2.OrderUpdate(entry.Item1, Order.Status.Filled);

            Last(stock, vod, 33, 60);
            // The feed refuses submits from here, so unit 1's exit at 66 is turned down.
            trading.Refuse = "Refused";
            Last(stock, vod, 40, 75);
            Assert.Equal(66m, trading.Next().Item1.Price);
            while (!trading.IsIdle) trading.Next();
            Assert.False(stock.IsEnabled);
            Assert.Equal(MossStock.Phases.Triggered, stock.Phase);

            // With the refusal cleared, the remaining unit still exits at 75 even though the stock
            // is disabled.
            trading.Refuse = null;
            Last(stock, vod, 54, 75);
            Assert.Equal(75m, trading.Next().Item1.Price);
        }

        /// <summary>
        /// The pattern completes on a disabled Moss, on a FractionLive whose entry the feed
        /// refuses, and on a Moss whose entry fills nothing: none is left Triggered.
        /// </summary>
        [Fact]
        public void AnEntryNotTakenLeavesThePatternUntriggered()
        {
            var trading = new ScriptedTradingFeed();
            var data = NewData();
            StockSecurity vod = data.Stocks["VOD.LN"];
            MossStock disabled = NewManager(trading).AddOrUpdate(Guid.NewGuid(), vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            // This stock is never enabled, so the path runs through without an entry order.
            TakeToEntry(disabled, vod, false);
            Assert.True(trading.IsIdle);
            Assert.NotEqual(MossStock.Phases.Triggered, disabled.Phase);

            var refusing = new ScriptedTradingFeed { Refuse = "Refused" };
            FractionStock refused = new FractionManagement(new RandomMarketSimulator(), refusing)
                .AddOrUpdate(Guid.NewGuid(), vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            refused.IsEnabled = true;
            // The mirrored path leads to a sell entry, which this feed refuses.
            TakeToEntry(refused, vod, true);
            // The refused entry is still handed out by the feed.
            refusing.Next();
            Assert.NotEqual(FractionStock.Phases.Triggered, refused.Phase);

            MossStock unfilled = NewManager(trading).AddOrUpdate(Guid.NewGuid(), vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            unfilled.IsEnabled = true;
            TakeToEntry(unfilled, vod, false);
            Tuple<Order, IOrderEvent> entry = trading.Next();
            // Cancelled with nothing filled, so the stock goes back to BuildingData.
            entry.Item2.OrderUpdate(entry.Item1, Order.Status.Canceled);
            Assert.Equal(MossStock.Phases.BuildingData, unfilled.Phase);
        }

        [Fact]
        public void FractionLiveSendsItsEntryOrderOnBate()
        {
            var trading = new ScriptedTradingFeed();
            var manager = new FractionManagement(new RandomMarketSimulator(), trading);
            var data = NewData();
            StockSecurity vod = data.Stocks["VOD.LN"];
            FractionStock stock = manager.AddOrUpdate(Guid.NewGuid(), vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            stock.IsEnabled = true;

            TakeToEntry(stock, vod, true);
            Assert.Equal(FractionStock.Phases.Triggered, stock.Phase);
            // With the mirrored path FractionLive enters short, selling 7 at 120.
            AssertEntry(trading.Next().Item1, false, 120m, 7);
        }

        [Fact]
        public void MossManagementRefusesASecurityWithoutBateAndUpdatesAnExistingId()
        {
            var feed = new PushMarketFeed();
            var manager = new MossManagement(feed, new ScriptedTradingFeed());
            var xlon = new StockSecurity("XLON.LN", Objects.Finance.Markets.MarketMIC.XLON);
            xlon.Listings[ExchangeMIC.XLON] = new StockListing(xlon, ExchangeMIC.XLON, TickStatic.Default(), 1);
            // A security listed only on XLON is refused: AddOrUpdate returns null, and no
            // last-price subscription reaches the feed.
            Assert.Null(manager.AddOrUpdate(Guid.NewGuid(), xlon, "LQA001", 1000, 70, 30, 5, 14, 1.5));
            Assert.Empty(feed.Lasts);

            StockSecurity vod = NewData().Stocks["VOD.LN"];
            Guid id = Guid.NewGuid();
            MossStock stock = manager.AddOrUpdate(id, vod, "LQA001", 1000, 70, 30, 5, 14, 1.5);
            // The new stock subscribes itself for last prices on the market feed.
            Assert.Same(stock, feed.Lasts[vod]);
            // The same id updates the existing stock in place. The account stays LQA001, while
            // unit value, RSI and Bollinger settings take the new values.
            Assert.Same(stock, manager.AddOrUpdate(id, vod, "LQA002", 2000, 75, 25, 6, 10, 2));
            Assert.Equal(new object[] { "LQA001", 2000, 75, 25, 6, 10, 2.0 },
                new object[] { stock.Account, stock.UnitValue, stock.RSITop, stock.RSIBottom, stock.RSIRetrace, stock.BollyPeriod, stock.BollySTDEV });
        }

        /// <summary>
        /// A short unit of 10 entered at 100 buys back once the price falls to its target, 95:
        /// (100 - 95) * 10 = 50. A long FractionUnit whose exit the feed refuses disables its
        /// stock.
        /// </summary>
        [Fact]
        public void UnitsExitShortAtTheTargetAndReportARefusedExit()
        {
            var trading = new RecordedSimulator();
            MossManagement manager = NewManager(trading);
            var data = NewData();
            MossStock stock = manager.AddOrUpdate(Guid.NewGuid(), data.Stocks["VOD.LN"], "LQA001", 1000, 70, 30, 5, 14, 1.5);
            // The unit is built with a price of 100, a target of 95 and a quantity of 10. Once
            // RegisterEntry records it, the summary shows it as -10.
            var unit = new MossUnit(stock, trading, "short", true, 100m, 95, 10, 0, 0, 0, 0, 0, 0);
            // Adding the unit to the manager gives it the summary entry that is read below.
            manager.AddStrategyUnit(unit);
            unit.RegisterEntry(100m, Day);
            StrategyUnitSummary summary = manager.ViewUnitSummary.Values.Single();
            Assert.Equal(-10, summary.Position);

            // 95.5 has not reached the target, so nothing is sent.
            unit.OnBestPrice(95.5, Day);
            Assert.Empty(trading.Orders);
            // Reaching 95 sends a buy order at the target.
            unit.OnBestPrice(95, Day);
            Order exit = trading.Orders.Wait("no exit");
            Assert.True(exit.IsBuy);
            Assert.Equal(95m, exit.Price);
            Assert.True(SpinWait.SpinUntil(() => stock.Phase == MossStock.Phases.BuildingData, 5000));
            Assert.Equal(0, summary.Position);
            Assert.Equal(50, summary.RealPL, 9);

            var refusing = new ScriptedTradingFeed { Refuse = "Refused" };
            FractionStock fraction = new FractionManagement(new RandomMarketSimulator(), refusing)
                .AddOrUpdate(Guid.NewGuid(), data.Stocks["BP.LN"], "LQA001", 1000, 70, 30, 5, 14, 1.5);
            fraction.IsEnabled = true;
            var fractionUnit = new FractionUnit(fraction, refusing, "long", false, 100m, 105, 10, 0, 0, 0, 0, 0, 0);
            fractionUnit.RegisterEntry(100m, Day);
            // 105 reaches the long unit's target. Its exit is refused, which disables the stock
            // and sets FillFailure.
            fractionUnit.OnBestPrice(105, Day);
            Assert.False(fraction.IsEnabled);
            Assert.Equal(FractionStock.Phases.FillFailure, fraction.Phase);
        }
    }
}
