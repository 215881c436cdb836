using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using System;

namespace Belrarix.Feeds.Finance.Trading
{
    public interface ITradingFeedAdaptor
    {
        event Action OnTradingFeedShutdown;

        string FeedName { get; }
        bool IsStarted { get; }

        bool Start();
        void Stop();

        /// <summary>
        /// Each Try method reports success as a bool and passes text back through message.
        /// </summary>
        bool TrySubmitOrder(Order order, IOrderEvent callback, out string message);

        bool TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out string message);

        /// <summary>
        /// newPrice and newQuantity both default to zero, so a caller may pass only one of them.
        /// </summary>
        bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0, uint newQuantity = 0);
        bool TryCancelOrder(Order order, out string message);

        /// <summary>
        /// Attempts to get an order object that has already been sent to the adaptor.
        /// Returns False if the order is unknown - e.g server restart etc...
        /// </summary>
        bool TryGetOrder(string clientOrderId, out Order order);
    }
}
