/*
 * Tests PitchFileMarketFeedAdaptor, which reads PITCH lines from a gzip file and sends best bid,
 * best ask and last prices to the callbacks subscribed for each stock. It also checks StockWatch's
 * order book on its own. PitchFile writes the lines to a temporary gzip file and runs them through
 * the adaptor. AtOnce starts two calls together on two threads to check the adaptor's per-stock
 * subscription count. Updates are recorded in TestPriceUpdates and compared as text: side, price x
 * volume, then time.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Belrarix.Feeds.Finance.Bats.Adaptors;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Prices;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// Replays PITCH lines through the adaptor from a gzip file, as a user runs a replay.
    /// </summary>
    public static class PitchFile
    {
        public static void Replay(PitchFileMarketFeedAdaptor adaptor, params string[] lines)
        {
            // Each replay uses a fresh file name, and the file is deleted after processing.
            var file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".gz"));
            // Disposing the gzip stream writes out the rest of the compressed data before
            // ProcessFile opens the file.
            using (var gzip = new GZipStream(file.Create(), CompressionMode.Compress))
            {
                // Lines are joined with newlines, and the text ends with one.
                byte[] text = Encoding.ASCII.GetBytes(string.Join("\n", lines) + "\n");
                gzip.Write(text, 0, text.Length);
            }
            Assert.True(adaptor.Start());
            adaptor.ProcessFile(file);
            file.Delete();
        }

        /// <summary>
        /// A trade (P) line of 100 shares of symbol at price, at the time of day.
        /// </summary>
        public static string Trade(TimeSpan time, string symbol, double price)
        {
            // The time is milliseconds since midnight in eight digits, the symbol is left-aligned
            // in six characters, and the price is in ten-thousandths in ten digits. For example,
            // 20.1 gives 0000201000.
            return string.Format(CultureInfo.InvariantCulture, "S{0:D8}P000000000000B000100{1,-6}{2:D10}000000000000", (long)time.TotalMilliseconds, symbol, (long)Math.Round(price * 10000));
        }
    }

    /// <summary>
    /// Runs two calls on two threads let go together, as two callers reaching a feed at once.
    /// </summary>
    public static class AtOnce
    {
        public static void Run(Action first, Action second)
        {
            int ready = 0;
            // Each thread counts itself in and spins until both have done so, so the two calls
            // start as close together as the threads allow.
            Action<Action> go = action =>
            {
                Interlocked.Increment(ref ready);
                SpinWait.SpinUntil(() => Volatile.Read(ref ready) == 2);
                action();
            };
            // The second call runs on a new thread while the first runs on the calling thread, and
            // Join waits for the new thread to end.
            var other = new Thread(() => go(second));
            other.Start();
            go(first);
            other.Join();
        }

        /// <summary>
        /// Two callbacks subscribe to each of 2000 new stocks from two threads at once and then
        /// unsubscribe; the feed's count of each stock must be back at 0.
        /// </summary>
        public static void SubscribeBidsTwiceAndCountBackToZero(IMarketFeedAdaptor feed, string prefix)
        {
            var counts = new ConcurrentDictionary<IStock, long>();
            // Keeps, for each stock, the latest count the feed reports when a subscription is
            // removed.
            feed.OnSubscriptionRemoved += (stock, count) => counts[stock] = count;
            TestPriceUpdates first = new TestPriceUpdates(), second = new TestPriceUpdates();
            for (int i = 0; i < 2000; i++)
            {
                var stock = new StockSecurity(prefix + i, MarketMIC.XLON);
                Run(() => feed.SubscribeBid(stock, first), () => feed.SubscribeBid(stock, second));
                feed.UnsubscribeBid(stock, first);
                feed.UnsubscribeBid(stock, second);
                // Two callbacks counted once each, minus two removals, leave 0; a count lost or
                // doubled by the concurrent subscribes would leave a different value.
                Assert.Equal(0, counts[stock]);
            }
        }
    }

    public class PitchReplayTests
    {
        [Fact]
        public void ReplaySendsBestPricesTradesAndTheCloseOfSubscribedStocks()
        {
            // Times start at 28800000 ms, which is 08:00:00.000, and step by 100 ms. The bare-time
            // line and the empty line produce no update.
            string[] lines =
            {
                "S28800000A000000000001B000100AAA   0000105000Y",
                "S28800100A000000000002S000200AAA   0000106000Y",
                "S28800200A000000000003B000050AAA   0000105000Y",
                "S28800300a000000000004S0000000300BBB   0000000000202500000Y",
                "S28800400A000000000005B000100CCC   0000050000Y",
                "S28800500",
                "",
                "S28800600E000000000001000040000000000009",
                "S28800700X000000000002000200",
                "S28800800E000000000002000010000000000010",
                "S28800900P000000000000B000500BBB   0000201000000000000011",
                "S28801000e0000000000040000000300000000000012",
            };
            var aaa = new StockSecurity("AAA", MarketMIC.XLON);
            var bbb = new StockSecurity("BBB", MarketMIC.XLON);
            // CCC is not subscribed, so its line sends no update and leaves its bid volume at 0.
            var ccc = new StockSecurity("CCC", MarketMIC.XLON);
            var updates = new TestPriceUpdates();
            var adaptor = new PitchFileMarketFeedAdaptor();
            foreach (var stock in new[] { aaa, bbb })
            {
                adaptor.SubscribeBid(stock, updates);
                adaptor.SubscribeAsk(stock, updates);
                adaptor.SubscribeLast(stock, updates);
            }

            PitchFile.Replay(adaptor, lines);
            adaptor.Stop();

            // For AAA, an execution of 40 lowers the bid volume from 150 to 110 and also reports a
            // last trade. The ask emptied at 08:00:00.700 is sent as 0x0, and the last trade is
            // sent again at 16:29:59.
            Assert.Equal(new[]
            {
                "Bid 10.5x100 08:00:00.000", "Ask 10.6x200 08:00:00.100", "Bid 10.5x150 08:00:00.200",
                "Bid 10.5x110 08:00:00.600", "Last 10.5x40 08:00:00.600", "Ask 0x0 08:00:00.700",
                "Last 10.5x40 16:29:59.000",
            }, updates.Of(aaa));
            // For BBB the trade line sends only a Last, with no change to the book. The execution
            // at 08:00:01.000 empties the ask and reports 300 at 20.25.
            Assert.Equal(new[]
            {
                "Ask 20.25x300 08:00:00.300", "Last 20.1x500 08:00:00.900",
                "Ask 0x0 08:00:01.000", "Last 20.25x300 08:00:01.000", "Last 20.25x300 16:29:59.000",
            }, updates.Of(bbb));
            Assert.Empty(updates.Of(ccc));
            Assert.Equal(0ul, ccc.Prices.Bid.Volume);
        }

        [Fact]
        public void TwoThreadsSubscribingOneStockAtOnceCountEachCallbackOnce()
        {
            AtOnce.SubscribeBidsTwiceAndCountBackToZero(new PitchFileMarketFeedAdaptor(), "S");
        }

        [Fact]
        public void OrderBookKeepsTheBestLevelOfEachSide()
        {
            // StockWatch's Depth is driven directly, without the adaptor, and each call's result
            // shows whether the best level of its side changed.
            var watch = new StockWatch(new StockSecurity("AAA", MarketMIC.XLON));
            var time = DateTime.Today;
            PriceVolume best, last;
            bool ended;

            Assert.True(watch.Depth.OrderAdd("1", true, 10.0, 100, time, out best));
            Assert.Equal("100@10", best.ToString());
            // 9.9 is below the best bid of 10, so the best bid is unchanged.
            Assert.False(watch.Depth.OrderAdd("2", true, 9.9, 50, time, out best));
            Assert.True(watch.Depth.OrderAdd("3", false, 10.2, 70, time, out best));
            Assert.Equal(PriceVolume.PriceType.Ask, best.Type);
            Assert.Equal("70@10.2", best.ToString());

            // Executing 40 of order 1 gives a last of 40 at 10 and leaves 60 as the best bid;
            // ended stays false while shares remain.
            Assert.True(watch.Depth.OrderExecution("1", 40, time, out last, out best, out ended));
            Assert.Equal("40@10", last.ToString());
            Assert.Equal("60@10", best.ToString());
            Assert.False(ended);
            // The remaining 60 ends order 1, and the best bid falls to order 2's 50 at 9.9.
            Assert.True(watch.Depth.OrderExecution("1", 60, time, out last, out best, out ended));
            Assert.Equal("50@9.9", watch.Bid.ToString());
            Assert.True(ended);

            // Cancelling 0 shares changes nothing and does not end the order.
            Assert.False(watch.Depth.OrderCancel("3", 0, time, out best, out ended));
            Assert.False(ended);
            Assert.True(watch.Depth.OrderCancel("3", 70, time, out best, out ended));
            // With the only ask gone, the best ask reads 0@0.
            Assert.Equal("0@0", best.ToString());
            Assert.True(ended);
            // Order 3 no longer exists, so an execution against it fails and gives no last.
            Assert.False(watch.Depth.OrderExecution("3", 10, time, out last, out best, out ended));
            Assert.Null(last);
        }
    }
}
