namespace SterlingLib
{
#pragma warning disable 0465
    /// <summary>
    /// The _ISTIEventsEvents_Event events over the add_ and remove_ methods of the other half, and the
    /// teardown that Dispose runs.
    /// </summary>
    internal sealed partial class _ISTIEventsEvents_EventProvider
    {
        /// <summary>
        /// As explicit interface implementations, these events can only be reached through an
        /// _ISTIEventsEvents_Event reference, not through the provider's own type.
        /// </summary>
        event _ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdateMsg { add { add_OnSTITradeUpdateMsg(value); } remove { remove_OnSTITradeUpdateMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdateMsg { add { add_OnSTIOrderUpdateMsg(value); } remove { remove_OnSTIOrderUpdateMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderRejectMsg { add { add_OnSTIOrderRejectMsg(value); } remove { remove_OnSTIOrderRejectMsg(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirmMsg { add { add_OnSTIOrderConfirmMsg(value); } remove { remove_OnSTIOrderConfirmMsg(value); } }
        event _ISTIEventsEvents_OnSTITradeUpdateEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdate { add { add_OnSTITradeUpdate(value); } remove { remove_OnSTITradeUpdate(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdate { add { add_OnSTIOrderUpdate(value); } remove { remove_OnSTIOrderUpdate(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectEventHandler _ISTIEventsEvents_Event.OnSTIOrderReject { add { add_OnSTIOrderReject(value); } remove { remove_OnSTIOrderReject(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirm { add { add_OnSTIOrderConfirm(value); } remove { remove_OnSTIOrderConfirm(value); } }
        event _ISTIEventsEvents_OnSTIShutdownEventHandler _ISTIEventsEvents_Event.OnSTIShutdown { add { add_OnSTIShutdown(value); } remove { remove_OnSTIShutdown(value); } }
        event _ISTIEventsEvents_OnSTILinkSymChangeEventHandler _ISTIEventsEvents_Event.OnSTILinkSymChange { add { add_OnSTILinkSymChange(value); } remove { remove_OnSTILinkSymChange(value); } }
        event _ISTIEventsEvents_OnSTIDropEventHandler _ISTIEventsEvents_Event.OnSTIDrop { add { add_OnSTIDrop(value); } remove { remove_OnSTIDrop(value); } }
        /// <summary>
        /// The XML events are separate from their struct counterparts, each with its own add_ and
        /// remove_ pair, so each is subscribed to and removed independently.
        /// </summary>
        event _ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler _ISTIEventsEvents_Event.OnSTITradeUpdateXML { add { add_OnSTITradeUpdateXML(value); } remove { remove_OnSTITradeUpdateXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderUpdateXML { add { add_OnSTIOrderUpdateXML(value); } remove { remove_OnSTIOrderUpdateXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderRejectXML { add { add_OnSTIOrderRejectXML(value); } remove { remove_OnSTIOrderRejectXML(value); } }
        event _ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler _ISTIEventsEvents_Event.OnSTIOrderConfirmXML { add { add_OnSTIOrderConfirmXML(value); } remove { remove_OnSTIOrderConfirmXML(value); } }

        /// <summary>
        /// Called by Dispose. Unadvises every sink still advised and forgets the connection point.
        /// </summary>
        private void Finalize()
        {
            // The lambda reads each stored sink's Advise cookie so Unadvise can disconnect it. The
            // cast throws InvalidCastException if the list holds anything other than an
            // _ISTIEventsEvents_SinkHelper.
            EventProviderTeardown.Unadvise(m_ConnectionPoint, m_aEventSinkHelpers, sink => ((_ISTIEventsEvents_SinkHelper)sink).m_dwCookie);
            // The fields are cleared only after Unadvise, because their values are read as its
            // arguments.
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }
    }
#pragma warning restore 0465
}
