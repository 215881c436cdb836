/*
 * Keeps a process-wide registry of market feed adaptors keyed by feed name, plus a map that ties
 * each stock to one of those adaptors. An adaptor must be registered with AddFeed before
 * TrySetFeed can bind a stock to it by name. A stock must be bound before the Subscribe and
 * Unsubscribe helpers can route a callback to its adaptor. Start and Stop act on every registered
 * adaptor at once. Failures are logged through NLog rather than thrown, and only TrySetFeed and
 * TryGetFeed report success to the caller.
 */
using System.Collections.Concurrent;
using Belrarix.Feeds.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using NLog;

namespace Belrarix.Feeds.Finance.MarketData
{
    public static class MarketFeedManager
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public const int DefaultConnectionTimeout = 15;

        #region State

        //state
        private static ConcurrentDictionary<string, IMarketFeedAdaptor> _feeds = new ConcurrentDictionary<string, IMarketFeedAdaptor>();
        /// <summary>
        /// Stock-to-adaptor map, written only inside TrySetFeed under a lock on the stock and read
        /// without locking by TryGetFeed and every subscription helper.
        /// </summary>
        private static ConcurrentDictionary<IStock, IMarketFeedAdaptor> _mapStockListing2MarketFeed = new ConcurrentDictionary<IStock, IMarketFeedAdaptor>();

        #endregion

        #region Management

        #region Build

        /// <summary>
        /// Sets up a stock listing to a specific feed... that's why they call it a 'listing'
        /// </summary>
        public static bool TrySetFeed(IStock stock, string feed)
        {

            IMarketFeedAdaptor adaptor;
            // For an unknown feed name nothing is locked or changed, and false is returned.
            if (!_feeds.TryGetValue(feed, out adaptor))
            {
                Log.Error("SetFeed failed as there is no adaptor avaliable for " + feed);
                return false;
            }

            // Locking the stock object serializes concurrent TrySetFeed calls for the same stock,
            // so the remove-then-add pair below does not interleave. Readers do not take this
            // lock, so between the two steps a TryGetFeed may find no adaptor for the stock.
            lock (stock)
            {
                IMarketFeedAdaptor oldAdaptor;
                // Any existing mapping is removed first. The type comparison only decides whether
                // to log a warning, and rebinding to the same adaptor type still replaces the
                // entry.
                if (_mapStockListing2MarketFeed.TryRemove(stock, out oldAdaptor) && oldAdaptor.GetType() != adaptor.GetType())
                {
                    Log.Warn("TODO - Remove subscriptions from old adaptor and add them to the new adaptor");
                }
                // TryAdd fails only if another entry for this stock appeared after the removal,
                // which the lock rules out among callers of this method; even then true is
                // returned.
                if (!_mapStockListing2MarketFeed.TryAdd(stock, adaptor))
                    Log.Error("Threading issue! Anything accessing this dictionary should have a lock on the key");
            }
            return true;
        }

        public static bool TryGetFeed(IStock stock, out IMarketFeedAdaptor adaptor)
        {
            // Lock-free read that returns false, with adaptor null, when the stock was never
            // bound.
            return _mapStockListing2MarketFeed.TryGetValue(stock, out adaptor);
        }

        public static void AddFeed(IMarketFeedAdaptor adaptor)
        {
            // Keyed by adaptor.FeedName, the name TrySetFeed later looks up. On a duplicate name
            // the first adaptor stays registered, and the new one is ignored apart from the log
            // line.
            if (!_feeds.TryAdd(adaptor.FeedName, adaptor))
            {
                Log.Error("MarketFeedManager is already managing the {0} feed. Why are you trying to add it again?", adaptor.FeedName);
            }
        }

        public static void RemoveFeed(string feed)
        {
            IMarketFeedAdaptor adaptor;
            if (_feeds.TryRemove(feed, out adaptor))
            {
                // Removal stops the adaptor only if IsStarted reports it running.
                if(adaptor.IsStarted) adaptor.Stop();
            }
            else
            {
                Log.Error("Can not remove {0} as this feed is not managed", feed);
            }
        }

        #endregion

        #region Lifecycle

        public static void Start()
        {
            // Adaptors already running are skipped, so calling Start again after AddFeed of a new
            // adaptor starts only those not yet started.
            foreach(var feed in _feeds.Values)
                if(!feed.IsStarted)
                    feed.Start();
        }

        public static void Stop()
        {
            // Mirrors Start: only adaptors reporting IsStarted are stopped, and all of them stay
            // registered for a later Start.
            foreach(var feed in _feeds.Values)
                if(feed.IsStarted)
                    feed.Stop();
        }

        #endregion

        #endregion

        #region Utility functions

        public static void SubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            IMarketFeedAdaptor feed;
            // Each helper below follows the same pattern. It resolves the stock's adaptor through
            // TryGetFeed and forwards the call unchanged, or logs an error and drops the request
            // if the stock was never bound with TrySetFeed.
            if (TryGetFeed(stock, out feed))
                feed.SubscribeBid(stock, callback);
            else
                Log.Error("SubscribeBid couldn't subscribe to {0} as it has no mapped feed adaptor", stock);
        }

        public static void SubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            IMarketFeedAdaptor feed;
            if (TryGetFeed(stock, out feed))
                feed.SubscribeAsk(stock, callback);
            else
                Log.Error("SubscribeAsk couldn't subscribe to {0} as it has no mapped feed adaptor", stock);
        }

        public static void SubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            IMarketFeedAdaptor feed;
            if (TryGetFeed(stock, out feed))
                feed.SubscribeLast(stock, callback);
            else
                Log.Error("SubscribeLast couldn't subscribe to {0} as it has no mapped feed adaptor", stock);
        }

        public static void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            IMarketFeedAdaptor feed;
            if (TryGetFeed(stock, out feed))
                feed.UnsubscribeAsk(stock, callback);
            else
                Log.Error("UnsubscribeBidAsk couldn't unsubscribe to {0} as it has no mapped feed adaptor", stock);
        }
        /// <summary>
        /// Bid and ask use separate callback interfaces, so each side is subscribed and
        /// unsubscribed on its own.
        /// </summary>
        public static void UnsubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            IMarketFeedAdaptor feed;
            if (TryGetFeed(stock, out feed))
                feed.UnsubscribeBid(stock, callback);
            else
                Log.Error("UnsubscribeBidAsk couldn't unsubscribe to {0} as it has no mapped feed adaptor", stock);
        }
        public static void UnsubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            IMarketFeedAdaptor feed;
            if (TryGetFeed(stock, out feed))
                feed.UnsubscribeLast(stock, callback);
            else
                Log.Error("UnsubscribeLast couldn't unsubscribe to {0} as it has no mapped feed adaptor", stock);
        }
        #endregion
    }
}
