/*
 * Drives MarketFillOrder, which buys or sells a quantity by sending limit orders through a trading
 * feed and reports success or failure to a callback. One test runs it against TradingSimulator.
 * The others use ScriptedTradingFeed: the test takes each order sent, sets its fill and text,
 * hands it back with a status through OrderUpdate, and then checks the listing, price and quantity
 * of the next order. The test class is the callback and queues each outcome, and Outcome takes
 * them from that queue in order.
 */
using System.Collections.Concurrent;
using System.Linq;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.MarketFiller;
using Xunit;

namespace Belrarix.Tests
{
    public class MarketFillerTests : IMarketFillerCallback
    {
        /// <summary>
        /// The callback fills this with one entry per completed or failed fill, and Outcome reads
        /// from it.
        /// </summary>
        private readonly BlockingCollection<string> _outcomes = new BlockingCollection<string>();

        public string Id { get { return "MarketFillerTests"; } }
        void IMarketFillerCallback.OnMarketFillerCompleted(MarketFillOrder caller) { _outcomes.Add("completed"); }
        void IMarketFillerCallback.OnMarketFillerFailed(MarketFillOrder caller) { _outcomes.Add("failed"); }

        /// <summary>
        /// Takes the next queued outcome through the Wait helper, passing the text to report if no
        /// outcome comes.
        /// </summary>
        private string Outcome() { return _outcomes.Wait("no market fill outcome"); }

        /// <summary>
        /// A security listed on XLON (priority 1) and CHIX (priority 2) with a half-point tick.
        /// </summary>
        private static StockSecurity TwoListings(string symbol)
        {
            var security = new StockSecurity(symbol, MarketMIC.XLON);
            // Listings are keyed by exchange. The last argument is the priority, and the tests
            // expect the filler to try XLON (1) before CHIX (2).
            security.Listings[ExchangeMIC.CHIX] = new StockListing(security, ExchangeMIC.CHIX, new TickStatic("Half", 0.5m), 2);
            security.Listings[ExchangeMIC.XLON] = new StockListing(security, ExchangeMIC.XLON, new TickStatic("Half", 0.5m), 1);
            return security;
        }

        [Fact]
        public void FillsAtTheTouchThroughTheSimulatorAndFailsWithoutAPrice()
        {
            var simulator = new TradingSimulator();
            StockSecurity priced = TwoListings("VOD.LN");
            priced.Prices.Ask.Price = 101.4;
            // Buys 500 with a starting price argument of 0. Against an ask of 101.4 and a
            // half-point tick, the fill is expected at 101.5, the next tick at or above the ask.
            var filler = new MarketFillOrder(simulator, this, priced, "ACC1", true, 0, 500, Order.TimeInForce.Day);

            filler.Start();
            Assert.Equal("completed", Outcome());
            Assert.Equal(500u, filler.QuantityFilled);
            Assert.Equal(101.5, filler.AveragePrice);

            // RIO.LN is given no ask, so there is no price to send at and the fill reports
            // failure.
            new MarketFillOrder(simulator, this, TwoListings("RIO.LN"), "ACC1", true, 0, 500, Order.TimeInForce.Day).Start();
            Assert.Equal("failed", Outcome());
        }

        [Fact]
        public void ChasesAcrossListingsAndATickFurtherAfterCancelAndReject()
        {
            var feed = new ScriptedTradingFeed();
            // Buys 300 starting at 100.
            var filler = new MarketFillOrder(feed, this, TwoListings("BP.LN"), "ACC1", true, 100, 300, Order.TimeInForce.Day);
            filler.Start();

            // The first order rests, so it is cancelled; a too-late cancel reject sends nothing new.
            Order first = feed.Next().Item1;
            Assert.Equal(ExchangeMIC.XLON, first.Listing.Exchange);
            // New means the order is resting on the book, so the filler asks to cancel it.
            filler.OrderUpdate(first, Order.Status.New);
            Assert.Same(first, Assert.Single(feed.Cancels));
            first.Text = "TooLateToCancel";
            filler.OrderUpdate(first, Order.Status.Rejected);
            Assert.True(feed.IsIdle);
            // The cancel then confirms with 100 filled at 100, which leaves 200 to fill.
            first.QuantityFilled = 100;
            first.PriceAverage = 100m;
            filler.OrderUpdate(first, Order.Status.Canceled);

            Order second = feed.Next().Item1;
            // The remaining 200 goes to the next listing by priority, CHIX, at the same price.
            Assert.Equal(ExchangeMIC.CHIX, second.Listing.Exchange);
            Assert.Equal(100m, second.Price);
            Assert.Equal(200u, second.Quantity);
            // A NoLiquidity reject moves the order back to XLON, one tick further: 100 + 0.5 =
            // 100.5.
            second.Text = "NoLiquidity";
            filler.OrderUpdate(second, Order.Status.Rejected);

            Order third = feed.Next().Item1;
            Assert.Equal(ExchangeMIC.XLON, third.Listing.Exchange);
            Assert.Equal(100.5m, third.Price);
            third.QuantityFilled = 200;
            third.PriceAverage = 100.5m;
            filler.OrderUpdate(third, Order.Status.Filled);

            // The average is (100 * 100 + 200 * 100.5) / 300 = 30100 / 300 = 100.3333.
            Assert.Equal("completed", Outcome());
            Assert.Equal(300u, filler.QuantityFilled);
            Assert.Equal(100.3333, filler.AveragePrice, 4);
        }

