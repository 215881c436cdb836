/*
 * Runs SmartStoplossManagement against a push feed and a PITCH replay, with simulated or scripted
 * trading, and the test class itself as the stoploss callback. The callback turns each fill and
 * completion into a string in a blocking queue, which the tests read in order. It can also run an
 * action from inside a fill report, to race a price against it. The tests cover a long stop being
 * hit, several stops completing during a replay, targets on both sides, a refused exit, and a bid
 * that arrives during another stop's fill report.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.Bats.Adaptors;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// A price the push feed sends while a fill is being reported on that stock waits for the
    /// report to end.
    /// </summary>
    public class SmartStoplossTests : ISmartStoplossCallback
    {
        /// <summary>
        /// Filled by the callbacks, which may run on other threads, and read one event at a time by
        /// Next.
        /// </summary>
        private readonly BlockingCollection<string> _events = new BlockingCollection<string>();
        /// <summary>
        /// Runs after the fill event is queued, while the fill callback is still in progress. Null
        /// means nothing extra runs.
        /// </summary>
        private Action _duringFill;

        public string Id { get { return "SmartStoplossTests"; } }
        void ISmartStoplossCallback.OnSmartStoplossComplete(SmartStoplossOrder order) { _events.Add("complete"); }
        void ISmartStoplossCallback.OnSmartStoplossFill(SmartStoplossOrder order)
        {
            // Shows the quantity filled and the average price, so a full 300-share exit at 95
            // reads "fill 300@95".
            _events.Add("fill " + order.ExitOrder.QuantityFilled + "@" + order.ExitOrder.PriceAverage);
            if (_duringFill != null) _duringFill();
        }

        private string Next() { return _events.Wait("no stoploss event"); }

        private static StockListing NewListing(string symbol)
        {
            // Every test listing is on XLON with the default 0.01 tick.
            return new StockListing(new StockSecurity(symbol, MarketMIC.XLON), ExchangeMIC.XLON, TickStatic.Default(), 1);
        }

        [Fact]
        public void LongStoplossSellsWhenTheBidFallsToTheStop()
        {
            var feed = new PushMarketFeed();
            var manager = new SmartStoplossManagement(feed, new TradingSimulator());
            StockListing listing = NewListing("BARC.LN");
            // A long stoploss with target 110, stop 95, for 300 shares.
            SmartStoplossOrder stoploss = manager.CreateSmartStoploss(new Strategy(listing.Security), this, "ACC1", listing, true, 110, 95, 300);

            feed.Bid(listing.Security, 96);
            // An ask of 94 is below the stop but does not trigger a long stop. Only the bid of 95
            // that follows does.
            feed.Ask(listing.Security, 94);
            Assert.True(stoploss.IsProfitActive);
            feed.Bid(listing.Security, 95);

            Assert.Equal("fill 300@95", Next());
            Assert.Equal("complete", Next());
            Assert.False(stoploss.IsProfitActive);
            Assert.False(stoploss.ExitOrder.IsBuy);
            Assert.Equal(Order.OrderType.Market, stoploss.ExitOrder.Type);
            // Once it completes, the stoploss leaves no bid, ask or last subscription on the feed.
            Assert.True(SpinWait.SpinUntil(() => feed.Bids.IsEmpty && feed.Asks.IsEmpty && feed.Lasts.IsEmpty, 5000));
        }

        /// <summary>
        /// Long stoplosses on four stocks of a PITCH replay, with TradingSimulator: each stop comes
        /// amid a run of trades, so the exit's fill, and the unsubscribes that complete it, come on
        /// the simulator's threads while the replay goes on. Another subscriber still gets every
        /// trade and each close.
        /// </summary>
        [Fact]
        public void StoplossesCompleteWhileTheReplayGoesOn()
        {
            var replay = new PitchFileMarketFeedAdaptor();
            var manager = new SmartStoplossManagement(replay, new TradingSimulator());
            var updates = new TestPriceUpdates();
            string[] symbols = { "VOD", "BP", "RIO", "AZN" };
            foreach (string symbol in symbols)
            {
                StockListing listing = NewListing(symbol);
                manager.CreateSmartStoploss(new Strategy(listing.Security), this, "ACC1", listing, true, 110, 95, 300);
                replay.SubscribeLast(listing.Security, updates);
            }

            // Trade i is on symbols[i % 4] at 100, or at 95 when i % 1001 == 100. That gives i =
            // 100, 1101, 2102, 3103, 4104, 5105, 6106 and 7107: eight trades, two per symbol. So
            // each stop is hit once and then passed again after it has completed.
            string[] trades = Enumerable.Range(0, 8000).Select(i => PitchFile.Trade(TimeSpan.FromHours(9).Add(TimeSpan.FromMilliseconds(i)), symbols[i % 4], i % 1001 == 100 ? 95 : 100)).ToArray();
            PitchFile.Replay(replay, trades);
            replay.Stop();

            // Eight events: a fill and a completion for each of the four stops, interleaved in any
            // order across stocks.
            string[] events = Enumerable.Range(0, 8).Select(i => Next()).ToArray();
            Assert.Equal(new[] { 4, 4 }, new[] { events.Count(e => e == "fill 300@95"), events.Count(e => e == "complete") });
            // 8000 trades plus one close per symbol gives 8004.
            Assert.Equal(trades.Length + symbols.Length, updates.Count);
        }

        [Fact]
        public void TargetsExitEitherSideAndARefusedExitStillCompletes()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            var manager = new SmartStoplossManagement(feed, trading);
            StockListing shortListing = NewListing("LLOY.LN");
            // A short stoploss with target 90, stop 105, for 200 shares. The bid of 80 does not
            // reach a short's target; the ask of 90 does, and sends a buy at 90.
            SmartStoplossOrder shortStop = manager.CreateSmartStoploss(new Strategy(shortListing.Security), this, "ACC1", shortListing, false, 90, 105, 200);

            feed.Bid(shortListing.Security, 80);
            feed.Ask(shortListing.Security, 90);
            Tuple<Order, Feeds.Finance.Trading.IOrderEvent> exit = trading.Next();
            Assert.True(exit.Item1.IsBuy);
            Assert.Equal(90m, exit.Item1.Price);
            Assert.Equal(200u, exit.Item1.Quantity);
            // A cancelled exit with nothing filled completes the stoploss without a fill event.
            exit.Item2.OrderUpdate(exit.Item1, Order.Status.Canceled);
            Assert.Equal("complete", Next());

            StockListing longListing = NewListing("AZN.LN");
            SmartStoplossOrder longStop = manager.CreateSmartStoploss(new Strategy(longListing.Security), this, "ACC1", longListing, true, 110, 95, 100);
            // The scripted feed refuses orders with this text, which ends up on the exit order.
            trading.Refuse = "Disconnected";
            // A last at the long target triggers the exit, and the exit still completes the
            // stoploss when it is refused.
            feed.Last(longListing.Security, 110);
            Assert.Equal("complete", Next());
            Assert.False(longStop.ExitOrder.IsBuy);
            Assert.Equal("Disconnected", longStop.ExitOrder.Text);
        }

        [Fact]
        public void ABidDuringAFillReportStillReachesTheStop()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            var manager = new SmartStoplossManagement(feed, trading);
            StockListing listing = NewListing("BP.LN");
            // A short stop (target 90, stop 105) and a long stop (target 110, stop 95) share one
            // stock. The ask of 105 hits only the short stop.
            manager.CreateSmartStoploss(new Strategy(listing.Security), this, "ACC1", listing, false, 90, 105, 200);
            SmartStoplossOrder longStop = manager.CreateSmartStoploss(new Strategy(listing.Security), this, "ACC1", listing, true, 110, 95, 300);
            feed.Ask(listing.Security, 105);
            Tuple<Order, Feeds.Finance.Trading.IOrderEvent> shortExit = trading.Next();

            Thread bid = null;
            // Inside the fill callback, this starts a thread that bids 95, the long stop's price.
            // Because the callback runs within OrderUpdate, bid is assigned by the time that call
            // returns.
            _duringFill = () => bid = Waiting.Contend(() => feed.Bid(listing.Security, 95));
            shortExit.Item1.QuantityFilled = 100;
            shortExit.Item2.OrderUpdate(shortExit.Item1, Order.Status.FilledPartial);
            // Once the bid thread has finished, the long stop must have sent its exit at 95 for
            // 300, even though the bid came during the short's fill report.
            bid.Join();

            Order longExit = trading.Next().Item1;
            Assert.Same(longStop.ExitOrder, longExit);
            Assert.Equal(95m, longExit.Price);
            Assert.Equal(300u, longExit.Quantity);
        }
    }
}
