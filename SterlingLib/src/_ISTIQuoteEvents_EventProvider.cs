/*
 * Connects .NET handlers for eleven quote-side events to one COM connection point of the
 * constructor's object. Init fetches the connection point lazily on the first add_ call, and every
 * event kind shares it. Each add_ advises a new _ISTIQuoteEvents_SinkHelper carrying only its own
 * handler and records the cookie. Each remove_ unadvises the first sink whose matching slot equals
 * the handler. The sink list and the connection point are cleared together when the last sink of
 * any kind is removed and rebuilt by the next add_, all under a lock on the instance.
 */
namespace SterlingLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;

    sealed internal partial class _ISTIQuoteEvents_EventProvider : _ISTIQuoteEvents_Event, IDisposable
    {
        /// <summary>
        /// Only casts and stores the container, so a wrong type throws InvalidCastException here;
        /// the COM lookup waits for the first add_.
        /// </summary>
        public _ISTIQuoteEvents_EventProvider(Object container)
        {
            m_ConnectionPointContainer = (IConnectionPointContainer)container;
        }

        /// <summary>
        /// Runs inside an add_ lock when m_ConnectionPoint is null. It asks the container for the
        /// connection point whose interface id is built from the 16-byte array. If the lookup
        /// throws, both fields stay as they were and a later add_ retries.
        /// </summary>
        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            Guid riid = new Guid
            (new byte[] {
                  (byte)31
                , (byte)1
                , (byte)130
                , (byte)116
                , (byte)20
                , (byte)116
                , (byte)11
                , (byte)70
                , (byte)146
                , (byte)168
                , (byte)105
                , (byte)63
                , (byte)31
                , (byte)219
                , (byte)140
                , (byte)39
            });
            m_ConnectionPointContainer.FindConnectionPoint(ref riid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // A fresh list goes with each newly found connection point, so cookies from an earlier
            // connection are never unadvised against this one.
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_OnSTIQuoteUpdate(_ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler h)
        {
            // The lock spans Init, Advise and the list update, so two concurrent first
            // subscriptions cannot both run Init or lose a sink.
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                // One sink per subscription: only m_OnSTIQuoteUpdateDelegate is set, so this sink
                // ignores every other event raised on it.
                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                // Advise runs before the sink joins the list, so if it throws, nothing is
                // recorded.
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                // This cookie is what identifies the subscription to Unadvise in the matching
                // remove_ call.
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteUpdateDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes the first sink whose quote-update slot equals h by delegate equality (same
        /// method and target), so a handler added twice needs two remove_ calls. Nothing happens
        /// when the list is null or nothing matches.
        /// </summary>
        public void remove_OnSTIQuoteUpdate(_ISTIQuoteEvents_OnSTIQuoteUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    // The count is taken before removal. The loop breaks right after RemoveAt, so
                    // the indexes that shift after the removal are never read.
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteUpdateDelegate != null && sinkHelper.m_OnSTIQuoteUpdateDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // Example: with three sinks of mixed kinds, a removal sees eventCount
                            // 3 and the connection point stays. Only a removal that starts from a
                            // single sink releases the COM reference and resets both fields for
                            // the next Init.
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
        /// Subscribes h to OnSTIQuoteSnap through its own sink and cookie; Init runs first only if
        /// no connection point is held.
        /// </summary>
        public void add_OnSTIQuoteSnap(_ISTIQuoteEvents_OnSTIQuoteSnapEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteSnapDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Looks only at the OnSTIQuoteSnap slot. Sinks added for other events have it null and are
        /// skipped by the null check before Equals.
        /// </summary>
        public void remove_OnSTIQuoteSnap(_ISTIQuoteEvents_OnSTIQuoteSnapEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteSnapDelegate != null && sinkHelper.m_OnSTIQuoteSnapDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            // Unadvise takes the cookie that Advise returned in the matching add_
                            // call.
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
        /// Shutdown handlers are registered like any other event, each on its own sink. Several can
        /// be active at once, and each receives its own callback through the connection point.
        /// </summary>
        public void add_OnSTIShutdown(_ISTIQuoteEvents_OnSTIShutdownEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIShutdownDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Matches on the OnSTIShutdown slot only. Removing a shutdown handler can still release
        /// the connection point if it was the last sink of any kind.
        /// </summary>
        public void remove_OnSTIShutdown(_ISTIQuoteEvents_OnSTIShutdownEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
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
        /// Stores h in the OnSTIQuoteRqst slot of a new sink and keeps the Advise cookie on that
        /// sink.
        /// </summary>
        public void add_OnSTIQuoteRqst(_ISTIQuoteEvents_OnSTIQuoteRqstEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteRqstDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same search as the other remove_ methods, keyed on the OnSTIQuoteRqst slot.
        /// </summary>
        public void remove_OnSTIQuoteRqst(_ISTIQuoteEvents_OnSTIQuoteRqstEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteRqstDelegate != null && sinkHelper.m_OnSTIQuoteRqstDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // An eventCount of 1 means this was the only sink left, whatever its
                            // kind.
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
        /// Registers h for OnSTIGreeksUpdate. The first add_ on a new or emptied provider runs Init
        /// before Advise.
        /// </summary>
        public void add_OnSTIGreeksUpdate(_ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIGreeksUpdateDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes one OnSTIGreeksUpdate registration equal to h; every other sink keeps its
        /// subscription and cookie.
        /// </summary>
        public void remove_OnSTIGreeksUpdate(_ISTIQuoteEvents_OnSTIGreeksUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIGreeksUpdateDelegate != null && sinkHelper.m_OnSTIGreeksUpdateDelegate.Equals(h))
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
        /// Registers h for OnSTINewsUpdate with its own sink. The list grows by one per call even
        /// if h is already present.
        /// </summary>
        public void add_OnSTINewsUpdate(_ISTIQuoteEvents_OnSTINewsUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTINewsUpdateDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes the first matching OnSTINewsUpdate sink. If none matches, the list and the
        /// connection point are left unchanged.
        /// </summary>
        public void remove_OnSTINewsUpdate(_ISTIQuoteEvents_OnSTINewsUpdateEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTINewsUpdateDelegate != null && sinkHelper.m_OnSTINewsUpdateDelegate.Equals(h))
                        {
                            m_aEventSinkHelpers.RemoveAt(index);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (eventCount == 1)
                            {
                                // Releases this provider's reference once no sink needs the
                                // connection point. The field is nulled right after so the
                                // released object is not used again.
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
        /// h goes in the OnSTIQuoteUpdateXML slot, separate from the OnSTIQuoteUpdate slot, so the
        /// two can be subscribed independently.
        /// </summary>
        public void add_OnSTIQuoteUpdateXML(_ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteUpdateXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes one OnSTIQuoteUpdateXML registration; sinks holding a plain OnSTIQuoteUpdate
        /// handler are never matched here.
        /// </summary>
        public void remove_OnSTIQuoteUpdateXML(_ISTIQuoteEvents_OnSTIQuoteUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteUpdateXMLDelegate != null && sinkHelper.m_OnSTIQuoteUpdateXMLDelegate.Equals(h))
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
        /// Registers h for OnSTIQuoteSnapXML on a new sink, under the instance lock.
        /// </summary>
        public void add_OnSTIQuoteSnapXML(_ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteSnapXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Keyed on the OnSTIQuoteSnapXML slot. The first equal delegate in insertion order is the
        /// one removed.
        /// </summary>
        public void remove_OnSTIQuoteSnapXML(_ISTIQuoteEvents_OnSTIQuoteSnapXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteSnapXMLDelegate != null && sinkHelper.m_OnSTIQuoteSnapXMLDelegate.Equals(h))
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
        /// Registers h for OnSTIQuoteRqstXML, and the new sink is appended at the end of the list.
        /// </summary>
        public void add_OnSTIQuoteRqstXML(_ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIQuoteRqstXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Same removal rules, keyed on OnSTIQuoteRqstXML: first match only, then Unadvise, then a
        /// release if it was the last sink.
        /// </summary>
        public void remove_OnSTIQuoteRqstXML(_ISTIQuoteEvents_OnSTIQuoteRqstXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIQuoteRqstXMLDelegate != null && sinkHelper.m_OnSTIQuoteRqstXMLDelegate.Equals(h))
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
        /// Registers h for OnSTIGreeksUpdateXML with its own Advise cookie.
        /// </summary>
        public void add_OnSTIGreeksUpdateXML(_ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTIGreeksUpdateXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes the first OnSTIGreeksUpdateXML sink equal to h, if any.
        /// </summary>
        public void remove_OnSTIGreeksUpdateXML(_ISTIQuoteEvents_OnSTIGreeksUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTIGreeksUpdateXMLDelegate != null && sinkHelper.m_OnSTIGreeksUpdateXMLDelegate.Equals(h))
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
        /// Registers h for OnSTINewsUpdateXML. As with every add_, an exception from Init or Advise
        /// reaches the caller, and the lock is released on the way out.
        /// </summary>
        public void add_OnSTINewsUpdateXML(_ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_ConnectionPoint == null)
                    Init();

                _ISTIQuoteEvents_SinkHelper sinkHelper = new _ISTIQuoteEvents_SinkHelper();
                int cookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out cookie);

                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSTINewsUpdateXMLDelegate = h;

                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes the first OnSTINewsUpdateXML sink equal to h. A null h matches nothing, because
        /// Equals with a null argument returns false for a delegate.
        /// </summary>
        public void remove_OnSTINewsUpdateXML(_ISTIQuoteEvents_OnSTINewsUpdateXMLEventHandler h)
        {
            lock(this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    int eventCount = m_aEventSinkHelpers.Count;
                    for (int index = 0 ; index < eventCount ; index++)
                    {
                        _ISTIQuoteEvents_SinkHelper sinkHelper = (_ISTIQuoteEvents_SinkHelper)m_aEventSinkHelpers[index];
                        if (sinkHelper.m_OnSTINewsUpdateXMLDelegate != null && sinkHelper.m_OnSTINewsUpdateXMLDelegate.Equals(h))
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
        /// Set once by the constructor; Init queries it again whenever the connection point has
        /// been released.
        /// </summary>
        private IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Every advised sink across all eleven event kinds; null before the first add_ and after
        /// the last remove_.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until Init succeeds and again after the last remove_; each add_ tests it to decide
        /// whether Init must run.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
        #region IDisposable Members
        /// <summary>
        /// Calls Finalize through reflection on this instance, which reaches the most-derived
        /// override because Finalize is virtual, then suppresses finalization so it does not run
        /// again.
        /// </summary>
        public void Dispose()
        {
            typeof(Object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
