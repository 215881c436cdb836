/*
 * Bridges order objects to the Sterling trading interop. It submits, cancels and replaces orders
 * through the inherited OrderManagement calls, and turns the host's update and reject callbacks
 * into status changes reported to each order's IOrderEvent. Every live order is one OrderCallback
 * entry in _mapOrderEvents, keyed by each client id it has been given. _mapOrderRecordClientId
 * links a host record id to a client id, so updates that arrive without one can still be matched.
 * A submit maps the order before sending it; cancels and replaces add a fresh client id to the
 * same entry; PostProcessOrder removes ids as fills, cancels, expiries, replaces and rejects
 * arrive. The Try methods and the update handler serialise on the OrderCallback monitor and
 * re-check the mapping once inside it.
 */
#pragma warning restore 1591

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Interop.SterlingTrader;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using NLog;

namespace Belrarix.Apps.Finance.SterlingTrader
{
    /// <summary>
    /// The Try methods report through message: "PendingNew", "PendingCancel" or "PendingReplace" on
    /// true, or the reason text on false.
    /// </summary>
    public class OrderAdaptor : OrderManagement, ITradingFeedAdaptor
    {
        //////////////////////////////////////////////////////////////////////////
        // Const
        //////////////////////////////////////////////////////////////////////////

        private const Int32 LOCK_TIMEOUT = 1000;

        //////////////////////////////////////////////////////////////////////////
        // Private classes
        //////////////////////////////////////////////////////////////////////////

        class OrderCallback
        {
            /// <summary>
            /// The order object shared by every client id mapped to this entry. Cancels and
            /// replaces change its OrderIdClient, and updates write status, fills and times into
            /// it.
            /// </summary>
            public Order Order;
            /// <summary>
            /// Receives every status change for this order from both PostProcessOrder overloads.
            /// </summary>
            public IOrderEvent Callback;
            /// <summary>
            /// Struct first passed to SubmitOrder and later the template for replaces. Its
            /// bstrClOrderId decides how cancels and replaces name the order: non-null sends the
            /// old client id with record id 0, null sends the host record id instead.
            /// PostProcessOrder resets it on each update.
            /// </summary>
            public SterlingLib.structSTIOrder StructOrder;
            /// <summary>
            /// Host record id from the latest update; it stays 0 until an update arrives, since the
            /// constructor leaves it unset.
            /// </summary>
            public Int32 RecordId;

            public OrderCallback(Order order, IOrderEvent callback, SterlingLib.structSTIOrder orderStruct)
            {
                Order = order;
                Callback = callback;
                StructOrder = orderStruct;
            }
        }

        //////////////////////////////////////////////////////////////////////////
        // Private members
        //////////////////////////////////////////////////////////////////////////

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Maps client id to order entry. One entry can sit under several keys at once: the
        /// submitted id plus each id made by a cancel or replace, until PostProcessOrder removes
        /// them. TryAdd on submit refuses a duplicate id.
        /// </summary>
        private ConcurrentDictionary<String, OrderCallback> _mapOrderEvents = new ConcurrentDictionary<String, OrderCallback>();
        /// <summary>
        /// Maps host record id to the client id last seen with it in an update. Read only when an
        /// update arrives with no client id.
        /// </summary>
        private ConcurrentDictionary<Int32, String> _mapOrderRecordClientId = new ConcurrentDictionary<Int32, String>();

        //////////////////////////////////////////////////////////////////////////
        // Constructors
        //////////////////////////////////////////////////////////////////////////

        public OrderAdaptor(String feedName)
        {
            FeedName = feedName;
        }

        //////////////////////////////////////////////////////////////////////////
        // ITradingFeedAdaptor interface
        //////////////////////////////////////////////////////////////////////////

        public event Action OnTradingFeedShutdown;

        public String FeedName { get; private set; }

        /// <summary>
        /// Set only by Start and Stop.
        /// </summary>
        public Boolean IsStarted { get; private set; }

