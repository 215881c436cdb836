/*
 * Lets .NET code subscribe to and unsubscribe from fifteen kinds of callback raised through a COM
 * connection point. The constructor stores the container, and the first add call runs Init, which
 * finds the connection point and creates the helper list. Every add creates a new sink helper,
 * calls Advise with it, and records the returned cookie and the handler on that helper. Every
 * remove finds the first helper holding an equal handler, calls Unadvise with its cookie, and
 * releases the connection point once the shared list is empty. All add and remove methods lock on
 * this instance.
 */
namespace SterlingLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    internal sealed partial class _ISTIEventsEvents_EventProvider : _ISTIEventsEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor; Init queries it each time the connection point has to be
        /// found again.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// One entry per successful add, across every event kind, in add order. It is null before
        /// the first add and again after the last entry is removed, and the remove methods test for
        /// null to return early.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means not connected: every add checks it and runs Init, and the remove path sets it
        /// back to null after releasing it.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Must run under the instance lock and only while m_ConnectionPoint is null, which the add
        /// methods ensure. It asks the container for the connection point matching the fixed
        /// 16-byte GUID, stores it, and replaces the helper list with a new empty one. If
        /// FindConnectionPoint throws, neither field is assigned and the calling add fails before
        /// creating a helper.
        /// </summary>
        private void Init()
        {
            IConnectionPoint source = null;
            // Built on each call from a fixed byte table and passed by ref because
            // FindConnectionPoint's signature requires it.
            Guid guid = new Guid(new byte[] { 0x3e, 0x9f, 0x2b, 0x19, 0x39, 0xdf, 0xa5, 0x41, 0x95, 0xe0, 3, 0x33, 0xb0, 0x61, 0xca, 0xb8 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out source);
            this.m_ConnectionPoint = source;
            // Creating the list here rather than in the constructor means a remove before any add
            // sees null and does nothing.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Subscribes one handler by giving it its own helper and its own Advise cookie, so adding
        /// the same handler twice makes two subscriptions that must be removed separately. Every
        /// add and remove takes the same lock on this instance, so Init runs once per connection
        /// and the list is not changed by two threads at once.
        /// </summary>
        public void add_OnSTITradeUpdateMsg(_ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler handler)
        {
            // Monitor.Enter sits outside the try, so the finally only exits a lock that was
            // actually taken.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                // Advise runs before the handler is set and before the helper is listed: if it
                // throws, the helper is dropped, the list is unchanged, and the finally still
                // releases the lock.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie is kept on the helper because Unadvise needs exactly this value to
                // end this one subscription.
                helper.m_dwCookie = cookie;
                helper.m_OnSTITradeUpdateMsgDelegate = handler;
                // Only listed helpers can be found by the remove methods.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends the first subscription whose helper holds a handler equal to the argument, using
        /// Delegate.Equals, which compares target and method. A handler that was never added, or a
        /// null argument, matches nothing, and the call returns without effect.
        /// </summary>
        public void remove_OnSTITradeUpdateMsg(_ISTIEventsEvents_OnSTITradeUpdateMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // Null here means no add has run since the last full release, so there is nothing
                // to remove.
                if (this.m_aEventSinkHelpers != null)
                {
                    // count is read before removal; because the loop returns right after RemoveAt,
                    // the shrinking list never shifts an index the loop still uses.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        // The list holds helpers for all event kinds, so entries added for other
                        // events carry no delegate here and are skipped by the null check.
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTITradeUpdateMsgDelegate != null) && helper.m_OnSTITradeUpdateMsgDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // The helper leaves the list first, so even if Unadvise throws, the
                            // helper is no longer listed.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // count is the size before RemoveAt, so count <= 1 means the list is
                            // now empty. Example: one handler for this event and one for OnSTIDrop
                            // give count 2, and removing this one keeps the connection; removing
                            // the OnSTIDrop one later sees count 1 and releases it.
                            if (count <= 1)
                            {
                                // ReleaseComObject drops the runtime wrapper's reference; nulling
                                // both fields makes the next add run Init and look up the
                                // connection point again.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same subscription path as add_OnSTITradeUpdateMsg, but only the helper's
        /// m_OnSTIOrderUpdateMsgDelegate is assigned here.
        /// </summary>
        public void add_OnSTIOrderUpdateMsg(_ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                // If a remove on another event kind just released the connection point, Init above
                // has already run again, so Advise reaches a newly found connection point.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderUpdateMsgDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// When a handler was added twice, one call removes only the earlier of its two helpers,
        /// because the scan stops at the first match; a second call removes the other.
        /// </summary>
        public void remove_OnSTIOrderUpdateMsg(_ISTIEventsEvents_OnSTIOrderUpdateMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderUpdateMsgDelegate != null) && helper.m_OnSTIOrderUpdateMsgDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // Unadvise with this helper's own cookie ends only this subscription
                            // and leaves every other one in place.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers an OnSTIOrderRejectMsg handler. The helper is appended at the end of the
        /// shared list, so removals reach older subscriptions first.
        /// </summary>
        public void add_OnSTIOrderRejectMsg(_ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                // The cookie starts at 0 and is overwritten by Advise's out value.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderRejectMsgDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderRejectMsg handler. When nothing matches, the list and the
        /// connection point stay as they were and no COM call is made.
        /// </summary>
        public void remove_OnSTIOrderRejectMsg(_ISTIEventsEvents_OnSTIOrderRejectMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderRejectMsgDelegate != null) && helper.m_OnSTIOrderRejectMsgDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // The release happens only on the last entry across all event kinds,
                            // so removing this handler does not disconnect handlers of other
                            // events still listed.
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderConfirmMsg handler. A null handler is also advised and listed,
        /// but no remove call can find it later, because remove skips helpers whose delegate is
        /// null.
        /// </summary>
        public void add_OnSTIOrderConfirmMsg(_ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderConfirmMsgDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Matching uses value equality of delegates, so a new delegate built from the same method
        /// and target still removes the earlier subscription.
        /// </summary>
        public void remove_OnSTIOrderConfirmMsg(_ISTIEventsEvents_OnSTIOrderConfirmMsgEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderConfirmMsgDelegate != null) && helper.m_OnSTIOrderConfirmMsgDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTITradeUpdate handler. Calling it while no connection point exists,
        /// including right after the last remove, re-runs Init and starts a new empty list.
        /// </summary>
        public void add_OnSTITradeUpdate(_ISTIEventsEvents_OnSTITradeUpdateEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTITradeUpdateDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTITradeUpdate handler. After the final entry is released, the null
        /// list makes later remove calls return at once until another add.
        /// </summary>
        public void remove_OnSTITradeUpdate(_ISTIEventsEvents_OnSTITradeUpdateEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTITradeUpdateDelegate != null) && helper.m_OnSTITradeUpdateDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                // After this block both fields are null together, which the null
                                // checks in the add and remove methods rely on.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderUpdate handler. Each call costs one Advise call and one list
        /// entry, so n handlers of any kinds give n advised sinks on the same connection point.
        /// </summary>
        public void add_OnSTIOrderUpdate(_ISTIEventsEvents_OnSTIOrderUpdateEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderUpdateDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderUpdate handler by a linear scan of the shared list, so the
        /// cost grows with the number of subscriptions of every kind.
        /// </summary>
        public void remove_OnSTIOrderUpdate(_ISTIEventsEvents_OnSTIOrderUpdateEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        // The null check comes first, so Equals is never called on a missing
                        // delegate.
                        if ((helper.m_OnSTIOrderUpdateDelegate != null) && helper.m_OnSTIOrderUpdateDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderReject handler. The lock is held across the Advise call, so
        /// other threads adding or removing handlers wait until that COM call returns.
        /// </summary>
        public void add_OnSTIOrderReject(_ISTIEventsEvents_OnSTIOrderRejectEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderRejectDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderReject handler. Unadvise also runs under the lock, and if it
        /// throws, the finally still exits the lock.
        /// </summary>
        public void remove_OnSTIOrderReject(_ISTIEventsEvents_OnSTIOrderRejectEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderRejectDelegate != null) && helper.m_OnSTIOrderRejectDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderConfirm handler and creates the connection on first use.
        /// </summary>
        public void add_OnSTIOrderConfirm(_ISTIEventsEvents_OnSTIOrderConfirmEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderConfirmDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderConfirm handler. Because it returns right after the first
        /// match, at most one helper is removed per call.
        /// </summary>
        public void remove_OnSTIOrderConfirm(_ISTIEventsEvents_OnSTIOrderConfirmEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderConfirmDelegate != null) && helper.m_OnSTIOrderConfirmDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                // Example: three handlers of any kinds, removed one by one, see
                                // counts 3, 2 and 1, so only the third removal reaches this
                                // release.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIShutdown handler, which takes no arguments; the registration steps
        /// are the same as for the message events.
        /// </summary>
        public void add_OnSTIShutdown(_ISTIEventsEvents_OnSTIShutdownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIShutdownDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIShutdown handler. An add after the full release re-runs Init
        /// through the container the constructor stored.
        /// </summary>
        public void remove_OnSTIShutdown(_ISTIEventsEvents_OnSTIShutdownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIShutdownDelegate != null) && helper.m_OnSTIShutdownDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTILinkSymChange handler with its own helper and cookie, like every
        /// other add here.
        /// </summary>
        public void add_OnSTILinkSymChange(_ISTIEventsEvents_OnSTILinkSymChangeEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTILinkSymChangeDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTILinkSymChange handler; only a helper whose
        /// m_OnSTILinkSymChangeDelegate equals the argument can match.
        /// </summary>
        public void remove_OnSTILinkSymChange(_ISTIEventsEvents_OnSTILinkSymChangeEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTILinkSymChangeDelegate != null) && helper.m_OnSTILinkSymChangeDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIDrop handler; the new helper is listed only after Advise has
        /// succeeded and the cookie has been stored.
        /// </summary>
        public void add_OnSTIDrop(_ISTIEventsEvents_OnSTIDropEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIDropDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIDrop handler. If this was the only listed helper of any kind, the
        /// connection point is released as well.
        /// </summary>
        public void remove_OnSTIDrop(_ISTIEventsEvents_OnSTIDropEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIDropDelegate != null) && helper.m_OnSTIDropDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTITradeUpdateXML handler. Its helper is separate from any
        /// OnSTITradeUpdate helper, so each must be removed through its own remove method.
        /// </summary>
        public void add_OnSTITradeUpdateXML(_ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTITradeUpdateXMLDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTITradeUpdateXML handler; helpers for the non-XML trade update are
        /// skipped because their XML delegate is null.
        /// </summary>
        public void remove_OnSTITradeUpdateXML(_ISTIEventsEvents_OnSTITradeUpdateXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTITradeUpdateXMLDelegate != null) && helper.m_OnSTITradeUpdateXMLDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderUpdateXML handler through the same lock, lazy Init, Advise and
        /// list steps.
        /// </summary>
        public void add_OnSTIOrderUpdateXML(_ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderUpdateXMLDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderUpdateXML handler; the count it reads includes helpers of all
        /// fifteen kinds, not only XML ones.
        /// </summary>
        public void remove_OnSTIOrderUpdateXML(_ISTIEventsEvents_OnSTIOrderUpdateXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderUpdateXMLDelegate != null) && helper.m_OnSTIOrderUpdateXMLDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderRejectXML handler; a failure in Init or Advise propagates to the
        /// caller after the lock is released.
        /// </summary>
        public void add_OnSTIOrderRejectXML(_ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderRejectXMLDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderRejectXML handler; a call with no listed helpers returns at
        /// the null check without touching COM.
        /// </summary>
        public void remove_OnSTIOrderRejectXML(_ISTIEventsEvents_OnSTIOrderRejectXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderRejectXMLDelegate != null) && helper.m_OnSTIOrderRejectXMLDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Subscribes an OnSTIOrderConfirmXML handler, assigning only the helper's
        /// m_OnSTIOrderConfirmXMLDelegate.
        /// </summary>
        public void add_OnSTIOrderConfirmXML(_ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _ISTIEventsEvents_SinkHelper helper = new _ISTIEventsEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_OnSTIOrderConfirmXMLDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes an OnSTIOrderConfirmXML handler, removing the first matching helper and
        /// disconnecting only when it was the last one listed.
        /// </summary>
        public void remove_OnSTIOrderConfirmXML(_ISTIEventsEvents_OnSTIOrderConfirmXMLEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_aEventSinkHelpers != null)
                {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; i < count; i++)
                    {
                        _ISTIEventsEvents_SinkHelper helper = (_ISTIEventsEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                        if ((helper.m_OnSTIOrderConfirmXMLDelegate != null) && helper.m_OnSTIOrderConfirmXMLDelegate.Equals(handler))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if (count <= 1)
                            {
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only stores the container. The cast throws InvalidCastException when the object does not
        /// implement IConnectionPointContainer, and no COM call is made until the first add.
        /// </summary>
        public _ISTIEventsEvents_EventProvider(object container)
        {
            this.m_ConnectionPointContainer = (IConnectionPointContainer) container;
        }

        /// <summary>
        /// Runs Finalize directly, then tells the runtime to skip finalization so it is not run
        /// again on collection. Unlike add and remove, Dispose takes no lock.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            GC.SuppressFinalize(this);
        }
    }
}
