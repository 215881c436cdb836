/*
 * Drives QuoteAdaptor and OrderAdaptor with quotes and orders sent through SterlingTerminal, then
 * checks what comes back. The test class is itself the subscriber for bid, ask, last and phase
 * updates and the stoploss callback. Each of those writes a formatted string to _updates, and the
 * raw quote handler writes to _raw, so a test reads both queues in the order things arrived. xUnit
 * builds a new instance for every test, so the constructor points SterlingWrapper at this
 * instance's adaptors and starts them, and Dispose stops them. Order tests read status changes one
 * at a time from TestOrderEvents.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using Belrarix.Apps.Finance.SterlingTrader;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Interop.SterlingTrader;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using SterlingLib;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// QuoteAdaptor and OrderAdaptor on the terminal's stand-in, through the wrapper and the
    /// interop's event providers and sink helpers. The terminal sends in order on one thread, so
    /// a later event shows that the earlier ones are done.
    /// </summary>
    [Collection("Sterling Trader terminal")]
    public class SterlingTraderTests : IDisposable, IMarketUpdateBid, IMarketUpdateAsk, IMarketUpdateLast, IMarketUpdatePhase, ISmartStoplossCallback
    {
        private readonly QuoteAdaptor _quotes = new QuoteAdaptor("SterlingTrader");
        private readonly OrderAdaptor _orders = new OrderAdaptor("SterlingTrader");
        /// <summary>
        /// _updates gets one string for each typed callback and _raw one for each raw quote. Both
        /// collections are unbounded, so adding to them never waits.
        /// </summary>
        private readonly BlockingCollection<string> _updates = new BlockingCollection<string>();
        private readonly BlockingCollection<string> _raw = new BlockingCollection<string>();

        public SterlingTraderTests()
        {
            // SterlingWrapper holds one quote manager and one order manager in static properties,
            // so each test replaces the previous test's pair. The Collection attribute keeps the
            // tests in that collection from running at the same time.
            SterlingWrapper.QuoteManager = _quotes;
            SterlingWrapper.OrderManager = _orders;
            // Assert.True fails the constructor, and with it the test, if either adaptor does not
            // start.
            Assert.True(_quotes.Start());
            Assert.True(_orders.Start());
            _quotes.OnRawQuoteUpdate += (time, symbol, phase, last, lastSize, hasLast, bid, bidSize, hasBid, ask, askSize, hasAsk) =>
                _raw.Add(Format("{0} {1} bid {2}@{3} {4} ask {5}@{6} {7} last {8}@{9} {10}", symbol, phase, bidSize, bid, hasBid, askSize, ask, hasAsk, lastSize, last, hasLast));
        }

        public void Dispose()
        {
            // Quotes are stopped before orders. The shutdown test stops _orders itself, so Stop
            // runs twice for it there.
            _quotes.Stop();
            _orders.Stop();
        }

        void IMarketUpdateBid.OnPriceBid(IStock stock, PriceVolume bid) { _updates.Add(Format("bid {0}@{1}", bid.Volume, bid.Price)); }
        void IMarketUpdateAsk.OnPriceAsk(IStock stock, PriceVolume ask) { _updates.Add(Format("ask {0}@{1}", ask.Volume, ask.Price)); }
        void IMarketUpdateLast.OnPriceLast(IStock stock, PriceVolume last) { _updates.Add(Format("last {0}@{1}", last.Volume, last.Price)); }
        /// <summary>
        /// Reports the stock's phase after the change, e.g. "phase Auction".
        /// </summary>
        void IMarketUpdatePhase.OnPhaseChange(IStock stock) { _updates.Add("phase " + stock.Phase); }
        /// <summary>
        /// The stoploss callback only records completion and fills add nothing, so _updates shows
        /// one "complete" for each finished stoploss.
        /// </summary>
        string ISmartStoplossCallback.Id { get { return "SterlingTraderTests"; } }
        void ISmartStoplossCallback.OnSmartStoplossComplete(SmartStoplossOrder order) { _updates.Add("complete"); }
        void ISmartStoplossCallback.OnSmartStoplossFill(SmartStoplossOrder order) { }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal separator, so the expected strings hold
        /// whatever the machine's locale is.
        /// </summary>
        private static string Format(string format, params object[] values)
        {
            return string.Format(CultureInfo.InvariantCulture, format, values);
        }

        /// <summary>
        /// Reads the next string of a queue through the Wait helper, with "no update" as its
        /// message.
        /// </summary>
        private static string Next(BlockingCollection<string> updates)
        {
            return updates.Wait("no update");
        }

        /// <summary>
        /// Builds an LSE listing of a new XLON stock with the default tick table, for orders and
        /// stoplosses that need a listing rather than a security.
        /// </summary>
        private static StockListing Listing(string symbol)
        {
            return new StockListing(new StockSecurity(symbol, MarketMIC.XLON), ExchangeMIC.LSE, TickStatic.Default());
        }

        [Fact]
        public void SubscribedStockGetsBidAskLastAndStoredPrices()
        {
            var stock = new StockSecurity("STQ1.LN", MarketMIC.XLON);
            _quotes.SubscribeBid(stock, this);
            _quotes.SubscribeAsk(stock, this);
            _quotes.SubscribeLast(stock, this);

            // The quote fields are: symbol; exchange, price and size of the bid; the same three
            // for the ask; then last price and size. "-" leaves a field out. Here that gives a bid
            // of 100 at 10.00 on LSE, an ask of 200 at 10.10 on LSE and a last of 50 at 10.05.
            SterlingTerminal.SendQuote("STQ1.LN LSE 10.00 100 LSE 10.10 200 10.05 50");

            // The typed updates come ask first, then bid, then last, and the asserts depend on
            // that order.
            Assert.Equal("ask 200@10.1", Next(_updates));
            Assert.Equal("bid 100@10", Next(_updates));
            Assert.Equal("last 50@10.05", Next(_updates));
            // Draining this quote's raw update before reading stock.Prices means the whole quote
            // has been handled.
            Next(_raw);
            Assert.Equal(10.00, stock.Prices.Bid.Price);
            Assert.Equal(200UL, stock.Prices.Ask.Volume);
            Assert.Equal(10.05, stock.Prices.Last.Price);
            // One trade of 50 at 10.05 makes both the volume 50 and the VWAP 10.05 * 50 / 50 =
            // 10.05.
            Assert.Equal(50UL, stock.Prices.OHLC.Volume);
            Assert.Equal(10.05, stock.Prices.VWAP);
        }

        /// <summary>
        /// Stoplosses on four stocks with TradingSimulator: each completes, and unsubscribes, on the
        /// simulator's threads while the terminal goes on quoting its stock. Another subscriber
        /// still gets every trade.
        /// </summary>
        [Fact]
        public void StoplossesCompleteWhileTheTerminalGoesOnQuoting()
        {
            // The stoplosses trade on TradingSimulator, while their quotes still come from the
            // terminal through _quotes.
            var manager = new SmartStoplossManagement(_quotes, new TradingSimulator());
            var lasts = new TestPriceUpdates();
            string[] symbols = { "STQ5.LN", "STQ6.LN", "STQ7.LN", "STQ8.LN" };
            foreach (string symbol in symbols)
            {
                StockListing listing = Listing(symbol);
                // Each stoploss reports to this class, so its completion lands in _updates.
                manager.CreateSmartStoploss(new Strategy(listing.Security), this, "ACC1", listing, true, 110, 95, 300);
                // A second last-price subscriber on each stock, which counts every trade it is
                // handed.
                _quotes.SubscribeLast(listing.Security, lasts);
            }

            for (int i = 0; i < 4000; i++)
            {
                // Quotes cycle through the four stocks by i % 4, with a last of 100 except where i
                // % 901 == 100, which gives 95. The values i = 100, 1001, 1902, 2803 and 3704 fall
                // on STQ5, STQ6, STQ7, STQ8 and STQ5 again, so each stock trades at 95 at least
                // once among its 1000 quotes.
                SterlingTerminal.SendQuote(symbols[i % 4] + " LSE 99 100 LSE 101 100 " + (i % 901 == 100 ? 95 : 100) + " 10");
            }
            // The four completions may come in any stock order, which the four equal strings
            // allow.
            Assert.Equal(new[] { "complete", "complete", "complete", "complete" }, new[] { Next(_updates), Next(_updates), Next(_updates), Next(_updates) });
            // All 4000 lasts, 1000 per stock, must still reach the other subscriber within 5
            // seconds after the stoplosses have unsubscribed.
            Assert.True(SpinWait.SpinUntil(() => lasts.Count == 4000, 5000));
        }

        [Fact]
        public void CrossedBookOfOneExchangeIsAnAuction()
        {
            var stock = new StockSecurity("STQ2.LN", MarketMIC.XLON);
            // The phase update comes before the bid of the same quote, as the asserts expect.
            _quotes.SubscribePhase(stock, this);
            _quotes.SubscribeBid(stock, this);

            SterlingTerminal.SendQuote("STQ2.LN LSE 10.00 100 LSE 10.10 100 - -");
            Assert.Equal("phase Trading", Next(_updates));
            Assert.Equal("bid 100@10", Next(_updates));

            // Crossed on one exchange: auction, and its bid is not sent.
            SterlingTerminal.SendQuote("STQ2.LN LSE 10.10 200 LSE 10.00 100 - -");
            Assert.Equal("phase Auction", Next(_updates));

            // The same prices from two exchanges are trading.
            SterlingTerminal.SendQuote("STQ2.LN LSE 10.10 300 CHIX 10.00 100 - -");
            Assert.Equal("phase Trading", Next(_updates));
            // Once the book is trading again, the bid of 300 at 10.10 is sent.
            Assert.Equal("bid 300@10.1", Next(_updates));
            // PhasePrevious keeps the phase just left, Auction, after the switch back to Trading.
            Assert.Equal(Phase.Auction, stock.PhasePrevious);
        }

        [Fact]
        public void UnsubscribingDeregistersAndRegisteringAgainBringsASnapshot()
        {
            var stock = new StockSecurity("STQ3.LN", MarketMIC.XLON);
            _quotes.SubscribeBid(stock, this);
            SterlingTerminal.SendQuote("STQ3.LN LSE 10.00 100 LSE 10.10 100 - -");
            Assert.Equal("bid 100@10", Next(_updates));
            // The raw update follows the typed one. Only its start is checked, since the ask and
            // last fields follow.
            Assert.StartsWith("STQ3.LN Trading bid 100@10", Next(_raw));

            // Removing the only subscription deregisters the symbol, so the next quote is not
            // delivered.
            _quotes.UnsubscribeBid(stock, this);
            SterlingTerminal.SendQuote("STQ3.LN LSE 11.00 500 LSE 11.10 600 - -");
            // Subscribing again registers the symbol anew, and registering brings a snapshot of
            // the book, which now holds an 11.00 bid and an 11.10 ask.
            _quotes.SubscribeAsk(stock, this);
            // This quote carries only a last, 10 at 11.05, so its raw update shows the bid and ask
            // as absent.
            SterlingTerminal.SendQuote("STQ3.LN - - - - - - 11.05 10");

            // The quote sent while deregistered never arrived; the snapshot set the ask silently.
            Assert.StartsWith("STQ3.LN Trading bid 0@0 False ask 0@0 False last 10@11.05", Next(_raw));
            Assert.Equal(11.10, stock.Prices.Ask.Price);
            Assert.Equal(600UL, stock.Prices.Ask.Volume);
            Assert.Equal(11.00, stock.Prices.Bid.Price);
            // Neither the snapshot nor the last-only quote raised a typed update: the ask
            // subscriber got nothing, and last is not subscribed.
            Assert.Empty(_updates);
        }

        [Fact]
        public void RawUpdatesReachTheRawHandler()
        {
            var stock = new StockSecurity("STQ4.LN", MarketMIC.XLON);
            // A raw subscription alone, with no typed subscriber, registers the symbol.
            _quotes.SubscribeRawUpdates(stock);

            SterlingTerminal.SendQuote("STQ4.LN LSE 10.00 100 LSE 10.10 200 10.05 50");

            // All three sides are quoted, so every has-flag is True.
            Assert.Equal("STQ4.LN Trading bid 100@10 True ask 200@10.1 True last 50@10.05 True", Next(_raw));
        }

        [Fact]
        public void RawSubscriptionMadeBeforeStartIsRegisteredAndOutlivesTheLastBidSubscriber()
        {
            var quotes = new QuoteAdaptor("SterlingTrader");
            var raw = new BlockingCollection<string>();
            quotes.OnRawQuoteUpdate += (time, symbol, phase, last, lastSize, hasLast, bid, bidSize, hasBid, ask, askSize, hasAsk) => raw.Add(Format("{0} bid {1}@{2}", symbol, bidSize, bid));
            var stock = new StockSecurity("STQ10.LN", MarketMIC.XLON);
            // This subscription is made before Start, so Start has to register the symbol for the
            // first quote to arrive.
            quotes.SubscribeRawUpdates(stock);
            // try/finally stops this second adaptor even when an assert fails, since Dispose stops
            // only the class's own adaptors.
            try
            {
                Assert.True(quotes.Start());
                SterlingTerminal.SendQuote("STQ10.LN LSE 10.00 100 LSE 10.10 200 - -");
                Assert.Equal("STQ10.LN bid 100@10", Next(raw));

                // Adding and removing the only bid subscriber must leave the symbol registered,
                // because the raw subscription still holds it.
                quotes.SubscribeBid(stock, this);
                quotes.UnsubscribeBid(stock, this);
                SterlingTerminal.SendQuote("STQ10.LN LSE 10.01 300 LSE 10.10 200 - -");
                Assert.Equal("STQ10.LN bid 300@10.01", Next(raw));
            }
            finally
            {
                quotes.Stop();
            }
        }

        [Fact]
        public void TwoThreadsSubscribingOneStockAtOnceCountEachCallbackOnce()
        {
            // Two threads subscribe the same stocks at once through AtOnce, on the class's
            // adaptor, with symbols starting "STQ11.".
            AtOnce.SubscribeBidsTwiceAndCountBackToZero(_quotes, "STQ11.");
        }

        [Fact]
        public void SubmittedOrderIsAcceptedAndFilledAtItsLimit()
        {
            var events = new TestOrderEvents();
            var order = new Order("ACC1", Listing("STO1.LN"), true, 10.00m, 100, Order.OrderType.Limit, Order.TimeInForce.Day);
            // The ask of 9.95 is below the 10.00 limit, yet the fill comes at the limit of 10.00,
            // not at the ask.
            SterlingTerminal.SendQuote("STO1.LN LSE 9.90 100 LSE 9.95 100 - -");
            string message;

            // TrySubmitOrder answers at once with "PendingNew". Acceptance and then the fill
            // arrive later through events.
            Assert.True(_orders.TrySubmitOrder(order, events, out message));
            Assert.Equal("PendingNew", message);
            Assert.Equal(Order.Status.Accepted, events.Next());
            Assert.Equal(Order.Status.Filled, events.Next());
            Assert.Equal(100u, order.QuantityFilled);
            Assert.Equal(0u, order.QuantityRemaining);
            Assert.Equal(10.00m, order.PriceAverage);
        }

        [Fact]
        public void WorkingOrderIsFoundReplacedAndCancelled()
        {
            var events = new TestOrderEvents();
            // No quote is sent for STO2.LN, so after acceptance the order stays working and can be
            // found, replaced and cancelled.
            var order = new Order("ACC1", Listing("STO2.LN"), true, 9.00m, 100, Order.OrderType.Limit, Order.TimeInForce.Day);
            string message;
            Order found;

            Assert.True(_orders.TrySubmitOrder(order, events, out message));
            Assert.Equal(Order.Status.Accepted, events.Next());
            // Lookup is by OrderIdClient and returns the same Order instance. An unknown id gives
            // false.
            Assert.True(_orders.TryGetOrder(order.OrderIdClient, out found));
            Assert.Same(order, found);
            Assert.False(_orders.TryGetOrder("no such order", out found));

            // Only the price changes: leaving newQuantity at 0 keeps the quantity at 100.
            Assert.True(_orders.TryReplaceOrder(order, out message, newPrice: 9.50m));
            Assert.Equal("PendingReplace", message);
            Assert.Equal(Order.Status.Replaced, events.Next());
            Assert.Equal(9.50m, order.Price);
            Assert.Equal(100u, order.Quantity);

            Assert.True(_orders.TryCancelOrder(order, out message));
            Assert.Equal(Order.Status.Cancelled, events.Next());
        }

        [Fact]
        public void RejectedOrderComesBackWithItsTextAndIsForgotten()
        {
            var events = new TestOrderEvents();
            // A quantity of 0, sent to Destinations.LSE, is refused, and the reason and text end
            // up in order.Text.
            var order = new Order("ACC1", Listing("STO3.LN"), false, 10.00m, 0, Order.OrderType.Limit, Order.TimeInForce.Day);
            string message;

            Assert.True(_orders.TrySubmitOrder(order, events, Destinations.LSE, out message));
            Assert.Equal(Order.Status.Rejected, events.Next());
            Assert.Equal("RejectReasonInvalidQuantity - Quantity must be positive", order.Text);
            // After the rejection the client order id is no longer mapped, so cancelling fails
            // with that message.
            Assert.False(_orders.TryCancelOrder(order, out message));
            Assert.Equal("ClientOrderId not mapped", message);
        }

        [Fact]
        public void TerminalShutdownReachesBothFeeds()
        {
            Assert.True(_orders.IsStarted);
            var market = new ManualResetEventSlim();
            var trading = new ManualResetEventSlim();
            _quotes.OnMarketFeedShutdown += market.Set;
            _orders.OnTradingFeedShutdown += trading.Set;

            // One terminal shutdown raises both the market-feed and the trading-feed shutdown
            // events, each awaited for up to 5 seconds.
            SterlingTerminal.Shutdown();

            Assert.True(market.Wait(TimeSpan.FromSeconds(5)));
            Assert.True(trading.Wait(TimeSpan.FromSeconds(5)));
            // After Stop, IsStarted turns false. Dispose then calls Stop once more.
            _orders.Stop();
            Assert.False(_orders.IsStarted);
        }
    }
}