        [Fact]
        public void SellFailsOnTheSixthRejectOrRefusal()
        {
            var feed = new ScriptedTradingFeed();
            // Sells 100 starting at 100, so each step down in price is one tick lower.
            var filler = new MarketFillOrder(feed, this, TwoListings("HSBA.LN"), "ACC1", false, 100, 100, Order.TimeInForce.Day);
            filler.Start();

            Order first = feed.Next().Item1;
            first.Text = "Halted";
            filler.OrderUpdate(first, Order.Status.Rejected);
            Order second = feed.Next().Item1;
            second.Text = "Halted";
            // From here the feed turns down each submit with this message, but Next still hands
            // back each order that was tried.
            feed.Refuse = "Disconnected";
            filler.OrderUpdate(second, Order.Status.Rejected);

            Assert.Equal("failed", Outcome());
            var prices = new[] { first, second }.Concat(Enumerable.Range(0, 4).Select(i => feed.Next().Item1)).Select(o => o.Price);
            // Two attempts are made at each price before it drops a tick: 100, 100, 99.5, 99.5,
            // 99, 99. The sixth failed attempt ends the fill.
            Assert.Equal(new[] { 100m, 100m, 99.5m, 99.5m, 99m, 99m }, prices);
            Assert.True(feed.IsIdle);
            Assert.Equal(0u, filler.QuantityFilled);
        }

        /// <summary>
        /// A reject that is not a too-late cancel ends the order: what it filled counts, and the
        /// rest goes out as a new order that is cancelled in its turn.
        /// </summary>
        [Fact]
        public void ARejectAfterACancelAndAPartFillResendsTheRestAndCancelsIt()
        {
            var feed = new ScriptedTradingFeed();
            var filler = new MarketFillOrder(feed, this, TwoListings("GSK.LN"), "ACC1", true, 100, 300, Order.TimeInForce.Day);
            filler.Start();

            Order first = feed.Next().Item1;
            filler.OrderUpdate(first, Order.Status.New);
            first.QuantityFilled = 100;
            first.PriceAverage = 100m;
            // This text is not the too-late-to-cancel reject, so the reject ends this order, and
            // its 100 filled counts.
            first.Text = "RejectReasonOrderNotFound - Unknown order";
            filler.OrderUpdate(first, Order.Status.Rejected);

            Order second = feed.Next().Item1;
            Assert.Equal(200u, second.Quantity);
            filler.OrderUpdate(second, Order.Status.New);
            // The resent 200 also rests, so it is cancelled too, and both orders appear among the
            // cancel requests.
            Assert.Equal(new[] { first, second }, feed.Cancels);
            second.QuantityFilled = 200;
            second.PriceAverage = 100m;
            filler.OrderUpdate(second, Order.Status.Canceled);
            Assert.Equal("completed", Outcome());
            Assert.Equal(300u, filler.QuantityFilled);
        }

        [Fact]
        public void NothingIsSentOnceTheSixthCancelRefusalFailsTheFill()
        {
            // The feed turns down every cancel request with this text.
            var feed = new ScriptedTradingFeed { RefuseCancel = "Couldn't get a lock on order callback" };
            var filler = new MarketFillOrder(feed, this, TwoListings("AZN.LN"), "ACC1", false, 100, 300, Order.TimeInForce.Day);
            filler.Start();

            Order first = feed.Next().Item1;
            // Each Updated status leads to a cancel attempt, and the sixth refusal fails the fill.
            for (int i = 0; i < 6; i++)
                filler.OrderUpdate(first, Order.Status.Updated);
            Assert.Equal("failed", Outcome());
            first.QuantityFilled = 100;
            first.PriceAverage = 100m;
            // A late cancel confirmation still adds its 100 filled, but no new order goes out
            // after the failure.
            filler.OrderUpdate(first, Order.Status.Canceled);
            Assert.True(feed.IsIdle);
            Assert.Equal(100u, filler.QuantityFilled);
        }
    }
}
