using System.Collections.Generic;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Orders;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    /// <summary>
    /// One leg's entry orders on one venue: at most one resting buy and one resting sell. A move
    /// cancels the resting order and sends a new one. Whatever an entry fills, even after its
    /// cancel was sent, is exited by a smart stoploss and recorded as a SpikeArbFill.
    /// </summary>
    public class SpikeArbLegListing : IOrderEvent
    {
        /// <summary>
        /// An entry order's touch and how much of its fill has a stoploss.
        /// </summary>
        private class Entry
        {
            public double Touch;
            public uint QuantityExited;
        }

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly SpikeArbLeg _leg;
        private readonly SpikeArbStockListing _listing;
        private readonly string _logId;
        private readonly object _lock = new object();
        private readonly Dictionary<Order, Entry> _entries = new Dictionary<Order, Entry>();
        private SpikeArbStock.ExitPercentages _exits;
        private Order _orderBuy;
        private Order _orderSell;

        public SpikeArbLegListing(SpikeArbLeg leg, SpikeArbStockListing listing)
        {
            _leg = leg;
            _listing = listing;
            _exits = leg.Manager.Exits;
            _logId = leg.Manager.Stock + "|" + leg.Collar + "|" + listing.Listing?.Exchange;
        }

        #region Properties
        /// <summary>
        /// The stock is listed on this venue and the venue is switched on.
        /// </summary>
        public bool IsLegEnabled { get { return _leg.Manager.GetListing(_listing) != null && _listing.IsEnabled; } }

        /// <summary>
        /// The venue's switch.
        /// </summary>
        public bool IsEnabled { get { return _listing.IsEnabled; } }

        public bool IsActiveOrderEntryBuy { get { return _orderBuy != null; } }

        public bool IsActiveOrderEntrySell { get { return _orderSell != null; } }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Places the buy, or moves the resting one, to price rounded to the listing's tick.
        /// </summary>
        internal void AddOrUpdateBuy(double touch, double price, uint quantity)
        {
            lock (_lock)
            {
                CancelBuyCollar();
                _orderBuy = Enter(true, touch, price, quantity);
            }
        }

        internal void AddOrUpdateSell(double touch, double price, uint quantity)
        {
            lock (_lock)
            {
                CancelSellCollar();
                _orderSell = Enter(false, touch, price, quantity);
            }
        }

        internal void CancelBuyCollar()
        {
            lock (_lock)
            {
                Cancel(_orderBuy);
                _orderBuy = null;
            }
        }

        internal void CancelSellCollar()
        {
            lock (_lock)
            {
                Cancel(_orderSell);
                _orderSell = null;
            }
        }

        internal void ChangeExits(SpikeArbStock.ExitPercentages value)
        {
            lock (_lock) { _exits = value; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the order sent, or null when the feed refuses it or answers it at once.
        /// </summary>
        private Order Enter(bool isBuy, double touch, double price, uint quantity)
        {
            StockListing listing = _leg.Manager.GetListing(_listing);
            var order = new Order(null, listing, isBuy, listing.TickSize.Round(price), quantity, Order.OrderType.Limit, Order.TimeInForce.Day);
            _entries[order] = new Entry { Touch = touch };
            string message;
            if (_leg.Manager.Manager.TradingFeed.TrySubmitOrder(order, this, out message))
                return _entries.ContainsKey(order) ? order : null;

            Log.Error("{0}|Enter TrySubmitOrder refused Order({1}) Message({2})", _logId, order, message);
            _entries.Remove(order);
            return null;
        }

        private void Cancel(Order order)
        {
            string message;
            if (order != null && !_leg.Manager.Manager.TradingFeed.TryCancelOrder(order, out message))
                Log.Warn("{0}|Cancel TryCancelOrder refused Order({1}) Message({2})", _logId, order, message);
        }

        /// <summary>
        /// The stoploss guards the filled quantity from the fill price: for a buy filled at 99 off
        /// a bid of 100, exits of 100 and 100 give a target of 100 and a stop of 98.
        /// </summary>
        private void Exit(Order order, double touch, uint quantity)
        {
            double price = (double)order.PriceAverage;
            double gap = touch - price;
            double target = price + gap * _exits.Target / 100;
            double stop = price - gap * _exits.Stop / 100;
            SpikeArbStock stock = _leg.Manager;
            var fill = new SpikeArbFill(stock.View, order.Listing, _leg.Collar, order.IsBuy, touch, price, quantity, target, stop);
            Log.Info("{0}|Exit {1} filled {2}@{3}, stoploss target {4} stop {5}", _logId, order.IsBuy ? "Buy" : "Sell", quantity, price, target, stop);
            stock.Manager.SmartStoploss.CreateSmartStoploss(stock, fill, order.Account, order.Listing, order.IsBuy, target, stop, quantity);
            stock.View.AddPosition(order.IsBuy ? quantity : -(long)quantity);
            stock.Manager.AddFill(fill);
        }
        #endregion

        #region IOrderEvent implementation
        public void OrderUpdate(Order order, Order.Status state)
        {
            Log.Debug("{0}|OrderUpdate received order in state {1} Order({2})", _logId, state, order);
            lock (_lock)
            {
                Entry entry;
                if (!_entries.TryGetValue(order, out entry))
                    return;

                if (order.QuantityFilled > entry.QuantityExited)
                {
                    Exit(order, entry.Touch, order.QuantityFilled - entry.QuantityExited);
                    entry.QuantityExited = order.QuantityFilled;
                }

                switch (state)
                {
                    case Order.Status.Filled:
                    case Order.Status.Canceled:
                    case Order.Status.Expired:
                    case Order.Status.Stopped:
                    case Order.Status.Rejected:
                        _entries.Remove(order);
                        if (_orderBuy == order) _orderBuy = null;
                        if (_orderSell == order) _orderSell = null;
                        break;
                }
            }
        }
        #endregion
    }
}
