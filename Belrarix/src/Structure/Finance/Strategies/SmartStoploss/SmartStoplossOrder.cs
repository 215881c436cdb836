using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.SmartStoploss
{
    /// <summary>
    /// Guards an open position on the stock's listing. IsBuy is the side of the position: a long
    /// one is watched on bids, a short one on asks, both on last trades. The first price at the
    /// stop or the target exits the whole quantity with one market order through the manager's
    /// trading feed.
    /// </summary>
    public class SmartStoplossOrder : IOrderEvent
    {
        private static long _orderIdCounter;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private readonly string _orderId;
        private readonly SmartStoplossStock _stock;
        private readonly string _account;
        private readonly bool _isBuy;
        private readonly double _priceTarget;
        private readonly double _priceStop;
        private readonly uint _quantity;
        private bool _isProfitActive = true;
        private Order _exitOrder;

        public SmartStoplossOrder(SmartStoplossStock stock, Strategy strategy, string account, bool isBuy, double priceTarget, double priceStop, uint quantity)
        {
            _orderId = Interlocked.Increment(ref _orderIdCounter) + "|" + strategy.Id + "|" + stock.Stock;
            _stock = stock;
            _account = account;
            _isBuy = isBuy;
            _priceTarget = priceTarget;
            _priceStop = priceStop;
            _quantity = quantity;
        }

        #region Properties

        /// <summary>
        /// True while the position is open and prices are watched; false once the exit order is
        /// sent.
        /// </summary>
        public bool IsProfitActive { get { return _isProfitActive; } }

        /// <summary>
        /// True for a long position, which the exit sells.
        /// </summary>
        public bool IsBuy { get { return _isBuy; } }

        /// <summary>
        /// The exit order, null until a price reaches the stop or the target.
        /// </summary>
        public Order ExitOrder { get { return _exitOrder; } }

        #endregion

        #region Price events

        public void OnPriceBid(PriceVolume bid)
        {
            CheckPrice(bid.Price);
        }

        public void OnPriceAsk(PriceVolume ask)
        {
            CheckPrice(ask.Price);
        }

        public void OnPriceLast(PriceVolume last)
        {
            CheckPrice(last.Price);
        }

        /// <summary>
        /// The phase does not change the stop or the target.
        /// </summary>
        public void OnPhaseChange()
        {
            Log.Info("{0}|OnPhaseChange listing phase is {1}", _orderId, _stock.Stock.Phase);
        }

        #endregion

        /// <summary>
        /// Runs under the stock's lock, which serialises the price events. A long position stops
        /// out on a fall to the stop and takes profit on a rise to the target; a short one the
        /// other way round. A price of 0 is no price.
        /// </summary>
        private void CheckPrice(double price)
        {
            bool isReached = _isBuy ? (price <= _priceStop || price >= _priceTarget) : (price >= _priceStop || price <= _priceTarget);
            if (price == 0 || !isReached || !_isProfitActive)
                return;

            _isProfitActive = false;
            _exitOrder = new Order(_account, _stock.Stock, !_isBuy, (decimal)price, _quantity, Order.OrderType.Market, Order.TimeInForce.Day);
            Log.Info("{0}|CheckPrice price {1} reached, exiting with Order({2})", _orderId, price, _exitOrder);
            // The feed may answer on the sending thread, and the answer takes the stock's lock,
            // which the thread calling here holds, so the order goes out from the thread pool.
            ThreadPool.QueueUserWorkItem(SubmitExit);
        }

        private void SubmitExit(object state)
        {
            string message;
            if (_stock.Manager.TradingFeed.TrySubmitOrder(_exitOrder, this, out message))
                return;

            Log.Error("{0}|SubmitExit TrySubmitOrder refused Order({1}) Message({2})", _orderId, _exitOrder, message);
            _exitOrder.Text = message;
            OrderUpdate(_exitOrder, Order.Status.Rejected);
        }

        #region IOrderEvent implementation

        /// <summary>
        /// Fills are reported as they come; any final state of the exit order completes the
        /// stoploss, and its callback reads what was filled from ExitOrder.
        /// </summary>
        public void OrderUpdate(Order order, Order.Status state)
        {
            Log.Debug("{0}|OrderUpdate received order in state {1} Order({2})", _orderId, state, order);
            switch (state)
            {
                case Order.Status.FilledPartial:
                    _stock.OrderFill(this);
                    break;
                case Order.Status.Filled:
                    _stock.OrderFill(this);
                    _stock.CompletedOrder(this);
                    break;
                case Order.Status.Canceled:
                case Order.Status.Expired:
                case Order.Status.Stopped:
                case Order.Status.Rejected:
                    _stock.CompletedOrder(this);
                    break;
            }
        }

        #endregion
    }
}
