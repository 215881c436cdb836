// Stand-in for the Sterling Trader terminal's STIEvents coclass: the order events.
namespace SterlingLib
{
    using System;

    /// <summary>
    /// The terminal's events object. SterlingTerminal raises the order updates, rejects and its
    /// shutdown on every one that has a handler; they reach the handlers through the interop's
    /// own event provider.
    /// </summary>
    public class STIEventsClass : EventSource<_ISTIEventsEvents>, STIEvents
    {
        private readonly _ISTIEventsEvents_EventProvider _events;

        public STIEventsClass()
        {
            _events = new _ISTIEventsEvents_EventProvider(this);
        }

        /// <summary>
        /// This stub throws NotSupportedException here, as it also does in GetQueueCount and
        /// Destroy. The terminal's STIEvents object carries out these calls instead of failing.
        /// </summary>
        public void SetOrderEventsAsStructs(Boolean bStruct)
        {
            throw new NotSupportedException();
        }

        public Int32 GetQueueCount()
        {
            throw new NotSupportedException();
        }

        public void Destroy()
        {
            throw new NotSupportedException();
        }

        event _ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdateMsg { add { _events.add_OnSTITradeUpdateMsg(value); } remove { _events.remove_OnSTITradeUpdateMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdateMsg { add { _events.add_OnSTIOrderUpdateMsg(value); } remove { _events.remove_OnSTIOrderUpdateMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderRejectMsg { add { _events.add_OnSTIOrderRejectMsg(value); } remove { _events.remove_OnSTIOrderRejectMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirmMsg { add { _events.add_OnSTIOrderConfirmMsg(value); } remove { _events.remove_OnSTIOrderConfirmMsg(value); } }
        event _ISTIEventsEvents_OnSTITradeUpdateEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdate { add { _events.add_OnSTITradeUpdate(value); } remove { _events.remove_OnSTITradeUpdate(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdate { add { _events.add_OnSTIOrderUpdate(value); } remove { _events.remove_OnSTIOrderUpdate(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectEventHandler _ISTIEventsEvents_Event.OnSTIOrderReject { add { _events.add_OnSTIOrderReject(value); } remove { _events.remove_OnSTIOrderReject(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirm { add { _events.add_OnSTIOrderConfirm(value); } remove { _events.remove_OnSTIOrderConfirm(value); } }
        event _ISTIEventsEvents_OnSTIShutdownEventHandler _ISTIEventsEvents_Event.OnSTIShutdown { add { _events.add_OnSTIShutdown(value); } remove { _events.remove_OnSTIShutdown(value); } }
        event _ISTIEventsEvents_OnSTILinkSymChangeEventHandler _ISTIEventsEvents_Event.OnSTILinkSymChange { add { _events.add_OnSTILinkSymChange(value); } remove { _events.remove_OnSTILinkSymChange(value); } }
        event _ISTIEventsEvents_OnSTIDropEventHandler _ISTIEventsEvents_Event.OnSTIDrop { add { _events.add_OnSTIDrop(value); } remove { _events.remove_OnSTIDrop(value); } }
        event _ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdateXML { add { _events.add_OnSTITradeUpdateXML(value); } remove { _events.remove_OnSTITradeUpdateXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdateXML { add { _events.add_OnSTIOrderUpdateXML(value); } remove { _events.remove_OnSTIOrderUpdateXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderRejectXML { add { _events.add_OnSTIOrderRejectXML(value); } remove { _events.remove_OnSTIOrderRejectXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirmXML { add { _events.add_OnSTIOrderConfirmXML(value); } remove { _events.remove_OnSTIOrderConfirmXML(value); } }
    }
}