        //////////////////////////////////////////////////////////////////////////
        // Start / Stop
        //////////////////////////////////////////////////////////////////////////

        public override Boolean Start()
        {
            // Stores whatever base.Start reports, so a failed start leaves IsStarted false.
            return IsStarted = base.Start();
        }

        public override void Stop()
        {
            // The base stops first; IsStarted is cleared once base.Stop returns.
            base.Stop();
            IsStarted = false;
        }

        //////////////////////////////////////////////////////////////////////////
        // Post process methods
        //////////////////////////////////////////////////////////////////////////
        #region Post process methods

        public override void PostProcessSterlingShutdown()
        {
            // Raises OnTradingFeedShutdown only when a handler is attached; with none it does
            // nothing.
            if (OnTradingFeedShutdown != null)
            {
                OnTradingFeedShutdown();
            }
        }

        /// <summary>
        /// Cancels a mapped order under a fresh client id and returns true with "PendingCancel".
        /// Returns false when the id is not mapped, or when the entry cannot be locked within
        /// LOCK_TIMEOUT ms or was unmapped in the meantime; both of those cases return the lock
        /// message.
        /// </summary>
        public Boolean TryCancelOrder(Order order, out String message)
        {
            const String METHOD_NAME = "TryCancelOrder";

            // Captured before the lock because the order's OrderIdClient is overwritten below;
            // this old id is the one the cancel names.
            String clientOrderId = order.OrderIdClient;

            // Find the Order
            OrderCallback callback;
            if (_mapOrderEvents.TryGetValue(clientOrderId, out callback) == true)
            {
                // Waits at most LOCK_TIMEOUT (1000 ms) while an update for the same order is being
                // applied, since PostProcessOrder holds the same monitor.
                if (Monitor.TryEnter(callback, LOCK_TIMEOUT) == true)
                {
                    // The update handler may unmap this id between TryGetValue and taking the
                    // lock. The re-check inside stops a cancel from being sent for an order that
                    // has already finished.
                    try
                    {
                        // This check is important
                        if (_mapOrderEvents.ContainsKey(clientOrderId) == true)
                        {
                            // Generate a new clOrdId for the cancel order
                            String newClOrdId = callback.Order.GenerateClientOrderId();

                            // The order now carries the cancel's id, and the new key points at the
                            // same entry so that updates for the cancel find it; the old key stays
                            // mapped.
                            callback.Order.OrderIdClient = newClOrdId;
                            _mapOrderEvents.TryAdd(newClOrdId, callback);

                            // Cancel the order
                            if (callback.StructOrder.bstrClOrderId != null)
                            {
                                // When the stored struct holds a client id (set at submit or by an
                                // update that carried one), the cancel names the order by its old
                                // client id and passes record id 0.
                                CancelOrder(order.Account, 0, clientOrderId, newClOrdId);
                            }
                            else
                            {
                                // The last update came without a client id, so the order is named
                                // by its host record id instead.
                                CancelOrder(order.Account, callback.RecordId,
                                            null, newClOrdId);
                            }

                            Log.Info("{0}|" + METHOD_NAME + " CancelOrder Account({1}) NewClOrdId({2})", clientOrderId, order.Account, newClOrdId);
                            message = "PendingCancel";
                            return true;
                        }
                    }
                    finally
                    {
                        // Runs on every path out of the try, including the early return true.
                        Monitor.Exit(callback);
                    }
                }

                // Reached when TryEnter timed out, and also when the id was found unmapped after
                // locking.
                Log.Error("{0}|" + METHOD_NAME + " Couldn't get a lock on order callback", clientOrderId);
                message = "Couldn't get a lock on order callback";
            }
            else
            {
                Log.Error("{0}|" + METHOD_NAME + " could not find order ClOrdId({0})", clientOrderId);
                message = "ClientOrderId not mapped";
            }

            return false;
        }

