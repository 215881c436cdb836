/*
 * Drives Terrapin and Dastan strategy units through entry and exit, then checks position and
 * profit in the unit summaries each manager keeps in the ViewUnitSummary dictionary the test gives
 * it. BreakOutAndExit hands a stock a series of timestamped lasts directly, and one test sends the
 * same trades as a replayed PITCH file instead. HalfFillFeed takes the place of the trading feed
 * to fill orders only partly. The last two tests use it to check that a unit keeps only what it
 * actually bought, and that unsold shares stay in Remaining.
 */
using System;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.Bats.Adaptors;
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
        /// <summary>
        /// Every price time is this day plus a time of day.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// The default symbol is ISYS.LN. The replay test passes "ISYS", the symbol its PITCH
        /// trades carry.
        /// </summary>
        private static StockSecurity NewSecurity(string symbol = "ISYS.LN")
        {
            // GBX, the default currency: prices in pence, values in pounds.
            var security = new StockSecurity(symbol, MarketMIC.XLON);
            // The security gets one listing, on XLON, stored under ExchangeMIC.XLON.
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
            // Each price is a trade of 100 shares at the matching time: 100 at 9:00, 101 at 9:05,
            // 100.5 at 9:10 and 102 at 9:10:30.
            double[] prices = { 100, 101, 100.5, 102 };
            TimeSpan[] times = { TimeSpan.FromHours(9), new TimeSpan(9, 5, 0), new TimeSpan(9, 10, 0), new TimeSpan(9, 10, 30) };
            for (int i = 0; i < prices.Length; i++)
            {
                stock.OnPriceLast(security, new PriceVolume(PriceVolume.PriceType.Last, prices[i], 100, Day + times[i]));
            }
            // The phase is already Triggered once the last of 102 is handled, but the position
            // follows asynchronously, hence the spin below.
            Assert.Equal("Triggered", phase());
            // Exactly one unit summary must exist after the entry.
            StrategyUnitSummary summary = summaries.Values.Single();
            Assert.True(SpinWait.SpinUntil(() => summary.Position == 980, 5000));

            // This last is stamped at exitAll on the same day. By the working in the summary
            // above, the sale is at the exit price of 100, not at 103.
            stock.OnPriceLast(security, new PriceVolume(PriceVolume.PriceType.Last, 103, 100, Day + exitAll));
            // The return to BuildingData comes with a flat position.
            Assert.True(SpinWait.SpinUntil(() => phase() == "BuildingData", 5000));
            Assert.Equal(0, summary.Position);
            // RealPL is a double, so it is compared to nine decimal places.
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

            // The phase is read as a string through a lambda, so one helper serves both managers.
            BreakOutAndExit(stock, security, () => stock.Phase.ToString(), manager.ViewUnitSummary, TerrapinManagement.TIME_EXIT_ALL);
        }

        /// <summary>
        /// The same breakout and exit as trades in a replayed PITCH file, with TradingSimulator, as
        /// DravilioApp joins them: the new unit's summary subscribes to the stock's last prices
        /// while the replay is handing the breakout to the stock.
        /// </summary>
        [Fact]
        public void TerrapinOnThePitchReplayEntersAndExits()
        {
            // PitchFileMarketFeedAdaptor serves as the market feed, so the stock's lasts come from
            // the replayed file.
            var replay = new PitchFileMarketFeedAdaptor();
            var manager = new TerrapinManagement(replay, new TradingSimulator());
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            TerrapinStock stock = manager.AddOrUpdate(Guid.NewGuid(), NewSecurity("ISYS"), "ACC1", 1000, 2, 2, 2, 2);
            stock.IsEnabled = true;

            double[] prices = { 100, 101, 100.5, 102, 103 };
            TimeSpan[] times = { TimeSpan.FromHours(9), new TimeSpan(9, 5, 0), new TimeSpan(9, 10, 0), new TimeSpan(9, 10, 30), TerrapinManagement.TIME_EXIT_ALL };
            // Each time pairs with the price at the same index, so the last trade, at 103, comes
            // at TIME_EXIT_ALL.
            PitchFile.Replay(replay, times.Select((time, i) => PitchFile.Trade(time, "ISYS", prices[i])).ToArray());
            replay.Stop();

            StrategyUnitSummary summary = manager.ViewUnitSummary.Values.Single();
            // Waiting for a nonzero RealPL together with a zero position means both the entry and
            // the exit have happened.
            Assert.True(SpinWait.SpinUntil(() => summary.RealPL != 0 && summary.Position == 0, 5000));
            Assert.Equal(-19.6, summary.RealPL, 9);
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
        /// A trading feed that fills its orders before the one numbered halfFilled, half of that
        /// one, then refuses every order.
        /// </summary>
        private class HalfFillFeed : ITradingFeedAdaptor
        {
            private readonly int _halfFilled;
            private int _submits;
            public HalfFillFeed(int halfFilled) { _halfFilled = halfFilled; }
            public event Action OnTradingFeedShutdown;
            public string FeedName { get { return "HalfFill"; } }
            /// <summary>
            /// It always reports itself started, and Start and Stop do nothing.
            /// </summary>
            public bool IsStarted { get { return true; } }
            public bool Start() { return true; }
            public void Stop() { }
            /// <summary>
            /// The destination is ignored.
            /// </summary>
            public bool TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out string message) { return TrySubmitOrder(order, callback, out message); }
            /// <summary>
            /// Replace, cancel and lookup are always refused.
            /// </summary>
            public bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0, uint newQuantity = 0) { message = "Refused"; return false; }
            public bool TryCancelOrder(Order order, out string message) { message = "Refused"; return false; }
            public bool TryGetOrder(string clientOrderId, out Order order) { order = null; return false; }

            /// <summary>
            /// Submissions are numbered from 1 with Interlocked.Increment, so concurrent submits
            /// get distinct numbers. With halfFilled 2, submit 1 fills the whole quantity, submit 2
            /// fills Quantity / 2, and submit 3 onward returns false with "Refused".
            /// </summary>
            public bool TrySubmitOrder(Order order, IOrderEvent callback, out string message)
            {
                message = "Refused";
                int submit = Interlocked.Increment(ref _submits);
                if (submit > _halfFilled) return false;
                // Integer division: 980 / 2 = 490, and an odd 981 would also give 490.
                order.QuantityFilled = submit < _halfFilled ? order.Quantity : order.Quantity / 2;
                // Fills are at the order's own price.
                order.PriceAverage = order.Price;
                // The status is reported on a thread-pool thread after TrySubmitOrder has
                // returned; the fill quantity is already set on the order by then.
                ThreadPool.QueueUserWorkItem(state => callback.OrderUpdate(order, Order.Status.Canceled));
                return true;
            }
        }

        [Fact]
        public void PartlyFilledEntryKeepsTheFilledQuantity()
        {
            // With halfFilled 1, the first submit, the entry, is the half-filled one.
            var feed = new HalfFillFeed(1);
            var manager = new DastanManagement(new RandomMarketSimulator(), feed);
            manager.ViewUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();
            DastanStock stock = manager.AddOrUpdate(Guid.NewGuid(), NewSecurity(), "ACC1", 1000, 2, 2, 2, 2);
            // A buy unit with entry 102, exit 100 and 980 shares, the numbers of the breakout
            // above. It is added to the manager so that its summary appears.
            var unit = new DastanUnit(stock, feed, stock, true, 102, 100, 980);
            manager.AddStrategyUnit(unit);

            // The unit enters directly, without any prices reaching the stock.
            unit.EnterUnit(Day.AddHours(9));
            StrategyUnitSummary summary = manager.ViewUnitSummary.Values.Single();
            Assert.True(SpinWait.SpinUntil(() => summary.Position != 0, 5000));
            // Position, Quantity and Remaining all become the 490 filled, not the 980 asked for.
            Assert.Equal(490, summary.Position);
            Assert.Equal(490u, unit.Quantity);
            Assert.Equal(490u, unit.Remaining);
        }

        /// <summary>
        /// The entry fills and half of the exit does: what was not sold stays in Remaining. The
        /// stocks take a first price, so that they have bars when the failed exit disables them.
        /// </summary>
        [Fact]
        public void PartlyFilledExitKeepsTheUnsoldQuantity()
        {
            StockSecurity security = NewSecurity();
            var first = new PriceVolume(PriceVolume.PriceType.Last, 100, 100, Day.AddHours(9));
            // Each strategy has its own feed, so each counts its submits from 1: the entry fills
            // all 980 and the exit only 490.
            var dastanFeed = new HalfFillFeed(2);
            DastanStock dastanStock = new DastanManagement(new RandomMarketSimulator(), dastanFeed).AddOrUpdate(Guid.NewGuid(), security, "ACC1", 1000, 2, 2, 2, 2);
            dastanStock.OnPriceLast(security, first);
            var dastan = new DastanUnit(dastanStock, dastanFeed, dastanStock, true, 102, 100, 980);
            var terrapinFeed = new HalfFillFeed(2);
            TerrapinStock terrapinStock = new TerrapinManagement(new RandomMarketSimulator(), terrapinFeed).AddOrUpdate(Guid.NewGuid(), security, "ACC1", 1000, 2, 2, 2, 2);
            terrapinStock.OnPriceLast(security, first);
            var terrapin = new TerrapinUnit(terrapinStock, terrapinFeed, terrapinStock, true, 102, 100, 980);

            dastan.EnterUnit(Day.AddHours(9));
            terrapin.EnterUnit(Day.AddHours(9));
            // The exits start only after both entries show a nonzero EntryActual.
            Assert.True(SpinWait.SpinUntil(() => dastan.EntryActual != 0 && terrapin.EntryActual != 0, 5000));
            dastan.ExitUnit(Day.AddHours(10));
            terrapin.ExitUnit(Day.AddHours(10));
            // Both stocks end in FillFailure after the half-filled exit.
            Assert.True(SpinWait.SpinUntil(() => dastanStock.Phase.ToString() == "FillFailure" && terrapinStock.Phase.ToString() == "FillFailure", 5000));
            // 980 were bought and 490 sold, so 490 stay in Remaining for each unit.
            Assert.Equal(new[] { 490u, 490u }, new[] { dastan.Remaining, terrapin.Remaining });
        }
    }
}
