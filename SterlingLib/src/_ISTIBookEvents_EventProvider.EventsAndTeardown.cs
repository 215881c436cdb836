namespace SterlingLib
{
    /// <summary>
    /// The _ISTIBookEvents_Event events over the add_ and remove_ methods of the other half, and the
    /// teardown that Dispose runs.
    /// </summary>
    internal sealed partial class _ISTIBookEvents_EventProvider
    {
        event _ISTIBookEvents_OnSTIBookUpdateEventHandler _ISTIBookEvents_Event.OnSTIBookUpdate { add { add_OnSTIBookUpdate(value); } remove { remove_OnSTIBookUpdate(value); } }
        event _ISTIBookEvents_OnSTIShutdownEventHandler _ISTIBookEvents_Event.OnSTIShutdown { add { add_OnSTIShutdown(value); } remove { remove_OnSTIShutdown(value); } }
        event _ISTIBookEvents_OnSTIBookUpdateXMLEventHandler _ISTIBookEvents_Event.OnSTIBookUpdateXML { add { add_OnSTIBookUpdateXML(value); } remove { remove_OnSTIBookUpdateXML(value); } }

        /// <summary>
        /// Reached from Dispose through Object.Finalize, and by the collector. Unadvises every sink
        /// still advised and forgets the connection point.
        /// </summary>
        ~_ISTIBookEvents_EventProvider()
        {
            EventProviderTeardown.Unadvise(m_ConnectionPoint, m_aEventSinkHelpers, sink => ((_ISTIBookEvents_SinkHelper)sink).m_dwCookie);
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }
    }
}
