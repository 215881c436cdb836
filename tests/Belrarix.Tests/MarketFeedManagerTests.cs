/*
 * Checks that MarketFeedManager sends each stock to the feed it was mapped to by feed name, and
 * passes bid, ask and last subscriptions on only for mapped stocks. It also checks that the
 * manager starts registered feeds and stops a feed when removing it. The test class is itself the
 * price callback, with empty handlers, so it can pass itself when subscribing. RecordingFeed logs
 * each call it receives as text, so the test can compare the order of the forwarded calls.
 */
using System;
using System.Collections.Generic;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Prices;
using Xunit;

namespace Belrarix.Tests
{
    public class MarketFeedManagerTests : IMarketUpdateBid, IMarketUpdateAsk, IMarketUpdateLast
    {
        /// <summary>
        /// A market feed that records what is subscribed to it.
        /// </summary>
        private class RecordingFeed : IMarketFeedAdaptor
        {
            /// <summary>
            /// Each subscribe or unsubscribe call appends its kind, with "-" marking a removal,
            /// followed by the stock's text, which the assertion expects to be the symbol, such as
            /// "BP.LN".
            /// </summary>
            public readonly List<string> Subscriptions = new List<string>();
            public RecordingFeed(string name) { FeedName = name; }
            public event Action<IStock, long> OnSubscriptionAdded;
            public event Action<IStock, long> OnSubscriptionRemoved;
            public event Action OnMarketFeedShutdown;
            public string FeedName { get; private set; }
            public bool IsStarted { get; private set; }
            /// <summary>
            /// Start reports success and sets IsStarted, which the test reads to see that the
            /// manager's Start and RemoveFeed reach this feed.
            /// </summary>
            public bool Start() { IsStarted = true; return true; }
            public void Stop() { IsStarted = false; }
            public void SubscribeBid(IStock stock, IMarketUpdateBid callback) { Subscriptions.Add("bid " + stock); }
            public void SubscribeAsk(IStock stock, IMarketUpdateAsk callback) { Subscriptions.Add("ask " + stock); }
            public void SubscribeLast(IStock stock, IMarketUpdateLast callback) { Subscriptions.Add("last " + stock); }
            public void SubscribePhase(IStock stock, IMarketUpdatePhase callback) { }
            public void UnsubscribeBid(IStock stock, IMarketUpdateBid callback) { Subscriptions.Add("-bid " + stock); }
            public void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback) { Subscriptions.Add("-ask " + stock); }
            public void UnsubscribeLast(IStock stock, IMarketUpdateLast callback) { Subscriptions.Add("-last " + stock); }
            public void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback) { }
        }

        /// <summary>
        /// The handlers are empty because the test checks which subscriptions reach the feed, not
        /// which prices arrive.
        /// </summary>
        void IMarketUpdateBid.OnPriceBid(IStock stock, PriceVolume bid) { }
        void IMarketUpdateAsk.OnPriceAsk(IStock stock, PriceVolume ask) { }
        void IMarketUpdateLast.OnPriceLast(IStock stock, PriceVolume last) { }

        [Fact]
        public void RegisteredFeedServesTheStocksMappedToIt()
        {
            var feed = new RecordingFeed("ManagerTestFeed");
            var mapped = new StockSecurity("BP.LN", MarketMIC.XLON);
            var unmapped = new StockSecurity("RIO.LN", MarketMIC.XLON);
            MarketFeedManager.AddFeed(feed);

            // TrySetFeed succeeds for a registered feed name and fails for an unknown one, which
            // leaves RIO.LN with no feed; TryGetFeed then reports that.
            Assert.True(MarketFeedManager.TrySetFeed(mapped, "ManagerTestFeed"));
            Assert.False(MarketFeedManager.TrySetFeed(unmapped, "NoSuchFeed"));
            IMarketFeedAdaptor found;
            Assert.True(MarketFeedManager.TryGetFeed(mapped, out found));
            Assert.Same(feed, found);
            Assert.False(MarketFeedManager.TryGetFeed(unmapped, out found));

            // These calls should reach the feed in this order; the bid for the unmapped RIO.LN
            // should not reach it and is absent from the expected list.
            MarketFeedManager.SubscribeBid(mapped, this);
            MarketFeedManager.SubscribeAsk(mapped, this);
            MarketFeedManager.SubscribeLast(mapped, this);
            MarketFeedManager.SubscribeBid(unmapped, this);
            MarketFeedManager.UnsubscribeLast(mapped, this);
            Assert.Equal(new[] { "bid BP.LN", "ask BP.LN", "last BP.LN", "-last BP.LN" }, feed.Subscriptions);

            MarketFeedManager.Start();
            Assert.True(feed.IsStarted);
            // Removing the feed is expected to stop it, so IsStarted goes back to false.
            MarketFeedManager.RemoveFeed("ManagerTestFeed");
            Assert.False(feed.IsStarted);
        }
    }
}
