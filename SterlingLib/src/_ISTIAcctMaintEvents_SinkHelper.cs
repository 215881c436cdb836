/*
 * Implements the _ISTIAcctMaintEvents callback interface by forwarding each of its three callbacks
 * to a matching public delegate field. The ref argument is passed through, so the delegate sees
 * and can change the caller's value. A callback whose delegate is null does nothing. The internal
 * constructor leaves every delegate null and the cookie at 0, so the delegates must be set after
 * creation.
 */
namespace SterlingLib
{
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FHidden), ClassInterface(ClassInterfaceType.None)]
    public sealed class _ISTIAcctMaintEvents_SinkHelper : _ISTIAcctMaintEvents
    {
        public _ISTIAcctMaintEvents_OnSTIAcctUpdateEventHandler m_OnSTIAcctUpdateDelegate;
        public _ISTIAcctMaintEvents_OnSTIShutdownEventHandler m_OnSTIShutdownDelegate;
        public _ISTIAcctMaintEvents_OnSTIAcctUpdateXMLEventHandler m_OnSTIAcctUpdateXMLDelegate;
        /// <summary>
        /// Holds a value assigned from outside; nothing in this class reads it.
        /// </summary>
        public int m_dwCookie;

        public void OnSTIAcctUpdate(ref structSTIAcctUpdate acctUpdate)
        {
            if (this.m_OnSTIAcctUpdateDelegate != null)
            {
                this.m_OnSTIAcctUpdateDelegate(ref acctUpdate);
            }
        }

        public void OnSTIShutdown()
        {
            if (this.m_OnSTIShutdownDelegate != null)
            {
                this.m_OnSTIShutdownDelegate();
            }
        }

        public void OnSTIAcctUpdateXML(ref string xml)
        {
            if (this.m_OnSTIAcctUpdateXMLDelegate != null)
            {
                this.m_OnSTIAcctUpdateXMLDelegate(ref xml);
            }
        }

        internal _ISTIAcctMaintEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_OnSTIAcctUpdateDelegate = null;
            this.m_OnSTIShutdownDelegate = null;
            this.m_OnSTIAcctUpdateXMLDelegate = null;
        }
    }
}
