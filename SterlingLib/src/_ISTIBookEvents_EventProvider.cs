/*
 * Connects .NET handlers for book events to one COM connection point. The constructor keeps the
 * object as an IConnectionPointContainer, and the first add_ call runs Init, which finds the
 * connection point and starts an empty sink list. Each add_ call wraps its handler in a new
 * _ISTIBookEvents_SinkHelper, registers it with Advise and stores the returned cookie on it. Each
 * remove_ call unadvises the first sink that holds an equal delegate. When the last sink goes, the
 * connection point is released and both fields are cleared, so a later add_ starts over through
 * Init; all adds and removes lock on the instance.
 */
namespace SterlingLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;

    sealed internal partial class _ISTIBookEvents_EventProvider : _ISTIBookEvents_Event, IDisposable
    {
        /// <summary>
        /// A container that does not implement IConnectionPointContainer throws
        /// InvalidCastException here. No COM connection is made until the first handler is added.
        /// </summary>
        public _ISTIBookEvents_EventProvider(Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs only from an add_ method, under its lock, while m_ConnectionPoint is null. The
        /// interface id is built from the 16-byte array and passed by ref to FindConnectionPoint. A
        /// failing lookup throws before either field is set, so the next add_ tries again.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid riid = new Guid
            (new byte[] {
                  (byte)137
                , (byte)67
                , (byte)180
                , (byte)157
                , (byte)140
                , (byte)236
                , (byte)233
                , (byte)77
                , (byte)189
                , (byte)82
                , (byte)132
                , (byte)60
                , (byte)51
                , (byte)214
                , (byte)116
                , (byte)132
            });
            m_ConnectionPointContainer.FindConnectionPoint(ref riid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // A new, empty list goes with each connection point that is found; the previous list
            // was cleared together with the old connection point.
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_OnSTIBookUpdate(_ISTIBookEvents_OnSTIBookUpdateEventHandler h)
        {
            // Locking on the instance keeps the lazy Init and the list updates from racing with
            // another add_ or remove_ on the same provider.
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                // Each handler gets its own sink and its own Advise, so adding the same handler
                // twice gives two sinks and two callbacks per event. The sink's other delegate
                // slots stay null and ignore their events.
                _ISTIBookEvents_SinkHelper sinkHelper = new _ISTIBookEvents_SinkHelper();
                int cookie = 0;
                // If Advise throws, the sink is not yet in the list, so the list still matches the
                // live subscriptions.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                // The cookie is stored on the sink because Unadvise needs it later to cancel
                // exactly this subscription.
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIBookUpdateDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes at most one registration per call: the first sink whose OnSTIBookUpdate slot
        /// equals h by delegate equality (same method and target). It does nothing if no handler
        /// was ever added, if all have been removed, or if none matches.
        /// </summary>
        public void remove_OnSTIBookUpdate(_ISTIBookEvents_OnSTIBookUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    // eventCount is the size before removal, and the loop breaks right after
                    // RemoveAt. Example: with sinks [A, B], removing A sees eventCount 2,
                    // unadvises A and keeps the connection point; removing B then sees eventCount
                    // 1 and releases it.
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIBookEvents_SinkHelper sinkHelper = (_ISTIBookEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIBookUpdateDelegate != null && sinkHelper.m_OnSTIBookUpdateDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // A count of one before removal means the list is now empty. The COM
                            // reference is released and both fields are nulled, so the next add_
                            // runs Init again.
                            if (eventCount == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);

                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as add_OnSTIBookUpdate, but the handler goes into the sink's OnSTIShutdown
        /// slot, so this sink reacts only to that event.
        /// </summary>
        public void add_OnSTIShutdown(_ISTIBookEvents_OnSTIShutdownEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIBookEvents_SinkHelper sinkHelper = new _ISTIBookEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIShutdownDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Checks only the OnSTIShutdown slot; sinks added for other events have that slot null and
        /// are skipped before Equals is called.
        /// </summary>
        public void remove_OnSTIShutdown(_ISTIBookEvents_OnSTIShutdownEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIBookEvents_SinkHelper sinkHelper = (_ISTIBookEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIShutdownDelegate != null && sinkHelper.m_OnSTIShutdownDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (eventCount == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);

                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores h in the OnSTIBookUpdateXML slot of a new sink, which is advised with its own
        /// cookie.
        /// </summary>
        public void add_OnSTIBookUpdateXML(_ISTIBookEvents_OnSTIBookUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIBookEvents_SinkHelper sinkHelper = new _ISTIBookEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIBookUpdateXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// The count covers sinks of every event kind, so removing the last one of any kind
        /// releases the single connection point they all share.
        /// </summary>
        public void remove_OnSTIBookUpdateXML(_ISTIBookEvents_OnSTIBookUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIBookEvents_SinkHelper sinkHelper = (_ISTIBookEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIBookUpdateXMLDelegate != null && sinkHelper.m_OnSTIBookUpdateXMLDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (eventCount == 1)
                            {
                                Marshal.ReleaseComObject(m_ConnectionPoint);

                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set once by the constructor and kept for the provider's lifetime; Init queries it again
        /// each time the connection point has been released.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Every sink currently advised, across all three event kinds. It is null before the first
        /// add_ and after the last remove_.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until Init succeeds and again after the last remove_; add_ tests it to decide
        /// whether to run Init.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        #region IDisposable Members
        /// <summary>
        /// Calls Finalize through reflection on this instance, which reaches the most-derived
        /// override because Finalize is virtual. It then suppresses finalization so the garbage
        /// collector does not run it a second time.
        /// </summary>
        public void Dispose()
        {
            typeof(Object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
