// Stand-in for the Sterling Trader terminal's STIQuote coclass: quote registration and the
// quote events.
namespace SterlingLib
{
    using System;

    /// <summary>
    /// The terminal's quote object. Registrations go to SterlingTerminal, which sends the quotes;
    /// the events reach their handlers through the interop's own event provider.
    /// </summary>
    public class STIQuoteClass : EventSource<_ISTIQuoteEvents>, STIQuote
    {
        private readonly _ISTIQuoteEvents_EventProvider _events;

        public STIQuoteClass()
        {
            _events = new _ISTIQuoteEvents_EventProvider(this);
        }

        /// <summary>
        /// This stub ignores the exchange argument and registers by symbol alone, unlike the
        /// terminal, which takes the exchange with the symbol. DeRegisterQuote also drops the
        /// exchange.
        /// </summary>
        public void RegisterQuote(String bstrSymbol, String bstrExch)
        {
            SterlingTerminal.Register(this, bstrSymbol);
        }

        public void DeRegisterQuote(String bstrSymbol, String bstrExch)
        {
            SterlingTerminal.DeRegister(this, bstrSymbol);
        }

        public void DeRegisterAllQuotes()
        {
            SterlingTerminal.DeRegister(this, null);
        }

        event _ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteUpdate { add { _events.add_OnSTIQuoteUpdate(value); } remove { _events.remove_OnSTIQuoteUpdate(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteSnapEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteSnap { add { _events.add_OnSTIQuoteSnap(value); } remove { _events.remove_OnSTIQuoteSnap(value); } }
        event _ISTIQuoteEvents_OnSTIShutdownEventHandler _ISTIQuoteEvents_Event.OnSTIShutdown { add { _events.add_OnSTIShutdown(value); } remove { _events.remove_OnSTIShutdown(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteRqstEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteRqst { add { _events.add_OnSTIQuoteRqst(value); } remove { _events.remove_OnSTIQuoteRqst(value); } }
        event _ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler _ISTIQuoteEvents_Event.OnSTIGreeksUpdate { add { _events.add_OnSTIGreeksUpdate(value); } remove { _events.remove_OnSTIGreeksUpdate(value); } }
        event _ISTIQuoteEvents_OnSTINewsUpdateEventHandler _ISTIQuoteEvents_Event.OnSTINewsUpdate { add { _events.add_OnSTINewsUpdate(value); } remove { _events.remove_OnSTINewsUpdate(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteUpdateXML { add { _events.add_OnSTIQuoteUpdateXML(value); } remove { _events.remove_OnSTIQuoteUpdateXML(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteSnapXML { add { _events.add_OnSTIQuoteSnapXML(value); } remove { _events.remove_OnSTIQuoteSnapXML(value); } }
        event _ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler _ISTIQuoteEvents_Event.OnSTIQuoteRqstXML { add { _events.add_OnSTIQuoteRqstXML(value); } remove { _events.remove_OnSTIQuoteRqstXML(value); } }
        event _ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTIGreeksUpdateXML { add { _events.add_OnSTIGreeksUpdateXML(value); } remove { _events.remove_OnSTIGreeksUpdateXML(value); } }
        event _ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler _ISTIQuoteEvents_Event.OnSTINewsUpdateXML { add { _events.add_OnSTINewsUpdateXML(value); } remove { _events.remove_OnSTINewsUpdateXML(value); } }
    }
}
