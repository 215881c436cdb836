using System;
using System.Collections.Concurrent;
using System.Threading;
using Belrarix.Feeds.Finance.Bats.PitchClient.Messages;

namespace Belrarix.Feeds.Finance.Bats.PitchClient
{
    /// <summary>
    /// Queues PITCH lines and parses them in order on one consumer thread, handing each message to
    /// the handler. The messages share one instance per type, so they are handled one at a time.
    /// </summary>
    public class BatsPitchClient : IDisposable
    {
        #region Fields

        private readonly IBatsMessageHandler _handler;
        private readonly BlockingCollection<string> _lines = new BlockingCollection<string>();
        private int _count;

        #endregion
        #region Constructors

        public BatsPitchClient(IBatsMessageHandler handler)
        {
            _handler = handler;
            new Thread(Consume) { IsBackground = true, Name = "BatsPitchClient" }.Start();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Lines enqueued and not yet handled.
        /// </summary>
        public int Count { get { return Volatile.Read(ref _count); } }

        #endregion
        #region Methods

        public void EnqueueMessage(string line)
        {
            Interlocked.Increment(ref _count);
            _lines.Add(line);
        }

        /// <summary>
        /// Takes no more lines; the consumer ends once those already queued are handled.
        /// </summary>
        public void Dispose()
        {
            _lines.CompleteAdding();
        }

        private void Consume()
        {
            foreach (string line in _lines.GetConsumingEnumerable())
            {
                string inbound = line;
                IMessage message = null;
                if (BatsMessageParser.TryParseMessage(ref inbound, ref message))
                {
                    _handler.ProcessMessage(message);
                }
                else
                {
                    _handler.MessageFailure(message);
                }
                Interlocked.Decrement(ref _count);
            }
        }

        #endregion
    }
}
