// Stand-in for the Sterling Trader terminal: the connection point of its API objects that send
// events (STIQuote, STIEvents). There is no COM here, so the interop's event providers find it
// and advise their sinks on it as a plain managed object.
namespace SterlingLib
{
    using System;
    using System.Collections.Concurrent;
    using System.Runtime.InteropServices.ComTypes;
    using System.Threading;

    /// <summary>
    /// An API object's one connection point, for the outgoing interface T. The terminal raises
    /// events by calling every sink advised on it.
    /// </summary>
    public abstract class EventSource<T> : IConnectionPointContainer, IConnectionPoint where T : class
    {
        /// <summary>
        /// Every source with a sink advised: the clients a terminal-wide event goes to.
        /// </summary>
        private static readonly ConcurrentDictionary<EventSource<T>, Byte> _connected = new ConcurrentDictionary<EventSource<T>, Byte>();

        private readonly ConcurrentDictionary<Int32, T> _sinks = new ConcurrentDictionary<Int32, T>();
        private Int32 _lastCookie;

        internal static void RaiseAll(Action<T> call)
        {
            foreach (EventSource<T> source in _connected.Keys)
            {
                source.Raise(call);
            }
        }

        internal void Raise(Action<T> call)
        {
            foreach (T sink in _sinks.Values)
            {
                call(sink);
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(T).GUID)
            {
                throw new ArgumentException("No connection point for " + riid);
            }

            ppCP = this;
        }

        public void Advise(Object pUnkSink, out Int32 pdwCookie)
        {
            pdwCookie = Interlocked.Increment(ref _lastCookie);
            _sinks[pdwCookie] = (T)pUnkSink;
            _connected[this] = 0;
        }

        public void Unadvise(Int32 dwCookie)
        {
            _sinks.TryRemove(dwCookie, out _);
            if (_sinks.IsEmpty)
            {
                _connected.TryRemove(this, out _);
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(T).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = this;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotSupportedException();
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotSupportedException();
        }
    }
}
