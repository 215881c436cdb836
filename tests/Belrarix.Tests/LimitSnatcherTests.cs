/*
 * Tests LimitSnatchOrder, which sends one IOC limit order at a time and reports the result through
 * ISnatched. The test class is itself the ISnatched receiver: each outcome is queued as a tag with
 * its order, and Outcome waits up to 5 s for the next one. The first test uses TradingSimulator,
 * which fills the order, and ScriptedTradingFeed, which never answers and so leaves an order
 * outstanding. The second test drives order statuses by hand through OrderUpdate.
 */
using System;
using System.Collections.Concurrent;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.LimitSnatcher;
using Xunit;

namespace Belrarix.Tests
{
    public class LimitSnatcherTests : ISnatched
    {
        /// <summary>
        /// The refusal message Snatch gives while an earlier order is still outstanding.
        /// </summary>
        private const string Busy = "LimitSnatch is busy snatching existing order";
        /// <summary>
        /// Outcomes may arrive on the feed's thread, so they pass through a blocking collection
        /// that the test thread waits on.
        /// </summary>
        private readonly BlockingCollection<Tuple<string, Order>> _outcomes = new BlockingCollection<Tuple<string, Order>>();
        private readonly StockListing _listing = new StockListing(new StockSecurity("GSK.LN", MarketMIC.XLON), ExchangeMIC.XLON, TickStatic.Default(), 1);

        public string Id { get { return "LimitSnatcherTests"; } }
        void ISnatched.OnSnatchComplete(LimitSnatchOrder snatcher, Order order) { _outcomes.Add(Tuple.Create("complete", order)); }
        void ISnatched.OnSnatchRejected(LimitSnatchOrder snatcher, Order order) { _outcomes.Add(Tuple.Create("rejected", order)); }

        private Tuple<string, Order> Outcome() { return _outcomes.Wait("no snatch outcome"); }

        [Fact]
        public void FilledSnatchCompletesAndAnOutstandingOneRefusesASecond()
        {
            string message;
            // TradingSimulator answers the order itself; the asserted fill is all 200 at the limit
            // price of 50.5.
            var snatcher = new LimitSnatchOrder(new TradingSimulator(), this);
            Assert.True(snatcher.Snatch("ACC1", _listing, true, 50.5m, 200, out message));

            Tuple<string, Order> outcome = Outcome();
            Assert.Equal("complete", outcome.Item1);
            Assert.Equal(Order.TimeInForce.IOC, outcome.Item2.Duration);
            Assert.Equal(200u, outcome.Item2.QuantityFilled);
            Assert.Equal(50.5m, outcome.Item2.PriceAverage);

            // ScriptedTradingFeed never sends updates, so the first snatch stays outstanding and
            // the second, at another price, is refused.
            var held = new LimitSnatchOrder(new ScriptedTradingFeed(), this);
            Assert.True(held.Snatch("ACC1", _listing, false, 50m, 100, out message));
            Assert.False(held.Snatch("ACC1", _listing, false, 49.9m, 100, out message));
            Assert.Equal(Busy, message);
        }

        [Fact]
        public void SnatchStaysBusyOnlyUntilAFinalUpdateOrARefusal()
        {
            string message;
            var feed = new ScriptedTradingFeed { Refuse = "Disconnected" };
            var snatcher = new LimitSnatchOrder(feed, this);
            // A refused submission returns false with the feed's own message, and it does not
            // leave the snatcher busy.
            Assert.False(snatcher.Snatch("ACC1", _listing, true, 50m, 100, out message));
            Assert.Equal("Disconnected", message);
            // The feed records refused orders as well, so each one is taken off here; otherwise
            // the later Next would return a stale order.
            feed.Next();
            Assert.False(snatcher.Snatch("ACC1", _listing, true, 50m, 100, Destinations.CHIX_EU, out message));
            Assert.Equal("Disconnected", message);
            feed.Next();
            feed.Refuse = null;
            Assert.True(snatcher.Snatch("ACC1", _listing, true, 50m, 100, Destinations.CHIX_EU, out message));
            Order first = feed.Next().Item1;

            // New is not a final status, so the snatcher is still busy.
            snatcher.OrderUpdate(first, Order.Status.New);
            Assert.False(snatcher.Snatch("ACC1", _listing, true, 50m, 100, Destinations.CHIX_EU, out message));
            Assert.Equal(Busy, message);
            // Rejected is final: it raises OnSnatchRejected and frees the snatcher for the next
            // Snatch.
            snatcher.OrderUpdate(first, Order.Status.Rejected);
            Assert.Equal(Tuple.Create("rejected", first), Outcome());

            Assert.True(snatcher.Snatch("ACC1", _listing, true, 50m, 100, out message));
            Order second = feed.Next().Item1;
            // A Canceled order is reported as complete, not as rejected.
            snatcher.OrderUpdate(second, Order.Status.Canceled);
            Assert.Equal(Tuple.Create("complete", second), Outcome());
        }
    }
}
