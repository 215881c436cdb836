namespace SterlingLib
{
#pragma warning disable 0465
    /// <summary>
    /// The _ISTIPositionEvents_Event events over the add_ and remove_ methods of the other half, and the
    /// teardown that Dispose runs.
    /// </summary>
    internal sealed partial class _ISTIPositionEvents_EventProvider
    {
        event _ISTIPositionEvents_OnSTIPositionUpdateEventHandler _ISTIPositionEvents_Event.OnSTIPositionUpdate { add { add_OnSTIPositionUpdate(value); } remove { remove_OnSTIPositionUpdate(value); } }
        event _ISTIPositionEvents_OnSTIShutdownEventHandler _ISTIPositionEvents_Event.OnSTIShutdown { add { add_OnSTIShutdown(value); } remove { remove_OnSTIShutdown(value); } }
        event _ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler _ISTIPositionEvents_Event.OnSTIPositionUpdateXML { add { add_OnSTIPositionUpdateXML(value); } remove { remove_OnSTIPositionUpdateXML(value); } }

        /// <summary>
        /// Called by Dispose. Unadvises every sink still advised and forgets the connection point.
        /// </summary>
        private void Finalize()
        {
            EventProviderTeardown.Unadvise(m_ConnectionPoint, m_aEventSinkHelpers, sink => ((_ISTIPositionEvents_SinkHelper)sink).m_dwCookie);
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }
    }
#pragma warning restore 0465
}
