/*
 * Works a required quantity into fills by sending limit orders across a security's listings. It
 * tries the listings in priority order, and on each full pass it moves the price one tick further
 * toward the market. Start runs the first round. After that, each order update records fills,
 * cancels a live order as soon as it is acknowledged, and starts the next round until nothing
 * remains. Success, or failure after too many rejections or when no non-zero price can be found,
 * is reported to the callback. One reentrant lock serializes the submit path and the update path,
 * and the update path calls GoFill while holding it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.FractionPrototype;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.MarketFiller
{
    public class MarketFillOrder : IOrderEvent
    {
        /// <summary>
        /// Submit rejections, order rejections and cancel failures share this one counter; the
        /// sixth of any mix fails the order, and no order is sent after that.
        /// </summary>
        private const int MAX_RETRIES = 6;

        /// <summary>
        /// Shared by all instances and advanced atomically, so each instance gets a distinct
        /// numeric prefix within the process.
        /// </summary>
        private static long _orderIdCounter = 0;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private readonly object _lock = new object();

        /// <summary>
        /// Used only as the prefix of log lines.
        /// </summary>
        private readonly string _orderId;
        private ITradingFeedAdaptor _tradingFeed;
        private readonly IMarketFillerCallback _callback;
        private readonly StockSecurity _security;
        private readonly string _account;
        private readonly bool _isBuy;
        private readonly uint _quantityRequired;
        private readonly Order.TimeInForce _orderTimeInForce;
        
        private bool _isStarted;
        /// <summary>
        /// Counts down from the required quantity as fills arrive; QuantityFilled is derived from
        /// it.
        /// </summary>
        private uint _quantityRemaining;
        /// <summary>
        /// Quantity-weighted average price of all fills so far; it stays zero until the first fill,
        /// and RegisterFill uses that zero to recognise the first fill.
        /// </summary>
        private double _averagePrice;
        private int _retriesCount;

        private List<StockListing> _listings;
        /// <summary>
        /// Index of the next listing to try; when it reaches the listing count, GoFill wraps it to
        /// zero and raises the restart count.
        /// </summary>
        private int _listingIndex;
        /// <summary>
        /// Number of completed passes over the listings, which is also the number of ticks added to
        /// a buy price or taken from a sell price.
        /// </summary>
        private int _indexRestartCount;
        /// <summary>
        /// Zero means no start price was given, so GoFill derives one from the book before the
        /// first submission.
        /// </summary>
        private decimal _priceStart;

        private Order _order;
        /// <summary>
        /// Set once a cancel has been sent for the live order, so later acknowledgements of that
        /// order do not send another cancel.
        /// </summary>
        private bool _isCancelPending;

        public MarketFillOrder(ITradingFeedAdaptor tradingFeed, IMarketFillerCallback callback, StockSecurity security, string account, bool isBuy, double startPrice, uint quantity, Order.TimeInForce orderTimeInForce)
        {
            // Example: the third instance created, for a callback whose Id is 7, gets "3|7|"
            // followed by the security's string form.
            _orderId = Interlocked.Increment(ref _orderIdCounter) + "|" + callback.Id + "|" + security;
            _priceStart = (decimal)startPrice;
            _tradingFeed = tradingFeed;
            _callback = callback;
            _security = security;
            _isBuy = isBuy;
            _quantityRequired = quantity;
            _quantityRemaining = quantity;
            _account = account;
            _orderTimeInForce = orderTimeInForce;

            
            // Listings are sorted by ascending Priority, so the lowest Priority value is tried
            // first.
            _listings = new List<StockListing>(security.Listings.Values.OrderBy(a => a.Priority));
            Debug.Assert(_listings.Count > 0, "No listings for this listing???");

            if (Log.IsInfoEnabled)
                Log.Info("{0}|Creating market fill order {1} {2} for {3} in {4} limit mode starting price at {5}", 
                  _orderId, isBuy ? "buying" : "selling", quantity, callback.Id, orderTimeInForce, startPrice);
        }



        #region Properties

        public uint Quantity
        {
            get { return _quantityRequired; }
        }

        public uint QuantityFilled
        {
            get { return _quantityRequired - _quantityRemaining; }
        }

        public double AveragePrice
        {
            get { return _averagePrice; }
        }

        public DateTime TimeStamp { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Repeat calls do nothing; the flag is set only after GoFill returns.
        /// </summary>
        public void Start()
        {
            if (!_isStarted)
            {
                GoFill();
                _isStarted = true;
            }
        }
        #endregion
        #region Private Methods

        private void GoFill()
        {
            lock (_lock)
            {
                // Loop exits on the first accepted submission; further rounds are driven by
                // OrderUpdate calling back in, until the order fails.
                while (_quantityRemaining != 0 && _retriesCount < MAX_RETRIES)
                {
                    // Example: with three listings, attempts go to indexes 0, 1 and 2 at the start
                    // price, then wrap to 0 with the restart count at 1, one tick further toward
                    // the market.
                    if (_listingIndex == _listings.Count)
                    {
                        _indexRestartCount++;
                        _listingIndex = 0;
                        if (Log.IsErrorEnabled)
                            Log.Error("{0}|GoFill Increasing tick multiplier to {1}", _orderId, _indexRestartCount);
                    }

                    // The start price is resolved only while it is zero; after that it stays fixed
                    // and only the tick offset moves the price.
                    if (_priceStart == new decimal(0))
                    {
                        StockListing listing = _listings[0];
                        // A buy starts at the ask and a sell at the bid. The security-wide price,
                        // reached through the first listing, is tried first, then each listing's
                        // own price in priority order.
                        _priceStart = _isBuy ? listing.TickSize.Round(listing.Security.Prices.Ask.Price) : listing.TickSize.Round(listing.Security.Prices.Bid.Price);
                        if (_priceStart == new decimal(0))
                        {
                            if (Log.IsWarnEnabled)
                                Log.Warn("{0}|GoFill security price is 0, trying for listing price", _orderId);
                            for (int i = 0; i < _listings.Count; i++)
                            {
                                listing = _listings[i];
                                _priceStart = _isBuy ? listing.TickSize.Round(listing.Prices.Ask.Price) : listing.TickSize.Round(listing.Prices.Bid.Price);
                                if (_priceStart != new decimal(0))
                                    break;

                                if (Log.IsErrorEnabled)
                                    Log.Error("{0}|GoFill listing price is also 0 on {1}", _orderId, listing.Exchange);
                            }

                            // If no source gave a non-zero price, the order cannot be priced, so
                            // it fails without submitting anything.
                            if (_priceStart == new decimal(0))
                            {
                                if (Log.IsErrorEnabled)
                                    Log.Error("{0}|GoFill Couldn't get a valid price to execute the order, failing market fill order", _orderId, listing.Exchange);
                                _callback.OnMarketFillerFailed(this);
                                return;
                            }
                        }
                    }

                    StockListing listingAttempt = _listings[_listingIndex++];
                    decimal price;
                    if (_isBuy)
                    {
                        // Example: buying with a start of 100.00, a tick of 0.05 and a restart
                        // count of 2 gives 100.10 before rounding; selling would give 99.90. The
                        // tick size is looked up at the start price, not at the stepped price.
                        price = _priceStart + (listingAttempt.TickSize.GetTickSize(_priceStart) * _indexRestartCount);
                    }
                    else
                    {
                        price = _priceStart - (listingAttempt.TickSize.GetTickSize(_priceStart) * _indexRestartCount);
                    }
                    // Rounded to this listing's own tick grid, since the tick size is taken from
                    // each listing.
                    price = listingAttempt.TickSize.Round(price);

                    if (Log.IsTraceEnabled)
                        Log.Trace("{0}|GoFill Attempting to fill order of {1}{2}@{3}", _orderId, _isBuy ? "" : "-", _quantityRemaining, price);
                    // Each order asks for the whole remaining quantity, at the chosen listing and
                    // price, with the time in force given at construction.
                    _order = new Order(_account, listingAttempt, _isBuy, price, _quantityRemaining, Order.OrderType.Limit, _orderTimeInForce);
                    string message;
                    if (_tradingFeed.TrySubmitOrder(_order, this, out message))
                    {
                        if (Log.IsTraceEnabled)
                            Log.Trace("{0}|GoFill TrySubmitOrder success for Order({1}) Message({2})", _orderId, _order.ToString(), message);
                        // Accepted: leave the loop and let OrderUpdate drive the next round.
                        break;
                    }

                    // A refused submission counts as a retry, and the loop moves on to the next
                    // listing, or to the next tick step after the last listing.
                    _retriesCount++;
                    if (_retriesCount >= MAX_RETRIES)
                    {
                        if (Log.IsErrorEnabled)
                            Log.Error("{0}|GoFill TrySubmitOrder rejected, failing market fill order due to to mainy retries Order({1}) Message({2})", _orderId, _order.ToString(), message);
                        _callback.OnMarketFillerFailed(this);
                        return;
                    }
                    
                    if (Log.IsErrorEnabled)
                        Log.Error("{0}|GoFill TrySubmitOrder rejected for Order({1}) Message({2})", _orderId, _order.ToString(), message);

                    if (_quantityRemaining < 0)
                    {
                        if (Log.IsFatalEnabled)
                            Log.Fatal("{0}|GoFill QuantityRemaining out of range less than zero", _orderId, _order.ToString(), message);
                    }
                }
            }
        }

        /// <summary>
        /// Called under the lock from OrderUpdate with the filled quantity and average price of one
        /// ended or rejected order.
        /// </summary>
        private void RegisterFill(uint fillQuantity, double fillAvgPrice)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("{0}|RegisterFill registering fill of {1}@{2}", _orderId, fillQuantity, fillAvgPrice);
            // First fill: its price becomes the average outright.
            if (_averagePrice == 0)
            {
                _quantityRemaining -= fillQuantity;
                _averagePrice = fillAvgPrice;
            }
            else
            {
                uint totalSoFar = _quantityRequired - _quantityRemaining;
                // Example: required 100 and remaining 60, so 40 are already filled at 10.0; a fill
                // of 20 at 10.5 gives (400 + 210) / 60 ≈ 10.167 and leaves 40 remaining.
                _averagePrice = ((totalSoFar * _averagePrice) + (fillQuantity * fillAvgPrice)) / (totalSoFar + fillQuantity);
                _quantityRemaining = _quantityRemaining - fillQuantity;
                if (Log.IsTraceEnabled)
                    Log.Trace("{0}|RegisterFill Set quantity remaining to {1}", _orderId, _quantityRemaining);
            }
        }

        #endregion

        #region IOrderEvent implementation

        public void OrderUpdate(Order order, Order.Status state)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("{0}|OrderUpdate recieved order in state {1} Order({2})", _orderId, state, order.ToString());

            // GoFill takes this same lock, and C# locks are reentrant, so calling it from inside
            // this block does not block.
            lock (_lock)
            {
                switch (state)
                {
                    case Order.Status.Filled:
                    case Order.Status.Canceled:
                    case Order.Status.Stopped:
                        // Filled, canceled and stopped all end the current order; any quantity it
                        // filled is recorded before deciding whether to go again.
                        TimeStamp = order.TimeUpdated;
                        if (order.QuantityFilled != 0)
                        {
                            RegisterFill(order.QuantityFilled, (double)order.PriceAverage);
                        }
                        
                        _order = null;
                        // Completion is reported only when the remaining quantity is exactly zero.
                        // Otherwise the cancel flag is reset and GoFill submits the rest at the
                        // next listing or tick step.
                        if (_quantityRemaining == 0)
                        {
                            Log.Debug("{0}|OrderUpdate MarketFiller complete", _orderId);
                            _callback.OnMarketFillerCompleted(this);
                        }
                        else
                        {
                            Log.Debug("{0}|OrderUpdate MarketFiller requires another {1}", _orderId, _quantityRemaining);
                            _isCancelPending = false;
                            GoFill();
                        }
                        break;
                    case Order.Status.Rejected:
                        // A reject that arrives after the quantity is complete is only logged.
                        if (_quantityRemaining != 0)
                        {
                            // Rejections draw on the same retry budget as refused submissions and
                            // failed cancels.
                            _retriesCount++;
                            // Only a TooLateToCancel reject leaves the order live to fill on, so
                            // any other takes what the order filled now.
                            if (order.QuantityFilled != 0 && !order.Text.Contains("TooLateToCancel"))
                                RegisterFill(order.QuantityFilled, (double)order.PriceAverage);
                            // Checked after any fill has been recorded, so a reject fails the
                            // order only while quantity is still outstanding.
                            if (_retriesCount >= MAX_RETRIES && _quantityRemaining != 0)
                            {
                                Log.Error("{0}|OrderUpdate Order rejected, failing due to too many retries Order({1}) Text({2})", _orderId, order.ToString(), order.Text);
                                _callback.OnMarketFillerFailed(this);
                                return;
                            }

                            if (order.QuantityFilled != 0)
                            {
                                Log.Error("{0}|OrderUpdate Order rejected, but has a fill of {1}, check previous log entries for Order({2}) Text({3})", _orderId, order.QuantityFilled, order.ToString(), order.Text);
                            }
                            else
                            {
                                Log.Error("{0}|OrderUpdate Order rejected for Order({1}) Text({2})", _orderId, order.ToString(), order.Text);
                            }
                            // After a TooLateToCancel reject, _order and the cancel flag are kept,
                            // and a later terminal update for that order drives the next round.
                            // Any other reject starts a new round now.
                            if (!order.Text.Contains("TooLateToCancel"))
                            {
                                Log.Debug("{0}|OrderUpdate MarketFiller requires another {1}", _orderId, _quantityRemaining);
                                _order = null;
                                _isCancelPending = false;
                                GoFill();
                            }
                        } else
                        {
                            Log.Error("{0}|OrderUpdate Received a rejected for completed Order({1}) Text({2})", _orderId, order.ToString(), order.Text);
                        }
                        break;
                    case Order.Status.New:
                    case Order.Status.FilledPartial:
                    case Order.Status.Updated:
                        // Any live acknowledgement triggers an immediate cancel, so no order is
                        // left working. The terminal update that follows records any fill and
                        // starts the next round.
                        if (!_isCancelPending)
                        {
                            string message;
                            if (_tradingFeed.TryCancelOrder(_order, out message))
                            {
                                Log.Debug("{0}|OrderUpdate Sent an order cancel", _orderId, state.ToString(), _order.ToString(), order.Text);
                                _isCancelPending = true;
                            }
                            else
                            {
                                // A failed cancel leaves the pending flag false, so the next live
                                // update for the order tries to cancel again.
                                _retriesCount++;
                                if (_retriesCount >= MAX_RETRIES)
                                {
                                    Log.Error("{0}|OrderUpdate Failed to cancel order in state {1}, failing due to too many retries Order({2}) Text({3})", _orderId, state.ToString(), _order.ToString(), order.Text);
                                    _callback.OnMarketFillerFailed(this);
                                    return;
                                }

                                Log.Error("{0}|OrderUpdate Failed to cancel order in state {1} Order({2}) Text({3})", _orderId, state.ToString(), _order.ToString(), order.Text);
                            }
                        }
                        break;
                }
            }
        }
        #endregion
    }
}
