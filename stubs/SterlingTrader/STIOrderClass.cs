// Stand-in for the Sterling Trader terminal's STIOrder and STIOrderMaint coclasses: submitting,
// replacing and cancelling orders.
namespace SterlingLib
{
    using System;

    /// <summary>
    /// One order to send. The terminal takes the request and answers through STIEvents; 0 means
    /// it was taken.
    /// </summary>
    public class STIOrderClass : STIOrder
    {
        public Int32 SubmitOrderStruct(ref structSTIOrder pOrder)
        {
            return SterlingTerminal.SubmitOrder(pOrder);
        }

        public Int32 ReplaceOrderStruct(ref structSTIOrder pOrder, Int32 lOldOrderRecId, String bstrOldClOrderId)
        {
            return SterlingTerminal.ReplaceOrder(pOrder, lOldOrderRecId, bstrOldClOrderId);
        }

        public Int32 SubmitOrder()
        {
            throw new NotSupportedException();
        }

        public Int32 ReplaceOrder(Int32 lOldOrderRecId, String bstrOldClOrderId)
        {
            throw new NotSupportedException();
        }

        public Int32 MaintainOrder(String bstrKey, Int32 lOrderRecId, String bstrClOrderId)
        {
            throw new NotSupportedException();
        }

        public Int32 MaintainTrade(String bstrKey, Int32 lOrderRecId, String bstrClOrderId, Int32 lTradeRecId, String bstrAction)
        {
            throw new NotSupportedException();
        }

        public void SetFlag(Int32 lFlag)
        {
            throw new NotSupportedException();
        }

        public void ClearOrderStruct(ref structSTIOrder pOrder)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Cancels a working order, found by record id or else by client order id.
    /// </summary>
    public class STIOrderMaintClass : STIOrderMaint
    {
        public Int32 CancelOrder(String bstrAccount, Int32 nOrderRecordId, String bstrClOrderId, String bstrNewClOrderId)
        {
            return SterlingTerminal.CancelOrder(nOrderRecordId, bstrClOrderId, bstrNewClOrderId);
        }
    }
}
