/*
 * Declares the dispatch interfaces through which the trading terminal calls back into .NET: one
 * each for quotes, orders and trades, the order book, positions and account maintenance. Four of
 * them also get a .NET event interface. A ComEventInterface attribute ties each event interface to
 * its dispatch interface and to an event-provider type, so the runtime routes every += and -= on
 * those events to that provider. Each event's delegate copies the parameters of the dispatch
 * method with the same name, so the method, the event and the delegate must change together.
 */
namespace SterlingLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The terminal's outgoing interface, which _ISTIQuoteEvents_SinkHelper implements.
    /// </summary>
    [ComImport, Guid("7482011f-7414-460b-92a8-693f1fdb8c27"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISTIQuoteEvents
    {
        /// <summary>
        /// As an IDispatch interface, the terminal calls these methods by DispId, not by name or
        /// position, so each DispId must stay equal to the number the terminal sends; renumbering
        /// would hand one event's data to another method.
        /// </summary>
        [DispId(1)] void OnSTIQuoteUpdate(ref structSTIQuoteUpdate quoteUpdate);
        [DispId(2)] void OnSTIQuoteSnap(ref structSTIQuoteSnap quoteSnap);
        /// <summary>
        /// Shutdown is DispId 3 here, 9 in the order interface and 2 in the book, position and
        /// account interfaces. Each is a separate event on its own interface, so a handler hears
        /// only the shutdown of the interfaces it is attached to.
        /// </summary>
        [DispId(3)] void OnSTIShutdown();
        /// <summary>
        /// Requests, greeks and news each come as their own struct passed by reference, like the
        /// quote update above.
        /// </summary>
        [DispId(4)] void OnSTIQuoteRqst(ref structSTIQuoteRqst quoteRqst);
        [DispId(5)] void OnSTIGreeksUpdate(ref structSTIGreeksUpdate greeksUpdate);
        [DispId(6)] void OnSTINewsUpdate(ref structSTINewsUpdate newsUpdate);
        /// <summary>
        /// XML methods 7 to 11 follow the order of struct methods 1 to 5, each with its data as one
        /// string passed by reference.
        /// </summary>
        [DispId(7)] void OnSTIQuoteUpdateXML(ref string xml);
        [DispId(8)] void OnSTIQuoteSnapXML(ref string xml);
        [DispId(9)] void OnSTIQuoteRqstXML(ref string xml);
        [DispId(10)] void OnSTIGreeksUpdateXML(ref string xml);
        [DispId(11)] void OnSTINewsUpdateXML(ref string xml);
    }

    /// <summary>
    /// The events of _ISTIQuoteEvents as .NET events; _ISTIQuoteEvents_EventProvider carries them.
    /// </summary>
    [ComEventInterface(typeof(_ISTIQuoteEvents), typeof(_ISTIQuoteEvents_EventProvider))]
    public interface _ISTIQuoteEvents_Event
    {
        /// <summary>
        /// Each event keeps the name of its dispatch method, so an event can be matched to its
        /// DispId through the interface above.
        /// </summary>
        event _ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler OnSTIQuoteUpdate;
        event _ISTIQuoteEvents_OnSTIQuoteSnapEventHandler OnSTIQuoteSnap;
        event _ISTIQuoteEvents_OnSTIShutdownEventHandler OnSTIShutdown;
        event _ISTIQuoteEvents_OnSTIQuoteRqstEventHandler OnSTIQuoteRqst;
        event _ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler OnSTIGreeksUpdate;
        event _ISTIQuoteEvents_OnSTINewsUpdateEventHandler OnSTINewsUpdate;
        event _ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler OnSTIQuoteUpdateXML;
        event _ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler OnSTIQuoteSnapXML;
        event _ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler OnSTIQuoteRqstXML;
        event _ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler OnSTIGreeksUpdateXML;
        event _ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler OnSTINewsUpdateXML;
    }

    /// <summary>
    /// Each delegate mirrors its dispatch method including ref, so a handler must declare ref too;
    /// a method without it does not convert to these delegate types.
    /// </summary>
    public delegate void _ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler(ref structSTIQuoteUpdate quoteUpdate);
    public delegate void _ISTIQuoteEvents_OnSTIQuoteSnapEventHandler(ref structSTIQuoteSnap quoteSnap);
    public delegate void _ISTIQuoteEvents_OnSTIShutdownEventHandler();
    public delegate void _ISTIQuoteEvents_OnSTIQuoteRqstEventHandler(ref structSTIQuoteRqst quoteRqst);
    public delegate void _ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler(ref structSTIGreeksUpdate greeksUpdate);
    public delegate void _ISTIQuoteEvents_OnSTINewsUpdateEventHandler(ref structSTINewsUpdate newsUpdate);
    public delegate void _ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler(ref string xml);
    public delegate void _ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler(ref string xml);
    public delegate void _ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler(ref string xml);
    public delegate void _ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler(ref string xml);
    public delegate void _ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler(ref string xml);

    /// <summary>
    /// The terminal's outgoing interface, which _ISTIEventsEvents_SinkHelper implements.
    /// </summary>
    [ComImport, Guid("192b9f3e-df39-41a5-95e0-0333b061cab8"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISTIEventsEvents
    {
        /// <summary>
        /// These four pass the message as an interface pointer typed by the empty message
        /// interfaces at the end of the file. With no members declared, a handler can hold or pass
        /// the object on but can call nothing on it through these types.
        /// </summary>
        [DispId(1)] void OnSTITradeUpdateMsg([MarshalAs(UnmanagedType.Interface)] STITradeUpdateMsg message);
        [DispId(2)] void OnSTIOrderUpdateMsg([MarshalAs(UnmanagedType.Interface)] STIOrderUpdateMsg message);
        [DispId(3)] void OnSTIOrderRejectMsg([MarshalAs(UnmanagedType.Interface)] STIOrderRejectMsg message);
        [DispId(4)] void OnSTIOrderConfirmMsg([MarshalAs(UnmanagedType.Interface)] STIOrderConfirmMsg message);
        /// <summary>
        /// DispIds 5 to 8 carry the same four kinds of notice as 1 to 4, but as structs passed by
        /// reference instead of objects.
        /// </summary>
        [DispId(5)] void OnSTITradeUpdate(ref structSTITradeUpdate tradeUpdate);
        [DispId(6)] void OnSTIOrderUpdate(ref structSTIOrderUpdate orderUpdate);
        [DispId(7)] void OnSTIOrderReject(ref structSTIOrderReject orderReject);
        [DispId(8)] void OnSTIOrderConfirm(ref structSTIOrderConfirm orderConfirm);
        /// <summary>
        /// Shutdown sits at DispId 9, between the struct group and the XML group, so the XML
        /// methods start at 12.
        /// </summary>
        [DispId(9)] void OnSTIShutdown();
        /// <summary>
        /// Link and drop notices have only a struct form here: no message object and no XML
        /// variant.
        /// </summary>
        [DispId(10)] void OnSTILinkSymChange(ref structSTILink link);
        [DispId(11)] void OnSTIDrop(ref structSTIDrop drop);
        /// <summary>
        /// XML methods 12 to 15 follow the order of message methods 1 to 4: trade update, order
        /// update, reject, confirm.
        /// </summary>
        [DispId(12)] void OnSTITradeUpdateXML(ref string xml);
        [DispId(13)] void OnSTIOrderUpdateXML(ref string xml);
        [DispId(14)] void OnSTIOrderRejectXML(ref string xml);
        [DispId(15)] void OnSTIOrderConfirmXML(ref string xml);
    }

    /// <summary>
    /// The events of _ISTIEventsEvents as .NET events; _ISTIEventsEvents_EventProvider carries them.
    /// </summary>
    [ComEventInterface(typeof(_ISTIEventsEvents), typeof(_ISTIEventsEvents_EventProvider))]
    public interface _ISTIEventsEvents_Event
    {
        /// <summary>
        /// Declared in the same order and with the same names as the dispatch methods. Each event's
        /// type is the delegate whose name joins this interface's name and the event's name.
        /// </summary>
        event _ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler OnSTITradeUpdateMsg;
        event _ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler OnSTIOrderUpdateMsg;
        event _ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler OnSTIOrderRejectMsg;
        event _ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler OnSTIOrderConfirmMsg;
        event _ISTIEventsEvents_OnSTITradeUpdateEventHandler OnSTITradeUpdate;
        event _ISTIEventsEvents_OnSTIOrderUpdateEventHandler OnSTIOrderUpdate;
        event _ISTIEventsEvents_OnSTIOrderRejectEventHandler OnSTIOrderReject;
        event _ISTIEventsEvents_OnSTIOrderConfirmEventHandler OnSTIOrderConfirm;
        event _ISTIEventsEvents_OnSTIShutdownEventHandler OnSTIShutdown;
        event _ISTIEventsEvents_OnSTILinkSymChangeEventHandler OnSTILinkSymChange;
        event _ISTIEventsEvents_OnSTIDropEventHandler OnSTIDrop;
        event _ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler OnSTITradeUpdateXML;
        event _ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler OnSTIOrderUpdateXML;
        event _ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler OnSTIOrderRejectXML;
        event _ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler OnSTIOrderConfirmXML;
    }

    /// <summary>
    /// The message delegates take the object without ref, matching dispatch methods 1 to 4, while
    /// the struct and string delegates keep ref.
    /// </summary>
    public delegate void _ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler(STITradeUpdateMsg message);
    public delegate void _ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler(STIOrderUpdateMsg message);
    public delegate void _ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler(STIOrderRejectMsg message);
    public delegate void _ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler(STIOrderConfirmMsg message);
    public delegate void _ISTIEventsEvents_OnSTITradeUpdateEventHandler(ref structSTITradeUpdate tradeUpdate);
    public delegate void _ISTIEventsEvents_OnSTIOrderUpdateEventHandler(ref structSTIOrderUpdate orderUpdate);
    public delegate void _ISTIEventsEvents_OnSTIOrderRejectEventHandler(ref structSTIOrderReject orderReject);
    public delegate void _ISTIEventsEvents_OnSTIOrderConfirmEventHandler(ref structSTIOrderConfirm orderConfirm);
    public delegate void _ISTIEventsEvents_OnSTIShutdownEventHandler();
    public delegate void _ISTIEventsEvents_OnSTILinkSymChangeEventHandler(ref structSTILink link);
    public delegate void _ISTIEventsEvents_OnSTIDropEventHandler(ref structSTIDrop drop);
    public delegate void _ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler(ref string xml);
    public delegate void _ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler(ref string xml);
    public delegate void _ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler(ref string xml);
    public delegate void _ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler(ref string xml);

    /// <summary>
    /// The terminal's outgoing interface, which _ISTIBookEvents_SinkHelper implements.
    /// </summary>
    [ComImport, Guid("9db44389-ec8c-4de9-bd52-843c33d67484"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISTIBookEvents
    {
        /// <summary>
        /// The book, position and account interfaces share one layout: struct update at DispId 1,
        /// shutdown at 2, XML form at 3.
        /// </summary>
        [DispId(1)] void OnSTIBookUpdate(ref structSTIBookUpdate bookUpdate);
        [DispId(2)] void OnSTIShutdown();
        [DispId(3)] void OnSTIBookUpdateXML(ref string xml);
    }

    /// <summary>
    /// The events of _ISTIBookEvents as .NET events; _ISTIBookEvents_EventProvider carries them.
    /// </summary>
    [ComEventInterface(typeof(_ISTIBookEvents), typeof(_ISTIBookEvents_EventProvider))]
    public interface _ISTIBookEvents_Event
    {
        /// <summary>
        /// The same three events as the book dispatch interface, under the same names; a book
        /// shutdown reaches only handlers added here.
        /// </summary>
        event _ISTIBookEvents_OnSTIBookUpdateEventHandler OnSTIBookUpdate;
        event _ISTIBookEvents_OnSTIShutdownEventHandler OnSTIShutdown;
        event _ISTIBookEvents_OnSTIBookUpdateXMLEventHandler OnSTIBookUpdateXML;
    }

    /// <summary>
    /// Parameter lists are copied from the book dispatch methods, ref included.
    /// </summary>
    public delegate void _ISTIBookEvents_OnSTIBookUpdateEventHandler(ref structSTIBookUpdate bookUpdate);
    public delegate void _ISTIBookEvents_OnSTIShutdownEventHandler();
    public delegate void _ISTIBookEvents_OnSTIBookUpdateXMLEventHandler(ref string xml);

    /// <summary>
    /// The terminal's outgoing interface, which _ISTIPositionEvents_SinkHelper implements.
    /// </summary>
    [ComImport, Guid("52da1024-3469-4260-9a71-e5ed514383b7"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISTIPositionEvents
    {
        /// <summary>
        /// Same layout as the book interface but with its own GUID, so position events reach only
        /// handlers on the position events.
        /// </summary>
        [DispId(1)] void OnSTIPositionUpdate(ref structSTIPositionUpdate positionUpdate);
        [DispId(2)] void OnSTIShutdown();
        [DispId(3)] void OnSTIPositionUpdateXML(ref string xml);
    }

    /// <summary>
    /// The events of _ISTIPositionEvents as .NET events; _ISTIPositionEvents_EventProvider carries them.
    /// </summary>
    [ComEventInterface(typeof(_ISTIPositionEvents), typeof(_ISTIPositionEvents_EventProvider))]
    public interface _ISTIPositionEvents_Event
    {
        /// <summary>
        /// Names match the position dispatch methods above, as the event interfaces of the other
        /// kinds do.
        /// </summary>
        event _ISTIPositionEvents_OnSTIPositionUpdateEventHandler OnSTIPositionUpdate;
        event _ISTIPositionEvents_OnSTIShutdownEventHandler OnSTIShutdown;
        event _ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler OnSTIPositionUpdateXML;
    }

    public delegate void _ISTIPositionEvents_OnSTIPositionUpdateEventHandler(ref structSTIPositionUpdate positionUpdate);
    public delegate void _ISTIPositionEvents_OnSTIShutdownEventHandler();
    public delegate void _ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler(ref string xml);

    /// <summary>
    /// The terminal's outgoing interface, which _ISTIAcctMaintEvents_SinkHelper implements.
    /// </summary>
    [ComImport, Guid("617922B6-14FA-4C43-BC59-72453E7CAB94"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _ISTIAcctMaintEvents
    {
        /// <summary>
        /// Account maintenance keeps the same layout as book and position: update at DispId 1,
        /// shutdown at 2, XML at 3.
        /// </summary>
        [DispId(1)] void OnSTIAcctUpdate(ref structSTIAcctUpdate acctUpdate);
        [DispId(2)] void OnSTIShutdown();
        [DispId(3)] void OnSTIAcctUpdateXML(ref string xml);
    }

    /// <summary>
    /// Each delegate's parameters copy the account dispatch method of the same name, ref included.
    /// </summary>
    public delegate void _ISTIAcctMaintEvents_OnSTIAcctUpdateEventHandler(ref structSTIAcctUpdate acctUpdate);
    public delegate void _ISTIAcctMaintEvents_OnSTIShutdownEventHandler();
    public delegate void _ISTIAcctMaintEvents_OnSTIAcctUpdateXMLEventHandler(ref string xml);

    /// <summary>
    /// The message objects of the order events in their object form; no code reads them.
    /// </summary>
    [ComImport, Guid("ACBECAAA-9F97-4ABC-9156-0612A3C2F32B")] public interface STITradeUpdateMsg { }
    /// <summary>
    /// Like STITradeUpdateMsg, each declares no members and is known only by its GUID. The runtime
    /// uses that GUID as the interface ID when the object given to a message event is cast to this
    /// type.
    /// </summary>
    [ComImport, Guid("96638F54-2886-4B73-A5CE-15DFD696D97A")] public interface STIOrderUpdateMsg { }
    [ComImport, Guid("F2F668BA-5050-47F6-9D78-1860A3B32619")] public interface STIOrderRejectMsg { }
    [ComImport, Guid("99B452A4-0937-4E40-BFF7-6DFF85B1D6E7")] public interface STIOrderConfirmMsg { }
}
