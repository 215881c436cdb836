using System;
using System.Collections.Generic;
using System.Linq;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Structure.Finance.Prices
{
    /// <summary>
    /// The resting orders of one stock by reference, with the shares at each price on each side.
    /// Keeps its StockWatch's Bid and Ask at the best level and its Last at the latest execution.
    /// Not thread safe: one feed thread drives it.
    /// </summary>
    public class OrderBook
    {
        #region RestingOrder
        private class RestingOrder
        {
            public bool IsBuy;
            public double Price;
            public ulong Shares;
        }
        #endregion

        #region Fields

        private readonly StockWatch _watch;
        private readonly Dictionary<string, RestingOrder> _orders = new Dictionary<string, RestingOrder>();
        // Price -> shares; bids highest first, asks lowest first, so the first level is the best.
        private readonly SortedDictionary<double, ulong> _bids = new SortedDictionary<double, ulong>(Comparer<double>.Create((a, b) => b.CompareTo(a)));
        private readonly SortedDictionary<double, ulong> _asks = new SortedDictionary<double, ulong>();

        #endregion
        #region Constructors

        public OrderBook(StockWatch watch)
        {
            _watch = watch;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Adds a resting order. Returns whether the best level of its side changed; best is that
        /// side's best price and total shares.
        /// </summary>
        public bool OrderAdd(string orderReference, bool isBuy, double price, ulong shares, DateTime timeStamp, out PriceVolume best)
        {
            _orders[orderReference] = new RestingOrder { IsBuy = isBuy, Price = price, Shares = shares };
            var levels = isBuy ? _bids : _asks;
            ulong levelShares;
            levels.TryGetValue(price, out levelShares);
            levels[price] = levelShares + shares;
            return UpdateBest(isBuy, timeStamp, out best);
        }

        /// <summary>
        /// Executes shares of a resting order at its price: last is the execution. Returns whether
        /// the best level of the order's side changed; orderEnded when no shares are left. An
        /// unknown reference changes nothing and gives null prices.
        /// </summary>
        public bool OrderExecution(string orderReference, ulong shares, DateTime timeStamp, out PriceVolume last, out PriceVolume best, out bool orderEnded)
        {
            RestingOrder order;
            last = null;
            if (!_orders.TryGetValue(orderReference, out order))
            {
                best = null;
                orderEnded = true;
                return false;
            }
            _watch.Last.Update(order.Price, shares, timeStamp);
            last = _watch.Last;
            return Reduce(orderReference, order, shares, timeStamp, out best, out orderEnded);
        }

        /// <summary>
        /// Cancels shares of a resting order, with the same results as OrderExecution.
        /// </summary>
        public bool OrderCancel(string orderReference, ulong shares, DateTime timeStamp, out PriceVolume best, out bool orderEnded)
        {
            RestingOrder order;
            if (!_orders.TryGetValue(orderReference, out order))
            {
                best = null;
                orderEnded = true;
                return false;
            }
            return Reduce(orderReference, order, shares, timeStamp, out best, out orderEnded);
        }

        private bool Reduce(string orderReference, RestingOrder order, ulong shares, DateTime timeStamp, out PriceVolume best, out bool orderEnded)
        {
            var levels = order.IsBuy ? _bids : _asks;
            order.Shares -= shares;
            levels[order.Price] -= shares;
            if (levels[order.Price] == 0)
            {
                levels.Remove(order.Price);
            }
            orderEnded = order.Shares == 0;
            if (orderEnded)
            {
                _orders.Remove(orderReference);
            }
            return UpdateBest(order.IsBuy, timeStamp, out best);
        }

        /// <summary>
        /// Sets the side's best from its first level (0 for 0 when the side is empty) and says whether
        /// its price or shares changed.
        /// </summary>
        private bool UpdateBest(bool isBuy, DateTime timeStamp, out PriceVolume best)
        {
            var top = (isBuy ? _bids : _asks).FirstOrDefault();
            best = isBuy ? _watch.Bid : _watch.Ask;
            if (best.Price == top.Key && best.Volume == top.Value)
            {
                return false;
            }
            best.Update(top.Key, top.Value, timeStamp);
            return true;
        }

        #endregion
    }
}
