using Belrarix.Objects.Finance.Assets.Stock;
using System;

namespace Belrarix.Feeds.Finance.MarketData
{
    /// <summary>
    /// Market data source where callbacks are registered per stock and per kind of update.
    /// </summary>
    public interface IMarketFeedAdaptor
    {
        /// <summary>
        /// Raised with the affected stock and a long value whenever a subscription is added or
        /// removed.
        /// </summary>
        event Action<IStock, long> OnSubscriptionAdded;
        event Action<IStock, long> OnSubscriptionRemoved;
        event Action OnMarketFeedShutdown;

        string FeedName { get; }
        bool IsStarted { get; }

        bool Start();
        void Stop();

        /// <summary>
        /// Subscribe to bid events of a stock.
        /// </summary>
        void SubscribeBid(IStock stock, IMarketUpdateBid callback);

        /// <summary>
        /// Subscribe to ask events of a stock.
        /// </summary>
        void SubscribeAsk(IStock stock, IMarketUpdateAsk callback);

        /// <summary>
        /// Subscribe to last executed trade prices of a stock.
        /// </summary>
        void SubscribeLast(IStock stock, IMarketUpdateLast callback);

        /// <summary>
        /// Subscribe to exchange market phase changes.
        /// </summary>
        void SubscribePhase(IStock stock, IMarketUpdatePhase callback);

        /// <summary>
        /// Unsubscribe takes the same stock and callback pair that was given to the matching
        /// Subscribe call.
        /// </summary>
        void UnsubscribeBid(IStock stock, IMarketUpdateBid callback);

        void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback);

        void UnsubscribeLast(IStock stock, IMarketUpdateLast callback);

        void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback);
    }
}
