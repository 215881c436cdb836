/*
 * Simulates a trading feed that accepts orders and reports outcomes through each order's
 * IOrderEvent callback, without contacting any exchange. Submitted orders are stored by client
 * order ID in a concurrent map. A thread-pool work item then marks each order completely filled at
 * its own price and reports Filled. Replace and cancel first remove the stored entry and then
 * queue a work item that reports Replaced or Canceled, so after either call the ID is no longer
 * found. Callbacks run on thread-pool threads and may arrive after the Try method has already
 * returned its pending message.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;

namespace Belrarix.Feeds.Finance.Simulators
{


    public class TradingSimulator : ITradingFeedAdaptor
    {
        #region OrderCallback
        /// <summary>
        /// Pairs an order with the callback to notify, so one object can be stored in the map and
        /// also passed as the work-item state.
        /// </summary>
        private class OrderCallback
        {
            public Order Order;
            public IOrderEvent Callback;
            public OrderCallback(Order order, IOrderEvent callback)
            {
                Order = order;
                Callback = callback;
            }
        }
        #endregion

        #region Fields

        #region feedName

        private string _feedName;

        /// <summary>
        /// This counter is shared by all instances and incremented atomically, so the first
        /// simulator is named TradingSimulator1, the second TradingSimulator2, and so on.
        /// </summary>
        private static long _instanceCounter;

        #endregion

        #region OnTradingFeedShutdown
        public event Action OnTradingFeedShutdown;
        #endregion

        #region _mapOrderEvents

        /// <summary>
        /// The map is keyed by OrderIdClient, and filled orders stay in it until they are replaced
        /// or canceled, which lets TryGetOrder still find them.
        /// </summary>
        private ConcurrentDictionary<string, OrderCallback> _mapOrderEvents = new ConcurrentDictionary<string, OrderCallback>();

        #endregion

        #endregion



        #region Constructors

        public TradingSimulator()
        {
            _feedName = typeof(TradingSimulator).Name + Interlocked.Increment(ref _instanceCounter);
        }

        #endregion



        #region Methods


        #region Public

        #region Properties

        public string FeedName { get { return _feedName; } }

        #region IsStarted

        private bool _IsStarted;

        public bool IsStarted { get { return _IsStarted; } private set { _IsStarted = value; } }

        #endregion

        #endregion

        public bool Start()
        {
            IsStarted = true;
            return true;
        }

        public void Stop()
        {
            IsStarted = false;
        }

        public bool TrySubmitOrder(Order order, IOrderEvent callback, out string message)
        {

            OrderCallback oc = new OrderCallback(order, callback);
            // TryAdd rejects an ID that is already present, so a second submit with the same
            // client ID fails with AlreadyAdded and queues nothing. A null ID makes
            // ConcurrentDictionary throw.
            if (_mapOrderEvents.TryAdd(order.OrderIdClient, oc))
            {
                ThreadPool.QueueUserWorkItem(this.AddOrder, oc);
                message = "PendingNew";
                return true;
            }
            else
            {
                message = "AlreadyAdded";
                return false;
            }
        }
        public bool TrySubmitOrder(Order order, IOrderEvent callback, Objects.Finance.Exchanges.Destinations dest, out string message)
        {
            OrderCallback oc = new OrderCallback(order, callback);
            if (_mapOrderEvents.TryAdd(order.OrderIdClient, oc))
            {
                ThreadPool.QueueUserWorkItem(this.AddOrder, oc);
                message = "PendingNew";
                return true;
            }
            else
            {
                message = "AlreadyAdded";
                return false;
            }
        }

        public bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0m, uint newQuantity = 0u)
        {

            OrderCallback oc;
            // The entry is removed before the work item is queued, so the order leaves the map
            // even though the Replaced callback has not run yet.
            if (_mapOrderEvents.TryRemove(order.OrderIdClient, out oc))
            {
                // Both values are written as given onto the stored order before the callback is
                // queued.
                oc.Order.Price = newPrice;
                oc.Order.Quantity = newQuantity;

                ThreadPool.QueueUserWorkItem(this.ReplaceOrder, oc);
                message = "Pendingreplace";
                return true;
            }
            else
            {
                message = "OrderNotFound";
                return false;
            }
        }

        public bool TryCancelOrder(Order order, out string message)
        {

            OrderCallback oc;
            if (_mapOrderEvents.TryRemove(order.OrderIdClient, out oc))
            {
                ThreadPool.QueueUserWorkItem(this.CancelOrder, oc);
                message = "PendingCancel";
                return true;
            }
            else
            {
                message = "OrderNotFound";
                return false;
            }
        }

        public bool TryGetOrder(string clientOrderId, out Order order)
        {
            OrderCallback oc;
            // The null check is needed because ConcurrentDictionary throws on a null key.
            if (clientOrderId != null && _mapOrderEvents.TryGetValue(clientOrderId, out oc))
            {
                order = oc.Order;
                return true;
            }
            order = null;
            return false;
        }

        #endregion




        #region Private

        private void AddOrder(Object state)
        {
            // The state arrives as Object from the thread pool, and a value of any other type is
            // ignored.
            OrderCallback oc = state as OrderCallback;
            if (oc != null)
            {
                // For example, an order for 100 at 10.50 ends with 100 filled, 0 remaining and an
                // average price of 10.50, stamped with its creation time.
                oc.Order.TimeUpdated = oc.Order.TimeCreated;
                oc.Order.QuantityFilled = oc.Order.Quantity;
                oc.Order.QuantityRemaining = 0;
                oc.Order.PriceAverage = oc.Order.Price;

                oc.Callback.OrderUpdate(oc.Order, Order.Status.Filled);
            }
        }

        private void ReplaceOrder(Object state)
        {
            OrderCallback oc = state as OrderCallback;
            if (oc != null)
            {
                // Only the update time is set here, because TryReplaceOrder has already changed
                // the price and quantity.
                oc.Order.TimeUpdated = oc.Order.TimeCreated;

                oc.Callback.OrderUpdate(oc.Order, Order.Status.Replaced);
            }
        }

        private void CancelOrder(Object state)
        {
            OrderCallback oc = state as OrderCallback;
            if (oc != null)
            {
                oc.Order.TimeUpdated = oc.Order.TimeCreated;

                oc.Callback.OrderUpdate(oc.Order, Order.Status.Canceled);
            }
        }

        #endregion

        #endregion
    }
}
