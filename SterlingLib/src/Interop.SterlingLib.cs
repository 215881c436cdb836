/*
 * Bridges connection-point events from a COM object to managed delegates, and declares the COM
 * interfaces that callers use on the same library. A caller subscribes through one of the
 * provider's add methods. The provider finds the connection point on the wrapped container the
 * first time it is needed, creates a fresh sink helper holding only that one delegate, advises the
 * sink and keeps it, with its cookie, in a list. When the COM source raises an event it calls
 * every advised sink, and each sink forwards only to the delegate it holds. Remove methods
 * unadvise the first matching sink, and once the last sink is gone they release the connection
 * point so the next add starts over. The interfaces that follow the provider are ComImport
 * declarations with fixed GUIDs and dispatch IDs, passing strings as BSTR and structures or arrays
 * by reference.
 */
namespace SterlingLib {
    
    
    /// <summary>
    ///The _ISTIPositionEvents_SinkHelper type implements a common language runtime sink for _ISTIPositionEvents_Event. Clients of SterlingLib can use this type to register for events.
    ///</summary>
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _ISTIPositionEvents_SinkHelper : _ISTIPositionEvents {
        
        /// <summary>
        ///m_OnSTIPositionUpdateDelegate
        ///</summary>
        public _ISTIPositionEvents_OnSTIPositionUpdateEventHandler m_OnSTIPositionUpdateDelegate;
        
        /// <summary>
        ///m_OnSTIShutdownDelegate
        ///</summary>
        public _ISTIPositionEvents_OnSTIShutdownEventHandler m_OnSTIShutdownDelegate;
        
        /// <summary>
        ///m_OnSTIPositionUpdateXMLDelegate
        ///</summary>
        public _ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler m_OnSTIPositionUpdateXMLDelegate;
        
        /// <summary>
        ///m_dwCookie
        ///</summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The COM source calls this through _ISTIPositionEvents on every advised sink. The null
        /// check matters because an add method fills only one of the three delegates, so on a sink
        /// made by add_OnSTIShutdown or add_OnSTIPositionUpdateXML this call does nothing. The
        /// struct is passed on by ref, so the handler works on the same variable this method
        /// received rather than on a copy.
        /// </summary>
        public void OnSTIPositionUpdate(ref structSTIPositionUpdate positionUpdate) {
            if ((this.m_OnSTIPositionUpdateDelegate != null)) {
                this.m_OnSTIPositionUpdateDelegate(ref positionUpdate);
            }
        }
        
        /// <summary>
        /// The shutdown notification reaches a handler only on the sink that add_OnSTIShutdown
        /// created for it. On every other sink this delegate is null and the call is ignored.
        /// </summary>
        public void OnSTIShutdown() {
            if ((this.m_OnSTIShutdownDelegate != null)) {
                this.m_OnSTIShutdownDelegate();
            }
        }
        
        /// <summary>
        /// The string goes to the handler by ref, so if the handler assigns a new string to
        /// positionXml, that assignment replaces the value this method was given. Sinks made for
        /// the other two events ignore the call.
        /// </summary>
        public void OnSTIPositionUpdateXML(ref string positionXml) {
            if ((this.m_OnSTIPositionUpdateXMLDelegate != null)) {
                this.m_OnSTIPositionUpdateXMLDelegate(ref positionXml);
            }
        }
        
        /// <summary>
        ///Default constructor
        ///</summary>
        internal _ISTIPositionEvents_SinkHelper() {
            // A new sink has cookie 0 and no delegates. The add method that creates it then sets
            // exactly one delegate, plus the cookie returned by Advise. The constructor is
            // internal, so only code in this assembly creates sinks.
            this.m_dwCookie = 0;
            this.m_OnSTIPositionUpdateDelegate = null;
            this.m_OnSTIShutdownDelegate = null;
            this.m_OnSTIPositionUpdateXMLDelegate = null;
        }
    }
    
