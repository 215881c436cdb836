/*
 * Tracks one position through an entry order and a later closing order, each a MarketFillOrder
 * that calls back into this class when it completes or fails. EnterUnit starts the entry leg.
 * OnBestPrice receives prices and starts the closing leg through ExitUnit when the price crosses
 * the exit target: below it for a buy, above it for a sell. The fill callbacks record actual
 * prices, adjust quantities and report completion or failure to the IDastanUnitCallback owner. All
 * of these paths share the order references, quantities and prices under one lock object, and each
 * property change is raised through PropertyChanged for binding.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.MarketFiller;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Dastan
{
    public class DastanUnit : INotifyPropertyChanged, IMarketFillerCallback, IStrategyUnit
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Event Declarations
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private Members
        private readonly IDastanUnitCallback _caller;
        private readonly ITradingFeedAdaptor _tradingFeed;
        /// <summary>
        /// Guards the two order references, the quantities and the actual prices. EnterUnit, the
        /// inner check of ExitUnit, both fill callbacks and OnBestPrice take it. Monitor is
        /// re-entrant, so OnBestPrice can call ExitUnit while it already holds the lock.
        /// </summary>
        private readonly object _lock;
        private readonly string _logId;
        private readonly DastanStock _strategy;

        private uint _quantityInitial;
        private uint _quantityRemain;
        private readonly bool _isBuy;
        /// <summary>
        /// Set to 100 for GBX securities and 1 otherwise. CalculateProfit divides by it, so a
        /// security priced in pence yields profit in pounds.
        /// </summary>
        private readonly int _divisor;
        private double _priceEntryTarget;
        private double _priceEntryActual;
        private double _priceExitTarget;
        private double _priceExitActual;
        private double _profit;

        /// <summary>
        /// Each is non-null while that leg's order is outstanding, and the completion callback
        /// clears it. OnBestPrice only looks for an exit while both are null.
        /// </summary>
        private MarketFillOrder _orderEntry;
        private MarketFillOrder _orderExit;

        //Time Stamps for the UI
        private DateTime _timeStampEntry;
        private DateTime _timeStampExit;
        #endregion

        #region Constructors

        public DastanUnit(IDastanUnitCallback caller, ITradingFeedAdaptor tradingFeed, DastanStock strategy,bool isBuy, double entryPrice, double exitPrice, uint quantity)
        {
            this._caller = caller;
            this._tradingFeed = tradingFeed;
            this._strategy = strategy;
            this._isBuy = isBuy;

            this._priceEntryTarget = entryPrice;
            this._priceExitTarget = exitPrice;
            this._quantityInitial = quantity;
            this._quantityRemain = quantity;
            
            this._logId = _strategy.Name;
            this._lock = new object();

            //Giving us the divisor for the calculation of profit
            if (_strategy.Security.Currency == Objects.Finance.Currencies.Currency.GBX)
                this._divisor = 100;
            else
                this._divisor = 1;


            if (Log.IsInfoEnabled) Log.Info("{0}|Creating TerrapinUnit of {1}@{2} with an initial target at {3}",
                _logId, quantity, entryPrice, exitPrice);
            
            // No fill has happened yet, so CalculateProfit uses the entry target, giving the
            // profit the unit would make exiting at its target. For example, a buy of 100 non-GBX
            // shares with entry 10 and exit 12 gives (12 - 10) * 100 / 1 = 200.
            Profit = CalculateProfit(exitPrice);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Places the entry order in the unit's own direction, at the entry target, for the full
        /// initial quantity. A call made while an entry order is still outstanding throws
        /// InvalidOperationException.
        /// </summary>
        public void EnterUnit(DateTime timeStamp)
        {
            lock (_lock)
            {
                if (_orderEntry == null)
                {
                    if (Log.IsTraceEnabled) Log.Trace("{0}|Entering unit at {1}", _logId, timeStamp.TimeOfDay);
                    _orderEntry = new MarketFillOrder(_tradingFeed, this, this._strategy.Security, this._strategy.Account, this._isBuy, _priceEntryTarget,
                        _quantityInitial, Order.TimeInForce.DAY);
                    _orderEntry.Start();

                    _timeStampEntry = timeStamp;

                    NotifyPropertyChanged("TimeStampEntry");
                }
                else
                {
                    Log.Error("{0}|Attempting to enter unit more than once!", _logId, timeStamp.TimeOfDay);
                    throw new InvalidOperationException("Should not enter more than once!");
                }
            }
        }

        /// <summary>
        /// Places the closing order on the opposite side at the current exit target, sized by
        /// _quantityInitial. It throws if an exit order is outstanding or nothing remains. These
        /// checks run first without the lock and are repeated inside it, so a caller that loses a
        /// race to another thread returns without placing a second order and without throwing.
        /// </summary>
        public void ExitUnit(DateTime timeStamp)
        {
            if (_orderExit == null)
            {
                if (_quantityRemain != 0)
                {
                    lock (_lock)
                    {
                        //Check again
                        if (_orderExit == null && _quantityRemain != 0)
                        {
                            if (Log.IsTraceEnabled) Log.Trace("{0}|Exiting unit at {1}", _logId, timeStamp.TimeOfDay);
                            _orderExit = new MarketFillOrder(_tradingFeed, this, this._strategy.Security, this._strategy.Account, !this._isBuy, _priceExitTarget,
                                _quantityInitial, Order.TimeInForce.DAY);
                            _orderExit.Start();

                            _timeStampExit = timeStamp;

                            NotifyPropertyChanged("TimeStampExit");
                        }
                    }
                }
                else
                {
                    Log.Error("{0}|ExitUnit Can't exit with 0 remaining quantity!", _logId);
                    throw new InvalidOperationException("Can't exit with 0 remaining quantity!");
                }
            }
            else
            {
                Log.Error("{0}|ExitUnit Attempting to exit unit more than once!", _logId);
                throw new InvalidOperationException("Should not exit more than once!");       
            }
        }
        #endregion

        #region Public Properties

        public string Id
        {
            get
            {
                // Joins the runtime type name and the strategy name with a pipe, so the value
                // reads "DastanUnit|" followed by the strategy name.
                return GetType().Name + "|" + _logId;
            }
        }

        public Strategy Strategy
        {
            get { return _strategy; }
        }

        public string Name
        {
            get { return _strategy.Name; }
        }

        public Side Direction
        {
            get { return _isBuy ? Side.Long : Side.Short; }
        }

        public uint Quantity
        {
            get
            {
                return _quantityInitial;
            }
            private set {
                _quantityInitial = value;
                NotifyPropertyChanged("Quantity");
            }
        }

        public uint Remaining
        {
            get { return _quantityRemain; }
            private set {
                _quantityRemain = value;
                NotifyPropertyChanged("Remaining");
            }
        }

        public double EntryTarget
        {
            get
            {
                return _priceEntryTarget;
            }
        }

        /// <summary>
        /// Falls back to the entry target until a fill price is known, which matches the entry
        /// price CalculateProfit uses.
        /// </summary>
        public double EntryActual
        {
            get
            {
                // Actual should only be zero whilst the unit is entering
                return (_priceEntryActual == 0) ? _priceEntryTarget : _priceEntryActual;
            }
            // Also raises SlipEntry, because that property is computed from the same field.
            private set
            {
                _priceEntryActual = value;
                NotifyPropertyChanged("EntryActual");
                NotifyPropertyChanged("SlipEntry");
            }
        }

        public bool IsBuy
        {
            get { return _isBuy; }
        }

        public double ExitTarget
        {
            get
            {
                return _priceExitTarget;
            }
            // Publicly settable, so the exit level can move while the unit is open. OnBestPrice
            // compares against the new value on its next tick, and ExitUnit uses it if the closing
            // order has not yet been placed. Profit is not recomputed here.
            set
            {
                if (Log.IsInfoEnabled) Log.Info("{0}|ExitTarget is changing from {1} to {2}", _logId, _priceExitTarget, value);
                _priceExitTarget = value;
                NotifyPropertyChanged("ExitTarget");
            }
        }

        public double ExitActual
        {
            get
            {
                return _priceExitActual;
            }
            private set
            {
                _priceExitActual = value;
                NotifyPropertyChanged("ExitActual");
                NotifyPropertyChanged("SlipExit");
            }
        }

        public double Profit
        {
            get { return _profit; }
            private set
            {
                _profit = value;
                NotifyPropertyChanged("Profit");
            }
        }

        /// <summary>
        /// Positive when the fill beat the target. A buy targeted at 100 and filled at 100.5 gives
        /// 100 - 100.5 = -0.5, while a sell with the same prices gives +0.5. Stays 0 until the
        /// entry fills.
        /// </summary>
        public double SlipEntry
        {
            get
            {
                if (_priceEntryActual == 0)
                    return 0;
                return _isBuy ? _priceEntryTarget - _priceEntryActual : _priceEntryActual - _priceEntryTarget;
            }
        }

        /// <summary>
        /// Same sign rule for the closing leg, which trades on the opposite side. A buy unit exits
        /// by selling, so selling at 98 against a target of 97 gives 98 - 97 = 1.
        /// </summary>
        public double SlipExit
        {
            get
            {
                if (_priceExitActual == 0)
                    return 0;
                return _isBuy ? _priceExitActual - _priceExitTarget : _priceExitTarget - _priceExitActual;
            }
        }

        /// <summary>
        /// Before EnterUnit runs, the field holds default(DateTime), so this returns that value's
        /// time formatted by the current culture.
        /// </summary>
        public String TimeStampEntry
        {
            get
            {
                return _timeStampEntry.ToLongTimeString();
            }
        }

        public String TimeStampExit
        {
            get
            {
                return _timeStampExit.ToLongTimeString();
            }
        }
        #endregion

        #region IMarketFiller Callbacks

        /// <summary>
        /// Orders that are neither current leg are only logged. For the entry leg, Profit is
        /// computed before EntryActual is stored, so CalculateProfit still measures from the entry
        /// target. For the exit leg, Remaining drops to 0 and the owner is told of completion
        /// before the reference is cleared, all while the lock is held.
        /// </summary>
        public void OnMarketFillerCompleted(MarketFillOrder caller)
        {
            if (caller == _orderEntry || caller == _orderExit)
            {
                lock (_lock)
                {
                    // update the current market position
                    Profit = CalculateProfit(caller.AveragePrice);

                    if (caller == _orderEntry)
                    {
                        if (Log.IsInfoEnabled) Log.Info("{0}|Entry order filled, achieved {1}@{2}", _logId, caller.Quantity, caller.AveragePrice);
                        EntryActual = caller.AveragePrice;
                        // Clearing the reference lets OnBestPrice start checking for an exit.
                        _orderEntry = null;
                    }
                    else if (caller == _orderExit)
                    {
                        if (Log.IsInfoEnabled) Log.Info("{0}|Unit complete, exit order filled, achieved {1}@{2}", _logId, caller.Quantity, caller.AveragePrice);
                        ExitActual = caller.AveragePrice;
                        Remaining = 0;
                        _caller.OnTerrapinUnitComplete(this);
                        _orderExit = null;
                    }
                }
            }
            else
            {
                Log.Error("{0}|OnMarketFillerCompleted Unhandled MarketFillOrder({1})", _logId, caller);
            }
        }

        /// <summary>
        /// A partly filled entry shrinks the unit to the filled amount and carries on. An entry
        /// with no fill, or any failure of the exit leg, reports failure to the owner.
        /// </summary>
        public void OnMarketFillerFailed(MarketFillOrder caller)
        {
            if (caller == _orderEntry || caller == _orderExit)
            {
                lock (_lock)
                {
                    if (caller == _orderEntry)
                    {
                        if (caller.QuantityFilled > 0)
                        {
                            if (Log.IsWarnEnabled) Log.Warn("{0}|Terrapin entry leg partially failed but will continue with remaining quantity achieved {1}@{2}",
                                _logId, caller.QuantityFilled, caller.AveragePrice);
                            // refresh the current market position
                            Quantity = caller.QuantityFilled;
                            // Both sizes shrink to the filled amount, so later profit calculations
                            // and the exit order use it. For example, 40 filled out of 100 makes
                            // Quantity and Remaining both 40.
                            _quantityRemain = caller.QuantityFilled;
                            EntryActual = caller.AveragePrice;
                            _orderEntry = null;
                        }
                        else
                        {
                            if (Log.IsErrorEnabled) Log.Error("{0}|Terrapin entry leg failed, disabling this Terrapin strategy",
                                _logId, caller.Quantity, caller.AveragePrice);

                            // _orderEntry stays set on this path, so OnBestPrice never starts an
                            // exit for this unit afterwards.
                            _caller.OnTerrapinUnitFailed(this);
                        }
                    }
                    else if (caller == _orderExit)
                    {
                        if (caller.QuantityFilled > 0)
                        {
                            ExitActual = caller.AveragePrice;
                            // Only what the exit filled is sold; Remaining keeps the rest.
                            Remaining -= caller.QuantityFilled;

                            if (Log.IsFatalEnabled) Log.Fatal("{0}|Terrapin exit leg partially failed we recieved only {1}@{2} leaving a difference of {3}",
                                _logId, caller.QuantityFilled, caller.AveragePrice, _quantityRemain);

                            // immediate treat a failure to fill out the order as a critical problem
                            _caller.OnTerrapinUnitFailed(this);
                        }
                        else
                        {
                            if (Log.IsErrorEnabled) Log.Error("{0}|Terrapin exit leg failed, disabling this Terrapin strategy leaving open position of {1}",
                                _logId, _quantityRemain);

                            // immediate treat a failure to fill out the order as a critical problem
                            _caller.OnTerrapinUnitFailed(this);
                        }
                    }
                }
            }
            else
            {
                Log.Error("{0}|OnMarketFillerFailed Unhandled MarketFillOrder({1})", _logId, caller);
            }
        }
        #endregion

        #region IPriceModelCallback Implementation
        /// <summary>
        /// Waits at most 10 ms for the lock. If it cannot get the lock in that time, this price is
        /// skipped entirely, including the profit update.
        /// </summary>
        public void OnBestPrice(double price, DateTime timeStamp)
        {
            if (Monitor.TryEnter(_lock, 10))
            {
                try
                {
                    // if there are no active orders then lets check for an exit
                    if ((_orderEntry == null) && (_orderExit == null))
                    {
                        if (_isBuy && price < _priceExitTarget)
                        {
                            if (Log.IsInfoEnabled) Log.Info("{0}|Exiting unit as latest price {1} is < exit price {2}", _logId, price, _priceExitTarget);
                            // ExitUnit takes the same lock again, which Monitor allows on the
                            // owning thread. Any exception it throws passes through the finally
                            // block, so the lock is still released.
                            ExitUnit(timeStamp);
                        }
                        else if(!_isBuy && price > _priceExitTarget)
                        {
                            if (Log.IsInfoEnabled) Log.Info("{0}|Exiting unit as latest price {1} is > exit price {2}", _logId, price, _priceExitTarget);
                            ExitUnit(timeStamp);
                        }
                    }

                    // Marks the position to the latest price on every tick that gets the lock,
                    // whether or not an exit was triggered.
                    Profit = CalculateProfit(price);
                }
                finally
                {
                    // release the lock
                    Monitor.Exit(_lock);
                }
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the actual entry price once filled, otherwise the target. For a sell of 50 GBX
        /// shares, entry 102 and exit 100 give (102 - 100) * 50 / 100 = 1.
        /// </summary>
        private double CalculateProfit(double exitPrice)
        {
            double entryPrice;

            if (_priceEntryActual == 0)
                entryPrice = _priceEntryTarget;
            else
                entryPrice = _priceEntryActual;

            // The sign flips with direction, so a gain is positive for both buys and sells.
            // Quantity here is the initial size, or the filled size after a partial entry, not
            // Remaining.
            return _isBuy ? (exitPrice - entryPrice) * _quantityInitial / _divisor : (entryPrice - exitPrice) * _quantityInitial / _divisor;
        }

        /// <summary>
        /// Handlers run on the calling thread, and for fill callbacks and price ticks that thread
        /// is holding _lock.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

    }
}