        /// <summary>
        /// The same cancel as the Order overload, for callers holding only a client id; the account
        /// is read from the mapped order.
        /// </summary>
        public Boolean TryCancelOrder(String clientOrderId, out String message)
        {
            const String METHOD_NAME = "TryCancelOrder";

            // Find the Order
            OrderCallback callback;
            if (_mapOrderEvents.TryGetValue(clientOrderId, out callback) == true)
            {
                if (Monitor.TryEnter(callback, LOCK_TIMEOUT) == true)
                {
                    try
                    {
                        // This check is important
                        if (_mapOrderEvents.ContainsKey(clientOrderId) == true)
                        {
                            // Make sure to save clOrdId of the cancel here because we set the replace clOrdId to be the one being undone
                            String savedClOrdId = clientOrderId;

                            // Generate a new clOrdId for the cancel order
                            String newClOrdId = callback.Order.GenerateClientOrderId();
                            callback.Order.OrderIdClient = newClOrdId;
                            _mapOrderEvents.TryAdd(newClOrdId, callback);

                            // Cancel the order
                            if (callback.StructOrder.bstrClOrderId != null)
                            {
                                // savedClOrdId equals the id the caller passed, so the cancel
                                // names that id while the order now carries newClOrdId.
                                CancelOrder(callback.Order.Account, 0, savedClOrdId, newClOrdId);
                            }
                            else
                            {
                                CancelOrder(callback.Order.Account, callback.RecordId,
                                            null, newClOrdId);
                            }

                            Log.Info("{0}|" + METHOD_NAME + " CancelOrder Account({1}) NewClOrdId({2})", savedClOrdId, callback.Order.Account, newClOrdId);
                            message = "PendingCancel";
                            return true;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(callback);
                    }
                }

                Log.Error("{0}|" + METHOD_NAME + " Couldn't get a lock on order callback", clientOrderId);
                message = "Couldn't get a lock on order callback";
            }
            else
            {
                Log.Error("{0}|" + METHOD_NAME + " could not find order ClOrdId({0})", clientOrderId);
                message = "ClientOrderId not mapped";
            }

            return false;
        }

        /// <summary>
        /// Sends a new order to the destination of its listing's exchange and returns true with
        /// "PendingNew". Returns false when its client id is already mapped.
        /// </summary>
        public Boolean TrySubmitOrder(Order order, IOrderEvent callback, out String message)
        {
            // The destination comes from the listing's exchange MIC; unlisted MICs fall back to
            // NASD in GetSTIDestination.
            return TrySubmitOrder(order, callback, GetSTIDestination(order.Listing.Exchange), out message);
        }

        /// <summary>
        /// Same as the overload above, routed to the given destination.
        /// </summary>
        public Boolean TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out String message)
        {
            // Destinations values without a name route to BATSCYCLE.
            return TrySubmitOrder(order, callback, GetSTIDestination(dest), out message);
        }

