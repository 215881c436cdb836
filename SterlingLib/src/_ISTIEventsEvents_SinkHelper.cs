/*
 * Forwards each incoming _ISTIEventsEvents callback to at most one delegate, kept in a public
 * field for that event. Code in the same assembly creates the helper and then assigns the
 * delegates it needs. Each callback method checks its own field: if it is set, it invokes the
 * delegate with the same arguments; if not, it returns without doing anything. Payloads take three
 * forms: interface-typed message objects, structs passed by reference, and strings passed by
 * reference. A shutdown event carries no arguments. No state is shared between events.
 */
namespace SterlingLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterfaceType.None stops a class interface being generated, so COM clients reach this
    /// object only through the interfaces it implements. FHidden marks the type as hidden in
    /// type-library browsers.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ISTIEventsEvents_SinkHelper : _ISTIEventsEvents
    {
        /// <summary>
        /// The constructor sets this to zero and this class never changes it, so any other value is
        /// written by code that holds the instance.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// Each field holds one delegate, which may be multicast. Assigning a field replaces any
        /// earlier handler rather than adding to it, and setting it to null turns that event back
        /// into a no-op.
        /// </summary>
        public _ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler m_OnSTITradeUpdateMsgDelegate;
        public _ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler m_OnSTIOrderUpdateMsgDelegate;
        public _ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler m_OnSTIOrderRejectMsgDelegate;
        public _ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler m_OnSTIOrderConfirmMsgDelegate;
        public _ISTIEventsEvents_OnSTITradeUpdateEventHandler m_OnSTITradeUpdateDelegate;
        public _ISTIEventsEvents_OnSTIOrderUpdateEventHandler m_OnSTIOrderUpdateDelegate;
        public _ISTIEventsEvents_OnSTIOrderRejectEventHandler m_OnSTIOrderRejectDelegate;
        public _ISTIEventsEvents_OnSTIOrderConfirmEventHandler m_OnSTIOrderConfirmDelegate;
        public _ISTIEventsEvents_OnSTIShutdownEventHandler m_OnSTIShutdownDelegate;
        public _ISTIEventsEvents_OnSTILinkSymChangeEventHandler m_OnSTILinkSymChangeDelegate;
        public _ISTIEventsEvents_OnSTIDropEventHandler m_OnSTIDropDelegate;
        public _ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler m_OnSTITradeUpdateXMLDelegate;
        public _ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler m_OnSTIOrderUpdateXMLDelegate;
        public _ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler m_OnSTIOrderRejectXMLDelegate;
        public _ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler m_OnSTIOrderConfirmXMLDelegate;

        /// <summary>
        /// The constructor is internal, so only this assembly can create a sink. Every handler
        /// starts as null, so each callback does nothing until its delegate is assigned. These
        /// assignments repeat the runtime defaults.
        /// </summary>
        internal _ISTIEventsEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnSTITradeUpdateMsgDelegate = null;
            this.m_OnSTIOrderUpdateMsgDelegate = null;
            this.m_OnSTIOrderRejectMsgDelegate = null;
            this.m_OnSTIOrderConfirmMsgDelegate = null;
            this.m_OnSTITradeUpdateDelegate = null;
            this.m_OnSTIOrderUpdateDelegate = null;
            this.m_OnSTIOrderRejectDelegate = null;
            this.m_OnSTIOrderConfirmDelegate = null;
            this.m_OnSTIShutdownDelegate = null;
            this.m_OnSTILinkSymChangeDelegate = null;
            this.m_OnSTIDropDelegate = null;
            this.m_OnSTITradeUpdateXMLDelegate = null;
            this.m_OnSTIOrderUpdateXMLDelegate = null;
            this.m_OnSTIOrderRejectXMLDelegate = null;
            this.m_OnSTIOrderConfirmXMLDelegate = null;
        }

        /// <summary>
        /// The message is marshaled as a COM interface pointer and handed to the handler unchanged.
        /// Without the null check, an event with no handler would throw NullReferenceException.
        /// </summary>
        public void OnSTITradeUpdateMsg([MarshalAs(UnmanagedType.Interface)] STITradeUpdateMsg message)
        {
            if (this.m_OnSTITradeUpdateMsgDelegate != null)
            {
                this.m_OnSTITradeUpdateMsgDelegate(message);
            }
        }

        public void OnSTIOrderUpdateMsg([MarshalAs(UnmanagedType.Interface)] STIOrderUpdateMsg message)
        {
            if (this.m_OnSTIOrderUpdateMsgDelegate != null)
            {
                this.m_OnSTIOrderUpdateMsgDelegate(message);
            }
        }

        public void OnSTIOrderRejectMsg([MarshalAs(UnmanagedType.Interface)] STIOrderRejectMsg message)
        {
            if (this.m_OnSTIOrderRejectMsgDelegate != null)
            {
                this.m_OnSTIOrderRejectMsgDelegate(message);
            }
        }

        public void OnSTIOrderConfirmMsg([MarshalAs(UnmanagedType.Interface)] STIOrderConfirmMsg message)
        {
            if (this.m_OnSTIOrderConfirmMsgDelegate != null)
            {
                this.m_OnSTIOrderConfirmMsgDelegate(message);
            }
        }

        /// <summary>
        /// The struct is passed by reference, so any change a handler makes to tradeUpdate is
        /// visible to this method's caller after it returns. With no handler, the struct is left as
        /// it arrived. The callbacks that follow work the same way.
        /// </summary>
        public void OnSTITradeUpdate(ref structSTITradeUpdate tradeUpdate)
        {
            if (this.m_OnSTITradeUpdateDelegate != null)
            {
                this.m_OnSTITradeUpdateDelegate(ref tradeUpdate);
            }
        }

        public void OnSTIOrderUpdate(ref structSTIOrderUpdate orderUpdate)
        {
            if (this.m_OnSTIOrderUpdateDelegate != null)
            {
                this.m_OnSTIOrderUpdateDelegate(ref orderUpdate);
            }
        }

        public void OnSTIOrderReject(ref structSTIOrderReject orderReject)
        {
            if (this.m_OnSTIOrderRejectDelegate != null)
            {
                this.m_OnSTIOrderRejectDelegate(ref orderReject);
            }
        }

        public void OnSTIOrderConfirm(ref structSTIOrderConfirm orderConfirm)
        {
            if (this.m_OnSTIOrderConfirmDelegate != null)
            {
                this.m_OnSTIOrderConfirmDelegate(ref orderConfirm);
            }
        }

        /// <summary>
        /// This callback takes no arguments, so the handler learns only that the event fired.
        /// </summary>
        public void OnSTIShutdown()
        {
            if (this.m_OnSTIShutdownDelegate != null)
            {
                this.m_OnSTIShutdownDelegate();
            }
        }

        /// <summary>
        /// As with the other struct callbacks, the handler may change link in place, and the caller
        /// sees the result.
        /// </summary>
        public void OnSTILinkSymChange(ref structSTILink link)
        {
            if (this.m_OnSTILinkSymChangeDelegate != null)
            {
                this.m_OnSTILinkSymChangeDelegate(ref link);
            }
        }

        /// <summary>
        /// As with the other struct callbacks, changes a handler makes to drop are visible to the
        /// caller.
        /// </summary>
        public void OnSTIDrop(ref structSTIDrop drop)
        {
            if (this.m_OnSTIDropDelegate != null)
            {
                this.m_OnSTIDropDelegate(ref drop);
            }
        }

        /// <summary>
        /// Because xml is passed by reference, the handler can replace the string and the caller
        /// then sees the new reference. For example, a handler that sets xml to null leaves the
        /// caller holding null. With no handler, xml keeps its value.
        /// </summary>
        public void OnSTITradeUpdateXML(ref string xml)
        {
            if (this.m_OnSTITradeUpdateXMLDelegate != null)
            {
                this.m_OnSTITradeUpdateXMLDelegate(ref xml);
            }
        }

        public void OnSTIOrderUpdateXML(ref string xml)
        {
            if (this.m_OnSTIOrderUpdateXMLDelegate != null)
            {
                this.m_OnSTIOrderUpdateXMLDelegate(ref xml);
            }
        }

        public void OnSTIOrderRejectXML(ref string xml)
        {
            if (this.m_OnSTIOrderRejectXMLDelegate != null)
            {
                this.m_OnSTIOrderRejectXMLDelegate(ref xml);
            }
        }

        /// <summary>
        /// Behaves like the other string callbacks: the handler may replace xml, and the caller
        /// sees the new value.
        /// </summary>
        public void OnSTIOrderConfirmXML(ref string xml)
        {
            if (this.m_OnSTIOrderConfirmXMLDelegate != null)
            {
                this.m_OnSTIOrderConfirmXMLDelegate(ref xml);
            }
        }
    }
}
