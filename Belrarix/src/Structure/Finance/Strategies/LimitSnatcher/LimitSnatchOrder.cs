/*
 * Sends one limit order at a time, marked immediate-or-cancel, and reports its outcome to a
 * callback. Snatch refuses while an earlier order is still outstanding. Otherwise it builds the
 * order and submits it to the trading feed with this object as the update listener, optionally
 * routed to a given destination. OrderUpdate ends the attempt on a terminal or rejected state and
 * calls the matching callback method. A single lock guards the outstanding order across the
 * submitting thread and the thread that delivers updates.
 */
using System.Diagnostics;
using Belrarix.Objects.Finance.Exchanges;
using NLog;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Structure.Finance.Strategies.LimitSnatcher
{
    public class LimitSnatchOrder : IOrderEvent
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private ITradingFeedAdaptor _tradingFeed;
        /// <summary>
        /// The callback's ToString value is the prefix of every log line this handler writes.
        /// </summary>
        private ISnatched _callback;
        private Order _order;
        private readonly object _lock = new object();

        public LimitSnatchOrder(ITradingFeedAdaptor tradingFeed, ISnatched callback)
        {
            _tradingFeed = tradingFeed;
            _callback = callback;
            if (Log.IsInfoEnabled)
                Log.Info("{0}|Limit snatch order handler created", callback.ToString());
        }

        public bool Snatch(string account, StockListing stock, bool isBuy, decimal price, uint quantity, out string message)
        {
            lock (_lock)
            {
                // Only one order may be outstanding; it is cleared when a terminal or rejected
                // update arrives, or when the feed refuses it.
                if (_order != null)
                {
                    Log.Info("{0}|Snatch is busy snatching existing order", _callback.ToString());
                    message = "LimitSnatch is busy snatching existing order";
                    return false;
                }

                // Immediate-or-cancel, so the order is not meant to rest on the book; its terminal
                // update then frees the handler for the next snatch.
                _order = new Order(account, stock, isBuy, price, quantity, Order.OrderType.Limit, Order.TimeInForce.IOC);
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|Snatch attempting to snatch Order({1})", _callback.ToString(), _order);
                // The order is stored before submission and reset to null if the feed refuses it,
                // so a refused submit leaves the handler free and message carries the feed's
                // reason.
                if (_tradingFeed.TrySubmitOrder(_order, this, out message))
                    return true;
                _order = null;
                return false;
            }
        }

        /// <summary>
        /// Behaves like the overload above, except that the feed is told which destination to route
        /// the order to.
        /// </summary>
        public bool Snatch(string account, StockListing stock, bool isBuy, decimal price, uint quantity, Destinations dest, out string message)
        {
            lock (_lock)
            {
                if (_order != null)
                {
                    Log.Info("{0}|Snatch is busy snatching existing order", _callback.ToString());
                    message = "LimitSnatch is busy snatching existing order";
                    return false;
                }

                _order = new Order(account, stock, isBuy, price, quantity, Order.OrderType.Limit, Order.TimeInForce.IOC);
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|Snatch attempting to snatch Order({1})", _callback.ToString(), _order);
                if (_tradingFeed.TrySubmitOrder(_order, this, dest, out message))
                    return true;
                _order = null;
                return false;
            }
        }

        public void OrderUpdate(Order order, Order.Status state)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("{0}|OrderUpdate recieved order in state {1} Order({2})", _callback.ToString(), state, order.ToString());

            lock (_lock)
            {
                // New, partial and other states fall through without effect, keeping the order
                // outstanding until a final state arrives.
                switch (state)
                {
                    case Order.Status.Canceled:
                    case Order.Status.Filled:
                    case Order.Status.Stopped:
                        // The order is cleared before the callback runs, and C# locks are
                        // reentrant, so the callback may call Snatch again on the same thread and
                        // have it accepted.
                        _order = null;
                        _callback.OnSnatchComplete(this, order);
                        break;
                    case Order.Status.Rejected:
                        _order = null;
                        _callback.OnSnatchRejected(this, order);
                        break;
                }
            }
        }
    }
}