        /// <summary>
        /// Builds the interop struct from the order, maps it, then submits it. The order's current
        /// OrderIdClient is used both as the map key and as the struct's client id.
        /// </summary>
        private Boolean TrySubmitOrder(Order order, IOrderEvent callback, String destination, out String message)
        {
            const String METHOD_NAME = "TrySubmitOrder";

            SterlingLib.structSTIOrder structOrder = new SterlingLib.structSTIOrder();
            structOrder.bstrAccount = order.Account;
            structOrder.bstrSymbol = order.Listing.Symbol;
            // Side is "B" for buys and "S" otherwise.
            structOrder.bstrSide = order.IsBuy ? "B" : "S";
            structOrder.nQuantity = (Int32)order.Quantity;
            // The Decimal price becomes a Double, so a price with many decimal places may not be
            // held exactly in the struct.
            structOrder.fLmtPrice = (Double)order.Price;
            structOrder.nPriceType = (Int32)GetSTIPriceType(order.Type);
            // The TIF enum's value is taken as a character code and sent as a one-character
            // string.
            structOrder.bstrTif = ((Char)GetSTItif(order.Duration)).ToString();
            structOrder.bstrDestination = destination;
            // Empty for the European venues and for any unlisted MIC; see GetSTIListingExchange.
            structOrder.bstrListingExch = GetSTIListingExchange(order.Listing.Exchange);
            structOrder.bstrClOrderId = order.OrderIdClient;

            // Mapped before it is sent, so that the first update finds it
            OrderCallback orderCallback = new OrderCallback(order, callback, structOrder);
            // TryAdd fails when the id is already mapped, so a resubmit under a live id is refused
            // before anything is sent.
            if (_mapOrderEvents.TryAdd(order.OrderIdClient, orderCallback) == false)
            {
                Log.Error("{0}|" + METHOD_NAME + " ClOrdId({0}) already mapped", order.OrderIdClient);
                message = "ClientOrderId already mapped";
                return false;
            }

            // Passes the mapped entry's own field by reference, so anything SubmitOrder writes
            // through it stays on the entry that later cancels and replaces read.
            SubmitOrder(ref orderCallback.StructOrder);

            Log.Info("{0}|" + METHOD_NAME + " SubmitOrder Account({1}) Destination({2})", order.OrderIdClient, order.Account, destination);
            message = "PendingNew";
            return true;
        }