    /// <summary>
    ///The _ISTIPositionEvents_EventProvider type implements a common language runtime event source that allows wiring and unwiring of strongly typed event handlers to the underlying _ISTIPositionEvents instance.
    ///</summary>
    internal sealed partial class _ISTIPositionEvents_EventProvider : _ISTIPositionEvents_Event, System.IDisposable {
        
        /// <summary>
        /// This is the COM source object handed to the constructor. Only Init uses it, to look up
        /// the connection point, and nothing here ever clears or releases it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// The list holds one entry per successful add, in the order the adds happened. It is null
        /// both before the first Init and after the last sink has been removed, and the remove
        /// methods test that null to tell there is nothing to unadvise.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// A null value means the provider is not connected. Add methods test it to decide whether
        /// to call Init, and it goes back to null when the last sink is removed.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Init runs only from the add methods, inside their lock, when no connection point is
        /// held: on first use and again after a full teardown. It replaces the sink list with an
        /// empty one, which is harmless only because no sinks are advised at those times. If
        /// FindConnectionPoint fails, its HRESULT surfaces as an exception, neither field is
        /// assigned, and the add that triggered Init fails with it.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint connectionPoint = null;
            System.Guid riid;
            unchecked {
                // This is the fixed interface ID passed to FindConnectionPoint below. The sinks
                // later passed to Advise implement _ISTIPositionEvents, so this point has to
                // accept that interface for Advise to succeed.
                riid = new System.Guid(1390022692, ((short)(13417)), ((short)(16992)), ((byte)(154)), ((byte)(113)), ((byte)(229)), ((byte)(237)), ((byte)(81)), ((byte)(67)), ((byte)(131)), ((byte)(183)));
            }
            // Asks the source object for the connection point whose interface ID is riid. Every sink
            // in this provider advises on that one point.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out connectionPoint);
            // The point is stored only after FindConnectionPoint returns. A failed lookup
            // therefore leaves the provider unconnected, and the next add tries again.
            this.m_ConnectionPoint = connectionPoint;
            // A fresh list is made on each Init. Any earlier list was already set to null by the
            // remove that took out the last sink.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        ///Adds a new event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIPositionUpdateEventHandler' to the invocation list.
        ///</summary>
        public void add_OnSTIPositionUpdate(_ISTIPositionEvents_OnSTIPositionUpdateEventHandler handler) {
            // The lock is on the provider itself. Adds and removes for any of the three events on
            // the same provider therefore run one at a time, and each sees a consistent sink list
            // and connection point.
            lock(this) {
                try {
                    // Connection is lazy: the first add finds the point. So does the first add
                    // after a teardown, because the last remove reset the point to null.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    // Each subscription gets its own sink and its own Advise, even when the same
                    // handler is added twice. Two adds of one handler give two sinks, and the
                    // handler then runs twice per event.
                    _ISTIPositionEvents_SinkHelper sinkHelper = new _ISTIPositionEvents_SinkHelper();
                    int dwCookie = 0;
                    // Advise comes before the sink enters the list, so if Advise throws, nothing
                    // is recorded and the list is unchanged. The delegate is set only after Advise
                    // returns; an event arriving in between finds it null and is dropped by the
                    // sink's check.
                    this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                    // Unadvise needs this cookie later to disconnect exactly this sink, so it is
                    // kept on the sink itself.
                    sinkHelper.m_dwCookie = dwCookie;
                    sinkHelper.m_OnSTIPositionUpdateDelegate = handler;
                    // The list is the only managed reference the provider keeps to the sink. The
                    // remove methods search this list for the sink to unadvise.
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Removes an existing event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIPositionUpdateEventHandler' from the invocation list.
        ///</summary>
        public void remove_OnSTIPositionUpdate(_ISTIPositionEvents_OnSTIPositionUpdateEventHandler handler) {
            lock(this) {
                try {
                    // The list is null when nothing has been added yet or after the last sink was
                    // removed. Removing in either state does nothing and does not touch the
                    // connection point.
                    if ((this.m_aEventSinkHelpers != null)) {
                        // Count is read once, before any removal, so it stays the list size at
                        // entry. The test below uses it to tell whether the sink being removed is
                        // the last one.
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((0 < count)) {
                            do  {
                                _ISTIPositionEvents_SinkHelper sinkHelper = ((_ISTIPositionEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // A sink matches when its delegate is equal to the given handler
                                // under Delegate.Equals. Sinks made for the other two events have
                                // this delegate null and are skipped. A handler that was never
                                // added leaves the list and the connection unchanged.
                                if (((sinkHelper.m_OnSTIPositionUpdateDelegate != null) 
                                            && (sinkHelper.m_OnSTIPositionUpdateDelegate.Equals(handler) == true))) {
                                    // Each call removes only the first matching sink, so a handler
                                    // added twice needs two removes. The entry leaves the list
                                    // before Unadvise runs, so even if Unadvise throws, the sink
                                    // is no longer tracked.
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    // Because count is the size before removal, count > 1 means at
                                    // least one sink remains and the connection must stay open.
                                    // With two sinks, removing one finds 2 > 1 and the loop exits
                                    // with the point kept. With one sink, count is 1 and teardown
                                    // follows.
                                    if ((count > 1)) {
                                        break;
                                    }
                                    // The last sink is gone, so the runtime wrapper for the
                                    // connection point is released. Both fields are then nulled,
                                    // so the next add runs Init again and a further remove returns
                                    // at once.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                // Index moves on only when the current sink does not match; every
                                // match leaves the loop through one of the two breaks above. The
                                // loop therefore never reads past the shortened list.
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Adds a new event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIShutdownEventHandler' to the invocation list.
        ///</summary>
        public void add_OnSTIShutdown(_ISTIPositionEvents_OnSTIShutdownEventHandler handler) {
            // This lock is the same one the position-update add and remove take, so shutdown
            // subscriptions never interleave with the other events' list changes.
            lock(this) {
                try {
                    // If no point is held yet, or the last sink was removed, Init finds the
                    // connection point and starts a new empty list.
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    // The new sink carries only the shutdown delegate. The connection point still
                    // calls all three of its methods, and the two position methods simply do
                    // nothing on it.
                    _ISTIPositionEvents_SinkHelper sinkHelper = new _ISTIPositionEvents_SinkHelper();
                    int dwCookie = 0;
                    // As in the other add methods, a failed Advise throws before anything is
                    // stored, so the list never holds a sink without a cookie.
                    this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                    sinkHelper.m_dwCookie = dwCookie;
                    sinkHelper.m_OnSTIShutdownDelegate = handler;
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Removes an existing event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIShutdownEventHandler' from the invocation list.
        ///</summary>
        public void remove_OnSTIShutdown(_ISTIPositionEvents_OnSTIShutdownEventHandler handler) {
            lock(this) {
                try {
                    // Same search as remove_OnSTIPositionUpdate, but matching on the shutdown
                    // delegate. Sinks made for position updates are skipped even if their handler
                    // happens to be equal.
                    if ((this.m_aEventSinkHelpers != null)) {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((0 < count)) {
                            do  {
                                _ISTIPositionEvents_SinkHelper sinkHelper = ((_ISTIPositionEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                if (((sinkHelper.m_OnSTIShutdownDelegate != null) 
                                            && (sinkHelper.m_OnSTIShutdownDelegate.Equals(handler) == true))) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    // Unadvise uses the cookie stored at add time, so the
                                    // connection point disconnects exactly the sink taken from the
                                    // list.
                                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    // Here count is the size before the RemoveAt above, so
                                    // teardown happens only when this shutdown sink was the only
                                    // sink left for any of the three events.
                                    if ((count > 1)) {
                                        break;
                                    }
                                    // This teardown is shared with the other events: releasing the
                                    // point here drops the connection that every subscription on
                                    // this provider used.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Adds a new event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler' to the invocation list.
        ///</summary>
        public void add_OnSTIPositionUpdateXML(_ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler handler) {
            // Adds for the XML variant follow the same steps and lock as the other two add
            // methods. Each add therefore costs one Advise call on the connection point.
            lock(this) {
                try {
                    if ((this.m_ConnectionPoint == null)) {
                        this.Init();
                    }
                    _ISTIPositionEvents_SinkHelper sinkHelper = new _ISTIPositionEvents_SinkHelper();
                    int dwCookie = 0;
                    // The sink is advised before its XML delegate is set. Until the delegate is
                    // stored, an XML event reaching this sink is ignored by its null check.
                    this.m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                    sinkHelper.m_dwCookie = dwCookie;
                    sinkHelper.m_OnSTIPositionUpdateXMLDelegate = handler;
                    // The sink is recorded only after Advise succeeded and the cookie is stored,
                    // which is what the remove methods need in order to unadvise it.
                    this.m_aEventSinkHelpers.Add(sinkHelper);
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Removes an existing event handler of type 'SterlingLib._ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler' from the invocation list.
        ///</summary>
        public void remove_OnSTIPositionUpdateXML(_ISTIPositionEvents_OnSTIPositionUpdateXMLEventHandler handler) {
            lock(this) {
                try {
                    // The method returns quietly when nothing has been added or everything was
                    // already removed. No exception signals an unknown handler.
                    if ((this.m_aEventSinkHelpers != null)) {
                        int count = this.m_aEventSinkHelpers.Count;
                        int index = 0;
                        if ((0 < count)) {
                            do  {
                                _ISTIPositionEvents_SinkHelper sinkHelper = ((_ISTIPositionEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                                // Only sinks whose XML delegate equals the handler qualify. A
                                // handler subscribed to several events must be removed through
                                // each matching remove method.
                                if (((sinkHelper.m_OnSTIPositionUpdateXMLDelegate != null) 
                                            && (sinkHelper.m_OnSTIPositionUpdateXMLDelegate.Equals(handler) == true))) {
                                    this.m_aEventSinkHelpers.RemoveAt(index);
                                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                                    // With three sinks, count is 3, so removing one keeps the
                                    // connection for the remaining two. Only a remove that finds
                                    // the list at size 1 reaches the release below.
                                    if ((count > 1)) {
                                        break;
                                    }
                                    // After this release and the two nulls, the provider is back
                                    // in its unconnected state, and a later
                                    // add_OnSTIPositionUpdateXML or other add calls Init again.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                    break;
                                }
                                index = (index + 1);
                            }
                            while ((index < count));
                        }
                    }
                }
                finally {
                    ;
                }
            }
        }
        
        /// <summary>
        ///Initializes a new instance of the <see cref="_ISTIPositionEvents_EventProvider"/> class.
        ///</summary>
        public _ISTIPositionEvents_EventProvider(object instance) {
            // The cast runs when the provider is built. If instance does not expose
            // IConnectionPointContainer, construction fails with an InvalidCastException before
            // any add is possible.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(instance));
        }
        
        public void Dispose() {
            // Finalize runs the teardown. It is a private method, not a destructor, so the collector
            // never runs it, and SuppressFinalize has nothing to suppress.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
namespace SterlingLib {
    
    
    /// <summary>
    ///SterlingLib.ISTIAcctMaint
    ///</summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("2265E0D0-4EB6-11DE-8A39-0800200C9A66")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface ISTIAcctMaint {
        
        /// <summary>
        ///MaintainAccount
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        int MaintainAccount([System.Runtime.InteropServices.In()] ref structSTIAcctUpdate pAcctUpdate);
        
        /// <summary>
        ///ClearAccountUpdateStruct
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        void ClearAccountUpdateStruct([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref structSTIAcctUpdate pAcctUpdate);
        
        /// <summary>
        ///GetQueueCount
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        int GetQueueCount();
        
        /// <summary>
        ///Destroy
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        void Destroy();
        
        /// <summary>
        ///GetAccountList
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        int GetAccountList([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref System.Array arrayAccts);
    }
}
namespace SterlingLib {
    
    
    /// <summary>
    ///SterlingLib.ISTIApp
    ///</summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("4C21CF91-E578-460A-9AA5-F95A24D7B69A")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface ISTIApp {
        
        /// <summary>
        ///SwitchLinkGroupSymbol
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        void SwitchLinkGroupSymbol([System.Runtime.InteropServices.In()] int nLinkGroup, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSym, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrExch);
        
        /// <summary>
        ///GetTraderName
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetTraderName();
        
        /// <summary>
        ///GetDestinationList
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        int GetDestinationList([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref System.Array arrayDests);
        
        /// <summary>
        ///IsApiEnabled
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        bool IsApiEnabled();
        
        /// <summary>
        ///SetModeXML
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        void SetModeXML([System.Runtime.InteropServices.In()] bool bXML);
        
        /// <summary>
        ///GetServerTime
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetServerTime();
    }
}
namespace SterlingLib {
    
    
    /// <summary>
    ///SterlingLib.ISTIBook
    ///</summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("74871167-237A-458A-8809-DC75AC53994C")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface ISTIBook {
        
        /// <summary>
        ///RegisterForTopOfBookMsgs
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        void RegisterForTopOfBookMsgs([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSymbol, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrBook);
        
        /// <summary>
        ///DeRegisterForTopOfBookMsgs
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        void DeRegisterForTopOfBookMsgs([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSymbol, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrBook);
        
        /// <summary>
        ///DeRegisterForAllTopOfBookMsgs
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        void DeRegisterForAllTopOfBookMsgs();
        
        /// <summary>
        ///GetBookInfo
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(4)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetBookInfo([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSymbol, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrBook);
        
        /// <summary>
        ///GetBookInfoStruct
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(5)]
        structSTIBookUpdate GetBookInfoStruct([System.Runtime.InteropServices.In()] bool bBid, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSymbol, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrBook);
        
        /// <summary>
        ///GetQueueCount
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(6)]
        int GetQueueCount();
        
        /// <summary>
        ///Destroy
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(7)]
        void Destroy();
    }
}
namespace SterlingLib {
    
    
    /// <summary>
    ///SterlingLib.ISTIEvents
    ///</summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("18A8B57B-D223-4796-9948-E2426ED7C9E7")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface ISTIEvents {
        
        /// <summary>
        ///SetOrderEventsAsStructs
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(1)]
        void SetOrderEventsAsStructs([System.Runtime.InteropServices.In()] bool bStruct);
        
        /// <summary>
        ///GetQueueCount
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(2)]
        int GetQueueCount();
        
        /// <summary>
        ///Destroy
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(3)]
        void Destroy();
    }
}
namespace SterlingLib {
    
    
    /// <summary>
    ///SterlingLib.ISTIOrder
    ///</summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("D83313CB-A1B7-4130-B161-824507ECBC83")]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(4160)))]
    public interface ISTIOrder {
        
        /// <summary>
        ///SubmitOrder
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(13)]
        int SubmitOrder();
        
        /// <summary>
        ///ReplaceOrder
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(74)]
        int ReplaceOrder([System.Runtime.InteropServices.In()] int lOldOrderRecId, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrOldClOrderId);
        
        /// <summary>
        ///MaintainOrder
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(75)]
        int MaintainOrder([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrKey, [System.Runtime.InteropServices.In()] int lOrderRecId, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrClOrderId);
        
        /// <summary>
        ///MaintainTrade
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(76)]
        int MaintainTrade([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrKey, [System.Runtime.InteropServices.In()] int lOrderRecId, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrClOrderId, [System.Runtime.InteropServices.In()] int lTradeRecId, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAction);
        
        /// <summary>
        ///SetFlag
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(82)]
        void SetFlag([System.Runtime.InteropServices.In()] int lFlag);
        
        /// <summary>
        ///SubmitOrderStruct
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(85)]
        int SubmitOrderStruct([System.Runtime.InteropServices.In()] ref structSTIOrder pOrder);
        
        /// <summary>
        ///ClearOrderStruct
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(86)]
        void ClearOrderStruct([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref structSTIOrder pOrder);
        
        /// <summary>
        ///ReplaceOrderStruct
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispIdAttribute(87)]
        int ReplaceOrderStruct([System.Runtime.InteropServices.In()] ref structSTIOrder pOrder, [System.Runtime.InteropServices.In()] int lOldOrderRecId, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrOldClOrderId);
    }
}
