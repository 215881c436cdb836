/*
 * Receives _ISTIQuoteEvents callbacks on behalf of one attached handler. Each callback checks its
 * own delegate field and invokes it only when set, passing the ref argument through, so the
 * handler works on the caller's struct or string rather than on a copy. The delegate fields and
 * the cookie are public so the provider can fill them in and read them back directly. FHidden
 * keeps the type out of type-library browsing, and ClassInterfaceType.None means COM sees only the
 * _ISTIQuoteEvents interface, not a generated class interface.
 */
namespace SterlingLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sink handed to Advise by _ISTIQuoteEvents_EventProvider, one per attached handler. Only the
    /// delegate of that handler's event is set; the other events reach this sink and are dropped.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ISTIQuoteEvents_SinkHelper : _ISTIQuoteEvents
    {
        /// <summary>
        /// Each field is null unless this sink carries that event's handler; a null field makes the
        /// matching callback a no-op.
        /// </summary>
        public _ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler m_OnSTIQuoteUpdateDelegate;
        public _ISTIQuoteEvents_OnSTIQuoteSnapEventHandler m_OnSTIQuoteSnapDelegate;
        public _ISTIQuoteEvents_OnSTIShutdownEventHandler m_OnSTIShutdownDelegate;
        public _ISTIQuoteEvents_OnSTIQuoteRqstEventHandler m_OnSTIQuoteRqstDelegate;
        public _ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler m_OnSTIGreeksUpdateDelegate;
        public _ISTIQuoteEvents_OnSTINewsUpdateEventHandler m_OnSTINewsUpdateDelegate;
        public _ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler m_OnSTIQuoteUpdateXMLDelegate;
        public _ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler m_OnSTIQuoteSnapXMLDelegate;
        public _ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler m_OnSTIQuoteRqstXMLDelegate;
        public _ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler m_OnSTIGreeksUpdateXMLDelegate;
        public _ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler m_OnSTINewsUpdateXMLDelegate;
        /// <summary>
        /// Cookie from the Advise call that connected this sink; the provider Unadvises with it.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// The internal constructor limits creating sinks to this assembly. The explicit zero and
        /// nulls repeat the field defaults, so a new sink handles no event, and its cookie stays 0
        /// until Advise supplies one.
        /// </summary>
        internal _ISTIQuoteEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnSTIQuoteUpdateDelegate = null;
            this.m_OnSTIQuoteSnapDelegate = null;
            this.m_OnSTIShutdownDelegate = null;
            this.m_OnSTIQuoteRqstDelegate = null;
            this.m_OnSTIGreeksUpdateDelegate = null;
            this.m_OnSTINewsUpdateDelegate = null;
            this.m_OnSTIQuoteUpdateXMLDelegate = null;
            this.m_OnSTIQuoteSnapXMLDelegate = null;
            this.m_OnSTIQuoteRqstXMLDelegate = null;
            this.m_OnSTIGreeksUpdateXMLDelegate = null;
            this.m_OnSTINewsUpdateXMLDelegate = null;
        }

        /// <summary>
        /// The struct goes to the delegate by reference, so any change the handler makes is seen by
        /// whoever raised the event.
        /// </summary>
        public void OnSTIQuoteUpdate(ref structSTIQuoteUpdate quoteUpdate)
        {
            if (this.m_OnSTIQuoteUpdateDelegate != null)
            {
                this.m_OnSTIQuoteUpdateDelegate(ref quoteUpdate);
            }
        }

        public void OnSTIQuoteSnap(ref structSTIQuoteSnap quoteSnap)
        {
            if (this.m_OnSTIQuoteSnapDelegate != null)
            {
                this.m_OnSTIQuoteSnapDelegate(ref quoteSnap);
            }
        }

        /// <summary>
        /// OnSTIShutdown has no argument; with no shutdown handler on this sink, the call does
        /// nothing.
        /// </summary>
        public void OnSTIShutdown()
        {
            if (this.m_OnSTIShutdownDelegate != null)
            {
                this.m_OnSTIShutdownDelegate();
            }
        }

        public void OnSTIQuoteRqst(ref structSTIQuoteRqst quoteRqst)
        {
            if (this.m_OnSTIQuoteRqstDelegate != null)
            {
                this.m_OnSTIQuoteRqstDelegate(ref quoteRqst);
            }
        }

        /// <summary>
        /// Greeks updates use the same check-then-invoke pattern: a sink whose handler belongs to
        /// another event ignores this one.
        /// </summary>
        public void OnSTIGreeksUpdate(ref structSTIGreeksUpdate greeksUpdate)
        {
            if (this.m_OnSTIGreeksUpdateDelegate != null)
            {
                this.m_OnSTIGreeksUpdateDelegate(ref greeksUpdate);
            }
        }

        public void OnSTINewsUpdate(ref structSTINewsUpdate newsUpdate)
        {
            if (this.m_OnSTINewsUpdateDelegate != null)
            {
                this.m_OnSTINewsUpdateDelegate(ref newsUpdate);
            }
        }

        /// <summary>
        /// Each XML callback passes its string by ref, so a handler that assigns a new string
        /// replaces the caller's reference.
        /// </summary>
        public void OnSTIQuoteUpdateXML(ref string xml)
        {
            if (this.m_OnSTIQuoteUpdateXMLDelegate != null)
            {
                this.m_OnSTIQuoteUpdateXMLDelegate(ref xml);
            }
        }

        public void OnSTIQuoteSnapXML(ref string xml)
        {
            if (this.m_OnSTIQuoteSnapXMLDelegate != null)
            {
                this.m_OnSTIQuoteSnapXMLDelegate(ref xml);
            }
        }

        public void OnSTIQuoteRqstXML(ref string xml)
        {
            if (this.m_OnSTIQuoteRqstXMLDelegate != null)
            {
                this.m_OnSTIQuoteRqstXMLDelegate(ref xml);
            }
        }

        public void OnSTIGreeksUpdateXML(ref string xml)
        {
            if (this.m_OnSTIGreeksUpdateXMLDelegate != null)
            {
                this.m_OnSTIGreeksUpdateXMLDelegate(ref xml);
            }
        }

        /// <summary>
        /// This is the last event of the interface; like the others, it reaches only the handler
        /// stored in this one field.
        /// </summary>
        public void OnSTINewsUpdateXML(ref string xml)
        {
            if (this.m_OnSTINewsUpdateXMLDelegate != null)
            {
                this.m_OnSTINewsUpdateXMLDelegate(ref xml);
            }
        }
    }
}
