/*
 * Implements the _ISTIQuoteEvents_Event events explicitly, and each accessor hands the delegate to
 * the matching add_ or remove_ method. Teardown unadvises every sink helper's cookie on the
 * connection point, then drops both references. Unlike the Finalize methods of the order and
 * position providers, this is a true destructor. The garbage collector therefore runs it on its
 * finalizer thread when the provider is finalized, as well as whenever Object.Finalize is reached.
 */
namespace SterlingLib
{
    /// <summary>
    /// The _ISTIQuoteEvents_Event events over the add_ and remove_ methods of the other half, and the
    /// teardown that Dispose runs.
    /// </summary>
    internal sealed partial class _ISTIQuoteEvents_EventProvider
    {
        /// <summary>
        /// These events are reachable only through an _ISTIQuoteEvents_Event reference; the struct
        /// and XML forms of each event are subscribed separately.
        /// </summary>
        event _ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteUpdate { add { add_OnSTIQuoteUpdate(value); } remove { remove_OnSTIQuoteUpdate(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteSnapEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteSnap { add { add_OnSTIQuoteSnap(value); } remove { remove_OnSTIQuoteSnap(value); } }
        event _ISTIQuoteEvents_OnSTIShutdownEventHandler _ISTIQuoteEvents_Event.OnSTIShutdown { add { add_OnSTIShutdown(value); } remove { remove_OnSTIShutdown(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteRqstEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteRqst { add { add_OnSTIQuoteRqst(value); } remove { remove_OnSTIQuoteRqst(value); } }
        event _ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler _ISTIQuoteEvents_Event.OnSTIGreeksUpdate { add { add_OnSTIGreeksUpdate(value); } remove { remove_OnSTIGreeksUpdate(value); } }
        event _ISTIQuoteEvents_OnSTINewsUpdateEventHandler _ISTIQuoteEvents_Event.OnSTINewsUpdate { add { add_OnSTINewsUpdate(value); } remove { remove_OnSTINewsUpdate(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteUpdateXML { add { add_OnSTIQuoteUpdateXML(value); } remove { remove_OnSTIQuoteUpdateXML(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteSnapXML { add { add_OnSTIQuoteSnapXML(value); } remove { remove_OnSTIQuoteSnapXML(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteRqstXML { add { add_OnSTIQuoteRqstXML(value); } remove { remove_OnSTIQuoteRqstXML(value); } }
        event _ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTIGreeksUpdateXML { add { add_OnSTIGreeksUpdateXML(value); } remove { remove_OnSTIGreeksUpdateXML(value); } }
        event _ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTINewsUpdateXML { add { add_OnSTINewsUpdateXML(value); } remove { remove_OnSTINewsUpdateXML(value); } }

        /// <summary>
        /// Reached from Dispose through Object.Finalize, and by the collector. Unadvises every sink
        /// still advised and forgets the connection point.
        /// </summary>
        ~_ISTIQuoteEvents_EventProvider()
        {
            // The cast expects every stored sink to be an _ISTIQuoteEvents_SinkHelper; it supplies
            // the cookie that Advise returned for that sink.
            EventProviderTeardown.Unadvise(m_ConnectionPoint, m_aEventSinkHelpers, sink => ((_ISTIQuoteEvents_SinkHelper)sink).m_dwCookie);
            // Clearing these references after the call leaves nothing further to unadvise from
            // this provider.
            m_ConnectionPoint = null;
            m_aEventSinkHelpers = null;
        }
    }
}