        /// <summary>
        /// Sends a replace for a mapped order under a new client id and returns true with
        /// "PendingReplace"; a zero price or quantity keeps the order's own. Returns false as
        /// TryCancelOrder does.
        /// </summary>
        public Boolean TryReplaceOrder(Order order, out String message, Decimal newPrice = 0, UInt32 newQuantity = 0)
        {
            const String METHOD_NAME = "TryReplaceOrder";

            // The old id is captured before OrderIdClient changes, because the replace names the
            // order by it.
            String clientOrderId = order.OrderIdClient;

            // Find the Order
            OrderCallback callback;
            if (_mapOrderEvents.TryGetValue(clientOrderId, out callback) == true)
            {
                // Uses the same timed lock and re-check as TryCancelOrder.
                if (Monitor.TryEnter(callback, LOCK_TIMEOUT) == true)
                {
                    try
                    {
                        // This check is important
                        if (_mapOrderEvents.ContainsKey(clientOrderId) == true)
                        {
                            // The replace gets its own client id; the old one stays mapped until
                            // the replace is confirmed.
                            String newClOrdId = callback.Order.GenerateClientOrderId();
                            callback.Order.OrderIdClient = newClOrdId;
                            _mapOrderEvents.TryAdd(newClOrdId, callback);

                            // Starts from the stored submit struct, so account, symbol, side,
                            // price type, TIF and destinations carry over; only the id, price and
                            // quantity are set here.
                            SterlingLib.structSTIOrder structOrder = callback.StructOrder;
                            structOrder.bstrClOrderId = newClOrdId;
                            // Zero means keep the order's own price. For example, newPrice 0 on an
                            // order priced 10.25 sends 10.25, while newPrice 10.30 sends 10.30.
                            // The order's own price changes only when a Replaced update arrives.
                            structOrder.fLmtPrice = (Double)(newPrice != 0 ? newPrice : callback.Order.Price);
                            // Quantity follows the same rule: newQuantity 0 on an order of 500
                            // resends 500.
                            structOrder.nQuantity = (Int32)(newQuantity != 0 ? newQuantity : callback.Order.Quantity);

                            // Replace the order
                            if (callback.StructOrder.bstrClOrderId != null)
                            {
                                // When the stored struct has a client id, the order is named by
                                // the old client id with record id 0; otherwise by the host record
                                // id, as in the cancel.
                                ReplaceOrder(ref structOrder, 0, clientOrderId);
                            }
                            else
                            {
                                ReplaceOrder(ref structOrder, callback.RecordId, null);
                            }

                            Log.Info("{0}|" + METHOD_NAME + " ReplaceOrder Price({1}) Quantity({2}) NewClOrdId({3})", clientOrderId, structOrder.fLmtPrice, structOrder.nQuantity, newClOrdId);
                            message = "PendingReplace";
                            return true;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(callback);
                    }
                }

                Log.Error("{0}|" + METHOD_NAME + " Couldn't get a lock on order callback", clientOrderId);
                message = "Couldn't get a lock on order callback";
            }
            else
            {
                Log.Error("{0}|" + METHOD_NAME + " could not find order ClOrdId({0})", clientOrderId);
                message = "ClientOrderId not mapped";
            }

            return false;
        }

        /// <summary>
        /// Finds a mapped order by any of its client ids. A fill unmaps the id it came under and
        /// the one before it; a cancel or an expiry only the id it came under, so the id from
        /// before a cancel still finds the order; a reject the order's current id.
        /// </summary>
        public Boolean TryGetOrder(String clientOrderId, out Order order)
        {
            OrderCallback callback;
            if (_mapOrderEvents.TryGetValue(clientOrderId, out callback) == true)
            {
                order = callback.Order;
                return true;
            }

            order = null;
            return false;
        }

        /// <summary>
        /// Applies one host order update. It resolves the update's client id, copies fills, prices
        /// and times into the mapped order and notifies the callback. It then unmaps ids according
        /// to the new status and records that status as the order's State.
        /// </summary>
        public override void PostProcessOrder(ref SterlingLib.structSTIOrderUpdate order)
        {
            const String METHOD_NAME = "PostProcessOrder OnOrderUpdate";

            // Set when the update carries no client id, so it has to be matched by record id.
            Boolean isFirstUpdate = false;
            String clOrdId;

            // Try to lookup the client id
            clOrdId = order.bstrClOrderId;
            if (clOrdId == null)
            {
                isFirstUpdate = true;

                // Without a client id the record id is the only link; an unknown record id drops
                // the update silently.
                if (_mapOrderRecordClientId.TryGetValue(order.nOrderRecordId, out clOrdId) == false)
                {
                    return;
                }
            }

            // Get a true finance order status
            Order.Status orderStatus = GetOrderStatus((OrderStatus)order.nOrderStatus);

            // Lookup the order callback
            OrderCallback callback;
            // A miss, meaning the id was never mapped here or has already been removed, is only
            // traced.
            if (_mapOrderEvents.TryGetValue(clOrdId, out callback) == true)
            {
                // A blocking lock, unlike the Try methods' timed TryEnter: the update is applied
                // once the monitor frees, and the re-check skips it if another thread unmapped the
                // id meanwhile.
                lock (callback)
                {
                    // This check is important
                    if (_mapOrderEvents.ContainsKey(clOrdId) == true)
                    {
                        // Keep the client id on the order struct and map the record id to it
                        if (isFirstUpdate)
                        {
                            // Clearing the struct's id makes later cancels and replaces name the
                            // order by record id, since this update came without a client id.
                            callback.StructOrder.bstrClOrderId = null;
                        }
                        else
                        {
                            // Keeps the latest client id on the struct and links the record id to
                            // it, overwriting any older link, so a later update lacking a client
                            // id still resolves to this order.
                            callback.StructOrder.bstrClOrderId = order.bstrClOrderId;
                            _mapOrderRecordClientId.AddOrUpdate(order.nOrderRecordId, clOrdId, (key, value) => clOrdId);
                        }

                        // Add the record id to the order callback
                        callback.RecordId = order.nOrderRecordId;

                        // If it's a replace, let's update some values on
                        // our order object
                        if (orderStatus == Order.Status.Replaced)
                        {
                            // Only a confirmed replace changes the order's price and quantity;
                            // TryReplaceOrder leaves them alone.
                            callback.Order.Price = (Decimal)order.fLmtPrice;
                            callback.Order.Quantity = (UInt32)order.nQuantity;
                        }

                        // Stats
                        callback.Order.PriceAverage = (Decimal)order.fAvgExecPrice;
                        callback.Order.QuantityFilled = (UInt32)order.nCumExecQuantity;
                        callback.Order.QuantityRemaining = (UInt32)order.nLvsQuantity;
                        callback.Order.OrderIdExchange = order.bstrExchOrderId;
                        // The host id is the record id as decimal text.
                        callback.Order.OrderIdHost = order.nOrderRecordId.ToString();

                        // Time
                        callback.Order.TimeUpdated = DateTime.ParseExact(order.bstrUpdateTime, "yyyyMMddHHmmss",
                                                                         CultureInfo.InvariantCulture);

                        // TimeUpdated above expects exactly 14 digits, year through second.
                        // ParseExact throws on any other form, which leaves the callback
                        // unnotified and all of the order's ids still mapped.
                        callback.Order.Text = order.bstrLogMessage;
                        
                        if (Log.IsInfoEnabled)
                        {
                            Log.Info("{0}|" + METHOD_NAME + " OrderStatus({1} {2}) RecId({3}) Message({4})", clOrdId, order.nOrderStatus, 
                                                                                                orderStatus, order.nOrderRecordId, order.bstrLogMessage);
                        }

                        // Issue callback notification
                        callback.Callback.OrderUpdate(callback.Order, orderStatus);

                        // The callback above runs before the switch and before State is set.
                        // Inside OrderUpdate, the order's State still holds the previous status
                        // and all of its ids are still mapped.
                        OrderCallback removedCallback;
                        String removedClientId;

                        // Unmaps ids by status. Statuses not listed here (pending, accepted,
                        // restated, error, unknown) leave every key in place.
                        switch (orderStatus)
                        {
                            case Order.Status.Replaced:
                                // Check if the order being replaced is out there, and get rid of that guy because it's
                                // finally replaced
                                if (isFirstUpdate == false && callback.Order.OrderIdClientPrevious != null)
                                {
                                    // Drops the id the order had before the replace; this is
                                    // skipped for updates matched by record id.
                                    _mapOrderEvents.TryRemove(callback.Order.OrderIdClientPrevious, out removedCallback);
                                }

                                break;
                            case Order.Status.Filled:
                                // Remove client id mapping
                                _mapOrderRecordClientId.TryRemove(order.nOrderRecordId, out removedClientId);
                                // Removes the id this update came under and, below, the previous
                                // id. Because GetOrderStatus maps a partial fill to Filled, a
                                // partial fill unmaps the order here too.
                                _mapOrderEvents.TryRemove(clOrdId, out removedCallback);

                                // Check if the order being replaced is out there, and get rid of that guy because it was filled
                                if (isFirstUpdate == false && callback.Order.OrderIdClientPrevious != null)
                                {
                                    _mapOrderEvents.TryRemove(callback.Order.OrderIdClientPrevious, out removedCallback);
                                }

                                break;

                            case Order.Status.Cancelled: // Cancelled requires no extra work on replacements
                            case Order.Status.Expired:  // Expired requires no extra work on replacements
                                 // Only the id this update came under is removed. For example, if
                                 // a cancel made id B from A and the Cancelled update carries B, B
                                 // is removed and A still finds the order.
                                 _mapOrderEvents.TryRemove(clOrdId, out removedCallback);
                                 _mapOrderRecordClientId.TryRemove(order.nOrderRecordId, out removedClientId);

                                 break;

                            case Order.Status.Rejected:
                                // State here is still the status from before this update, because
                                // State is set only after the switch. A reject while a replace is
                                // pending keeps the order mapped; otherwise the order's current id
                                // is removed, which may differ from clOrdId.
                                if (callback.Order.State == Order.Status.PendingReplace)
                                {
                                    // For debugging purposes, just to see if this happens
                                    Log.Error("{0}|" + METHOD_NAME + " Recieved a reject for a pending replace (just checking to see if this happens) Order({1})", clOrdId, callback.Order);
                                }
                                else
                                {
                                    _mapOrderEvents.TryRemove(callback.Order.OrderIdClient, out removedCallback);
                                }

                                // Remove client id mapping
                                _mapOrderRecordClientId.TryRemove(order.nOrderRecordId, out removedClientId);
                                break;

                        }

                        // Remember our order status
                        callback.Order.State = orderStatus;
                    }
                }
            }
            else
            {
                // This happens
                if (Log.IsTraceEnabled)
                {
                    // Placeholder {2} is the update's own client id, which is null when the update
                    // was matched through the record id map.
                    Log.Trace("{2}|" + METHOD_NAME + " Unknown order OrderStatus({0} {1}) RecId({3}) Message({4})", order.nOrderStatus, 
                                   orderStatus, order.bstrClOrderId, order.nOrderRecordId, order.bstrLogMessage);
                }
            }
        }

        /// <summary>
        /// Handles a host reject: the client id is unmapped at once, then the order is stamped,
        /// notified as Rejected and given that State.
        /// </summary>
        public override void PostProcessOrder(ref SterlingLib.structSTIOrderReject order)
        {
            const String METHOD_NAME = "PostProcessOrder OnOrderReject";

            // A reject without a client id cannot be matched, since this handler has no record id
            // lookup.
            if (order.bstrClOrderId == null)
                return;

            // Lookup the order callback
            OrderCallback callback;
            // TryRemove both finds and unmaps, so a second reject for the same id falls into the
            // trace branch. Other ids for the same order and its record id link stay mapped.
            if (_mapOrderEvents.TryRemove(order.bstrClOrderId, out callback) == true)
            {
                lock (callback)
                {
                    Order.Status orderStatus = Order.Status.Rejected;

                    // Uses the local clock rather than a parsed host timestamp, as
                    // PostProcessOrder does.
                    callback.Order.TimeUpdated = DateTime.Now;

                    RejectReason rejectReason = (RejectReason) order.nRejectReason;

                    Log.Info("{0}|" + METHOD_NAME + " OrderStatus({1} {2}) Text({3}) Order({4}) OldClOrdId({5})", order.bstrClOrderId, 
                                       order.nRejectReason, rejectReason, order.bstrText, callback.Order, callback.Order.OrderIdClientPrevious);

                    // The text is the reason enum's name (or its number when the value is
                    // undefined), followed by " - " and the host text.
                    callback.Order.Text = rejectReason + " - " + order.bstrText;

                    // Issue callback notification
                    callback.Callback.OrderUpdate(callback.Order, orderStatus);

                    // Remember our order status
                    callback.Order.State = orderStatus;
                }
            }
            else
            {
                // This happens
                if (Log.IsTraceEnabled)
                {
                    RejectReason rejectReason = (RejectReason)order.nRejectReason;
                    Log.Trace("{0}|" + METHOD_NAME + " Unknown order OrderStatus({1} {2}) Text({3})", order.bstrClOrderId, 
                                       order.nRejectReason, rejectReason, order.bstrText);
                }
            }
        }

        #endregion



        //////////////////////////////////////////////////////////////////////////
        // Utility methods
        //////////////////////////////////////////////////////////////////////////
        #region Utility methods

        private Order.Status GetOrderStatus(OrderStatus status)
        {
            // Several host codes collapse onto one status. PartiallyFilled, CancelPendingCancel
            // and PendingCancelRestore all report Filled, which makes PostProcessOrder unmap the
            // order on them as well.
            switch (status)
            {
                case OrderStatus.OrderStatusCanceled:
                    return Order.Status.Cancelled;
                case OrderStatus.OrderStatusDoneForDay:
                    return Order.Status.Expired;
                case OrderStatus.OrderStatusFilled:
                case OrderStatus.OrderStatusPartiallyFilled:
                case OrderStatus.OrderStatusCancelPendingCancel:
                case OrderStatus.OrderStatusPendingCancelRestore:
                    return Order.Status.Filled;
                case OrderStatus.OrderStatusPendingCxlRplcRestore:
                    return Order.Status.Restated;
                case OrderStatus.OrderStatusReplaced:
                    return Order.Status.Replaced;
                case OrderStatus.OrderStatusRejected:
                    return Order.Status.Rejected;
                case OrderStatus.OrderStatusAcceptedForBidding:
                case OrderStatus.OrderStatusPartialRejected:
                    return Order.Status.Error;
                case OrderStatus.OrderStatusNew:
                    return Order.Status.PendingNew;
                case OrderStatus.OrderStatusThreadComplete:
                    return Order.Status.Accepted;
                case OrderStatus.OrderStatusReplacedReplacePending:
                    return Order.Status.PendingReplace;
                case OrderStatus.OrderStatusPendingCancel:
                case OrderStatus.OrderStatusCancelPendingReplace:
                case OrderStatus.OrderStatusAwaitingReworkNoPendInd:
                    return Order.Status.PendingCancel;
            }

            // Any code not listed gives Unknown, which leaves every mapping untouched in
            // PostProcessOrder's switch.
            return Order.Status.Unknown;
        }

        private PriceType GetSTIPriceType(Order.OrderType orderType)
        {
            // Limit and MarketableLimit both send the limit price type; any other type also falls
            // back to limit.
            switch (orderType)
            {
                case Order.OrderType.Limit:
                    return PriceType.PRICE_LIMIT;
                case Order.OrderType.MarketableLimit:
                    return PriceType.PRICE_LIMIT;
                case Order.OrderType.Pegged:
                    return PriceType.PRICE_PEGGED;
                case Order.OrderType.Market:
                    return PriceType.PRICE_MARKET;
            }

            return PriceType.PRICE_LIMIT;
        }

        private TIF GetSTItif(Order.TimeInForce tif)
        {
            // DayExtended sends the POST code; Day and any unlisted value send DAY.
            switch (tif)
            {
                case Order.TimeInForce.Day:
                    return TIF.TIF_DAY;
                case Order.TimeInForce.ImmediateOrCancel:
                    return TIF.TIF_IOC;
                case Order.TimeInForce.DayExtended:
                    return TIF.TIF_POST;
                default:
                    return TIF.TIF_DAY;
            }
        }

        private String GetSTIDestination(ExchangeMIC exchangeMIC)
        {
            // Maps each exchange MIC to a venue name, with European MICs getting the European
            // venue names; unlisted MICs route to NASD.
            switch (exchangeMIC)
            {
                case ExchangeMIC.CHIX: return "CHIXEU";
                case ExchangeMIC.BATS_EU: return "BATSEU";
                case ExchangeMIC.LSE: return "LSE";
                case ExchangeMIC.XNAS: return "NASD";
                case ExchangeMIC.ARCX: return "ARCA";
                case ExchangeMIC.BATS_US: return "BATS";
                case ExchangeMIC.XNYS: return "NYSE";
                case ExchangeMIC.EDGA: return "EDGA";
                case ExchangeMIC.EDGX: return "EDGX";
            }

            return "NASD";
        }

        private String GetSTIDestination(Destinations dest)
        {
            // Only three Destinations values have names; all others route to BATSCYCLE.
            switch (dest)
            {
                case Destinations.CHIX_EU: return "CHIXEU";
                case Destinations.BATS_EU: return "BATSEU";
                case Destinations.LSE: return "LSE";
            }

            return "BATSCYCLE";
        }

        String GetSTIListingExchange(ExchangeMIC exchangeMIC)
        {
            // Gives one-letter listing codes for the US MICs; European and unlisted MICs send an
            // empty string.
            switch (exchangeMIC)
            {
                case ExchangeMIC.CHIX: return "";
                case ExchangeMIC.BATS_EU: return "";
                case ExchangeMIC.LSE: return "";
                case ExchangeMIC.XNAS: return "Q";
                case ExchangeMIC.ARCX: return "P";
                case ExchangeMIC.BATS_US: return "B";
                case ExchangeMIC.XNYS: return "N";
            }

            return "";
        }

        #endregion
    }
}
