using System;
using System.ComponentModel;
using System.Threading;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.MarketFiller;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Moss
{
    /// <summary>
    /// One part of an entry that has already filled: it exits with one market fill order once the
    /// price reaches its exit target, keeps Profit current from price updates, and reports
    /// completion or failure to its stock. FractionUnit is the same unit for a FractionStock.
    /// </summary>
    public class MossUnit : INotifyPropertyChanged, IMarketFillerCallback, IStrategyUnit
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Event Declarations
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private Members
        private readonly IMossUnitCallback _caller;
        private readonly ITradingFeedAdaptor _tradingFeed;
        private readonly object _lock = new object();
        private readonly string _logId;
        private readonly Strategy _strategy;
        private readonly string _name;
        private readonly string _account;

        private readonly uint _quantity;
        private uint _quantityRemain;
        /// <summary>
        /// The side of the position, so the exit order is on the other side.
        /// </summary>
        private readonly bool _isBuy;
        /// <summary>
        /// GBX prices are in pence, so profit is divided by 100 to express it in pounds.
        /// </summary>
        private readonly int _divisor;
        private readonly double _priceEntryTarget;
        private double _priceEntryActual;
        private double _priceExitTarget;
        private double _priceExitActual;
        private double _profit;

        private MarketFillOrder _orderExit;

        //Time Stamps for the UI
        private DateTime _timeStampEntry;
        private DateTime _timeStampExit;
        #endregion

        #region Constructors

        /// <summary>
        /// isBuy is the side of the exit order, the opposite of the entry asked at price; the RSI
        /// values and prices of the pattern that triggered the entry are logged.
        /// </summary>
        public MossUnit(MossStock strategy, ITradingFeedAdaptor tradingFeed, string settings, bool isBuy, decimal price, double exitTarget, uint quantity,
            double phase1RSI, double phase2RSI, double phase3RSI, double phase4RSI, double phase1Price, double phase3Price)
            : this(strategy, strategy.Name, strategy.Account, tradingFeed, settings, isBuy, price, exitTarget, quantity,
                phase1RSI, phase2RSI, phase3RSI, phase4RSI, phase1Price, phase3Price)
        {
            _caller = strategy;
        }

        protected MossUnit(Strategy strategy, string name, string account, ITradingFeedAdaptor tradingFeed, string settings, bool isBuy, decimal price,
            double exitTarget, uint quantity, double phase1RSI, double phase2RSI, double phase3RSI, double phase4RSI, double phase1Price, double phase3Price)
        {
            _strategy = strategy;
            _name = name;
            _account = account;
            _tradingFeed = tradingFeed;
            _isBuy = !isBuy;
            _priceEntryTarget = (double)price;
            _priceExitTarget = exitTarget;
            _quantity = quantity;
            _quantityRemain = quantity;
            _logId = strategy.Id + "|" + settings;

            if (strategy.Security.Currency == Objects.Finance.Currencies.Currency.GBX)
                _divisor = 100;
            else
                _divisor = 1;

            if (Log.IsInfoEnabled) Log.Info("{0}|Creating {1} of {2}@{3} with an initial target at {4} Phase1RSI({5}) Phase2RSI({6}) Phase3RSI({7}) Phase4RSI({8}) Phase1Price({9}) Phase3Price({10})",
                _logId, GetType().Name, quantity, price, exitTarget, phase1RSI, phase2RSI, phase3RSI, phase4RSI, phase1Price, phase3Price);

            Profit = CalculateProfit(exitTarget);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Records the entry order's fill.
        /// </summary>
        public void RegisterEntry(decimal price, DateTime timeStamp)
        {
            lock (_lock)
            {
                if (Log.IsInfoEnabled) Log.Info("{0}|Entry filled, achieved {1}@{2}", _logId, _quantity, price);
                _timeStampEntry = timeStamp;
                NotifyPropertyChanged("TimeStampEntry");
                EntryActual = (double)price;
                Profit = CalculateProfit((double)price);
            }
        }
        #endregion

        #region Public Properties

        public string Id
        {
            get { return GetType().Name + "|" + _logId; }
        }

        public Strategy Strategy
        {
            get { return _strategy; }
        }

        public string Name
        {
            get { return _name; }
        }

        public Side Direction
        {
            get { return _isBuy ? Side.Long : Side.Short; }
        }

        /// <summary>
        /// True for a long position, which sells to exit.
        /// </summary>
        public bool IsBuy
        {
            get { return _isBuy; }
        }

        public uint Quantity
        {
            get { return _quantity; }
        }

        public uint Remaining
        {
            get { return _quantityRemain; }
            private set
            {
                _quantityRemain = value;
                NotifyPropertyChanged("Remaining");
            }
        }

        public double EntryTarget
        {
            get { return _priceEntryTarget; }
        }

        public double EntryActual
        {
            get { return (_priceEntryActual == 0) ? _priceEntryTarget : _priceEntryActual; }
            private set
            {
                _priceEntryActual = value;
                NotifyPropertyChanged("EntryActual");
                NotifyPropertyChanged("SlipEntry");
            }
        }

        public double ExitTarget
        {
            get { return _priceExitTarget; }
            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|ExitTarget is changing from {1} to {2}", _logId, _priceExitTarget, value);
                _priceExitTarget = value;
                NotifyPropertyChanged("ExitTarget");
            }
        }

        public double ExitActual
        {
            get { return _priceExitActual; }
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

        public double SlipEntry
        {
            get
            {
                if (_priceEntryActual == 0)
                    return 0;
                return _isBuy ? _priceEntryTarget - _priceEntryActual : _priceEntryActual - _priceEntryTarget;
            }
        }

        public double SlipExit
        {
            get
            {
                if (_priceExitActual == 0)
                    return 0;
                return _isBuy ? _priceExitActual - _priceExitTarget : _priceExitTarget - _priceExitActual;
            }
        }

        public String TimeStampEntry
        {
            get { return _timeStampEntry.ToLongTimeString(); }
        }

        public String TimeStampExit
        {
            get { return _timeStampExit.ToLongTimeString(); }
        }
        #endregion

        #region IMarketFiller Callbacks

        public void OnMarketFillerCompleted(MarketFillOrder caller)
        {
            if (caller == _orderExit)
            {
                lock (_lock)
                {
                    if (Log.IsInfoEnabled) Log.Info("{0}|Unit complete, exit order filled, achieved {1}@{2}", _logId, caller.Quantity, caller.AveragePrice);
                    Profit = CalculateProfit(caller.AveragePrice);
                    ExitActual = caller.AveragePrice;
                    Remaining = 0;
                    ReportComplete();
                    _orderExit = null;
                }
            }
            else
            {
                Log.Error("{0}|OnMarketFillerCompleted Unhandled MarketFillOrder({1})", _logId, caller);
            }
        }

        /// <summary>
        /// A failed exit, filled in part or not at all, is reported as a unit failure.
        /// </summary>
        public void OnMarketFillerFailed(MarketFillOrder caller)
        {
            if (caller == _orderExit)
            {
                lock (_lock)
                {
                    if (caller.QuantityFilled > 0)
                    {
                        ExitActual = caller.AveragePrice;
                        Remaining -= caller.QuantityFilled;
                    }
                    if (Log.IsErrorEnabled) Log.Error("{0}|Exit leg failed leaving open position of {1}", _logId, _quantityRemain);
                    ReportFailed();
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
        /// Exits once the price reaches the exit target: at or above it for a long position, at
        /// or below it for a short one. A tick that cannot take the lock within 10 ms is dropped.
        /// </summary>
        public void OnBestPrice(double price, DateTime timeStamp)
        {
            if (Monitor.TryEnter(_lock, 10))
            {
                try
                {
                    if (_orderExit == null && _quantityRemain != 0 && (_isBuy ? price >= _priceExitTarget : price <= _priceExitTarget))
                    {
                        if (Log.IsInfoEnabled) Log.Info("{0}|Exiting unit as latest price {1} reached exit price {2}", _logId, price, _priceExitTarget);
                        _orderExit = new MarketFillOrder(_tradingFeed, this, _strategy.Security, _account, !_isBuy, _priceExitTarget,
                            _quantity, Order.TimeInForce.DAY);
                        _orderExit.Start();

                        _timeStampExit = timeStamp;
                        NotifyPropertyChanged("TimeStampExit");
                    }

                    Profit = CalculateProfit(price);
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Tells the stock that the unit has exited.
        /// </summary>
        protected virtual void ReportComplete()
        {
            _caller.OnMossUnitComplete(this);
        }

        /// <summary>
        /// Tells the stock that the unit's exit failed.
        /// </summary>
        protected virtual void ReportFailed()
        {
            _caller.OnMossUnitFailed(this);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the actual entry price once filled, otherwise the target. For a long of 50 GBX
        /// shares, entry 100 and exit 102 give (102 - 100) * 50 / 100 = 1.
        /// </summary>
        private double CalculateProfit(double exitPrice)
        {
            double entryPrice = (_priceEntryActual == 0) ? _priceEntryTarget : _priceEntryActual;
            return _isBuy ? (exitPrice - entryPrice) * _quantity / _divisor : (entryPrice - exitPrice) * _quantity / _divisor;
        }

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
