/*
 * Pairs a stock with a reference count that starts at 1 for the creating request and changes only
 * through Interlocked operations, so concurrent callers can share one request without a separate
 * lock.
 */
using System.Threading;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Feeds.Finance.MarketData
{
    public class MarketFeedRequest
    {
        #region Fields

        #region _count

        private long _count;

        #endregion

        #region Stock

        private IStock _Stock;

        #endregion

        #endregion

        public MarketFeedRequest(IStock stock)
        {
            _count = 1;

            Stock = stock;
        }

        

        #region Properties

        public long Count { get { return Interlocked.Read(ref _count); } }

        public IStock Stock { get { return _Stock; } private set { _Stock = value; } }

        #endregion

        public long Increment()
        {
            return Interlocked.Increment(ref _count);
        }

        /// <summary>
        /// Returns the new count, so a caller can see when it reaches 0.
        /// </summary>
        public long Decrement()
        {
            return Interlocked.Decrement(ref _count);
        }
    }
}
