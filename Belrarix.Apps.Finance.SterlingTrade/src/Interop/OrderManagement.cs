using System;
using SterlingLib;

namespace Belrarix.Interop.SterlingTrader
{
    /// <summary>
    /// An order's status as the terminal codes it in structSTIOrderUpdate.nOrderStatus.
    /// </summary>
    public enum OrderStatus
    {
        OrderStatusNew = 1,
        OrderStatusPartiallyFilled = 2,
        OrderStatusFilled = 3,
        OrderStatusDoneForDay = 4,
        OrderStatusCanceled = 5,
        OrderStatusReplaced = 6,
        OrderStatusPendingCancel = 7,
        OrderStatusRejected = 8,
        OrderStatusAcceptedForBidding = 9,
        OrderStatusPendingCancelRestore = 10,
        OrderStatusPendingCxlRplcRestore = 11,
        OrderStatusCancelPendingCancel = 12,
        OrderStatusCancelPendingReplace = 13,
        OrderStatusReplacedReplacePending = 14,
        OrderStatusAwaitingReworkNoPendInd = 15,
        OrderStatusPartialRejected = 16,
        OrderStatusThreadComplete = 17
    }

    /// <summary>
    /// structSTIOrder.nPriceType.
    /// </summary>
    public enum PriceType
    {
        PRICE_MARKET = 1,
        PRICE_LIMIT = 2,
        PRICE_PEGGED = 3
    }

    /// <summary>
    /// structSTIOrder.bstrTif, sent as the one character.
    /// </summary>
    public enum TIF
    {
        TIF_DAY = 'D',
        TIF_IOC = 'I',
        TIF_POST = 'P'
    }

    /// <summary>
    /// Why the terminal refused a request, as structSTIOrderReject.nRejectReason codes it.
    /// </summary>
    public enum RejectReason
    {
        RejectReasonInvalidQuantity = 1,
        RejectReasonOrderNotFound = 2
    }

    /// <summary>
    /// The terminal's order side. Start connects an events object and hands its order updates,
    /// rejects and shutdown to the PostProcess methods, which a derived class overrides.
    /// </summary>
    public class OrderManagement
    {
        private STIEvents _events;

        /// <summary>
        /// Returns false when the terminal's API is not enabled.
        /// </summary>
        public virtual Boolean Start()
        {
            if (SterlingWrapper.IsApiEnabled() == false)
            {
                return false;
            }

            _events = new STIEvents();
            _events.OnSTIOrderUpdate += PostProcessOrder;
            _events.OnSTIOrderReject += PostProcessOrder;
            _events.OnSTIShutdown += PostProcessSterlingShutdown;
            return true;
        }

        public virtual void Stop()
        {
            if (_events == null)
            {
                return;
            }

            SterlingWrapper.DetachEvents(() =>
            {
                _events.OnSTIOrderUpdate -= PostProcessOrder;
                _events.OnSTIOrderReject -= PostProcessOrder;
                _events.OnSTIShutdown -= PostProcessSterlingShutdown;
            });
            _events = null;
        }

        public virtual void PostProcessOrder(ref structSTIOrderUpdate order)
        {
        }

        public virtual void PostProcessOrder(ref structSTIOrderReject order)
        {
        }

        public virtual void PostProcessSterlingShutdown()
        {
        }

        /// <summary>
        /// Returns the terminal's result; its answer comes back as order updates or a reject.
        /// </summary>
        public Int32 SubmitOrder(ref structSTIOrder order)
        {
            return new STIOrder().SubmitOrderStruct(ref order);
        }

        /// <summary>
        /// Replaces the order with this record id, or with this client order id when the record
        /// id is 0.
        /// </summary>
        public Int32 ReplaceOrder(ref structSTIOrder order, Int32 oldOrderRecordId, String oldClientOrderId)
        {
            return new STIOrder().ReplaceOrderStruct(ref order, oldOrderRecordId, oldClientOrderId);
        }

        /// <summary>
        /// Cancels the order with this record id, or with this client order id when the record id
        /// is 0; the cancel itself goes under newClientOrderId.
        /// </summary>
        public Int32 CancelOrder(String account, Int32 orderRecordId, String clientOrderId, String newClientOrderId)
        {
            return new STIOrderMaint().CancelOrder(account, orderRecordId, clientOrderId, newClientOrderId);
        }
    }
}
