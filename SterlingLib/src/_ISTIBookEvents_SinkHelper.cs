/*
 * Acts as the sink object passed to Advise, receiving COM event calls and forwarding each to the
 * delegate stored for that event; a null slot makes the call a no-op.
 */
namespace SterlingLib
{
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    sealed public class _ISTIBookEvents_SinkHelper : _ISTIBookEvents
    {
        public _ISTIBookEvents_OnSTIBookUpdateEventHandler m_OnSTIBookUpdateDelegate;
        public _ISTIBookEvents_OnSTIShutdownEventHandler m_OnSTIShutdownDelegate;
        public _ISTIBookEvents_OnSTIBookUpdateXMLEventHandler m_OnSTIBookUpdateXMLDelegate;
        /// <summary>
        /// Replaced by the provider with the Advise cookie before the sink enters its list.
        /// </summary>
        public int m_dwCookie;

        public void OnSTIBookUpdate (ref  structSTIBookUpdate bookUpdate)
        {
            if (m_OnSTIBookUpdateDelegate != null)
            {
                // Passed by ref, so changes the handler makes to bookUpdate are written back to
                // the caller.
                this.m_OnSTIBookUpdateDelegate(ref bookUpdate);
            }
        }

        public void OnSTIShutdown () 
        {
            if (m_OnSTIShutdownDelegate != null)
            {
                this.m_OnSTIShutdownDelegate();
            }
        }

        public void OnSTIBookUpdateXML (ref string xml)
        {
            if (m_OnSTIBookUpdateXMLDelegate != null)
            {
                this.m_OnSTIBookUpdateXMLDelegate(ref xml);
            }
        }

        internal _ISTIBookEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnSTIBookUpdateDelegate = null;
            m_OnSTIShutdownDelegate = null;
            m_OnSTIBookUpdateXMLDelegate = null;
        }
    }
}
