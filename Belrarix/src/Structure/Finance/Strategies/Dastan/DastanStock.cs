/*
 * Trades one security on channel breakouts from its last-trade prices. OnPriceLast adds each trade
 * to 5-minute bars, which set the channel high and low and the bar count for the phases. It also
 * adds the trade to 1-minute bars, whose moving average against the value carried over from the
 * previous 5-minute bar sets a Buy, Sell or Flat filter. A break above the channel under Buy, or
 * below it under Sell, creates a DastanUnit, registers it with the manager and enters it. While
 * triggered, trades go to the unit, new bars move its exit target, and from TIME_EXIT_ALL it is
 * exited once; it reports back through OnTerrapinUnitComplete or OnTerrapinUnitFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Currencies = Belrarix.Objects.Finance.Currencies;
using Belrarix.Toolbox.Collections.TimeSeries;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Dastan
{
    public class DastanStock : Strategy, INotifyPropertyChanged, IMarketUpdateLast, IDastanUnitCallback
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initialised moves to BuildingData on the first trade. BuildingData moves to Analysing
        /// once _barsInitCount reaches EntryBars. Analysing moves to Triggered on an entry, or back
        /// to BuildingData when a bar spans the whole channel. A completed unit returns to
        /// BuildingData and a failed one to FillFailure, which OnPriceLast has no case for until
        /// IsEnabled is set true again.
        /// </summary>
        public enum Phases { Initialised = 0, BuildingData, Analysing, Triggered, FillFailure }

        /// <summary>
        /// Minutes per channel bar, and the number of 1-minute bars GetFilter takes for each
        /// FastEMA period.
        /// </summary>
        const int BAR_SIZE = 5;

        DastanManagement _manager;
        ITradingFeedAdaptor _tradingFeed;
        StockSecurity _security;
        /// <summary>
        /// Taken by OnPriceLast, ExitUnit and both unit callbacks. Monitor locks are reentrant, so
        /// OnTerrapinUnitFailed can set IsEnabled, which locks again, while it holds this one.
        /// </summary>
        object _lock = new object();
        string _id;
        Phases _phase;
        /// <summary>
        /// Trend direction from the last GetFilter: a long entry needs Buy and a short entry needs
        /// Sell.
        /// </summary>
        AverageFilter _averageFilter;
        /// <summary>
        /// Created on the first trade. The 5-minute bars give the channel, the exit targets and the
        /// bar index the phases count; the 1-minute bars give the moving average.
        /// </summary>
        OHLCMinuteBars _bars5min;
        OHLCMinuteBars _bars1min;
        /// <summary>
        /// The open unit while Phase is Triggered; the complete and failed callbacks set it back to
        /// null.
        /// </summary>
        DastanUnit _triggeredUnit;
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        private bool _isEnabled;
        private string _account;
        private int _unitValue;
        private int _numEntryBars;
        private int _numExitBars;
        private int _periodFastEMA;
        private int _periodSlowSMA;
        /// <summary>
        /// Turns the trade price into whole currency units when an entry is sized: 100 for a
        /// security in GBX (pence), otherwise 1.
        /// </summary>
        private int _divisor;
        /// <summary>
        /// Set once an exit has been asked of the current unit, so its ExitUnit is called only
        /// once; cleared when the unit completes or fails.
        /// </summary>
        private bool _isExiting;
        /// <summary>
        /// Holds the previous trade's price while OnPriceLast runs, because Last is set only in its
        /// finally block; Analysing compares against it to skip the filter when the price is
        /// unchanged.
        /// </summary>
        private double _last;
        /// <summary>
        /// The channel: the highest high and lowest low of the EntryBars 5-minute bars before the
        /// current one. Both are 0 until GetChannel first finds enough bars, and the entry checks
        /// treat a 0 side as not ready. In Triggered these fields also receive the exit target.
        /// </summary>
        private double _high;
        private double _low;
        /// <summary>
        /// _fastEMA is the latest average of 1-minute closes. _slowSMA is copied from it when a new
        /// 5-minute bar starts in BuildingData or Analysing, and is 0 until GetFilter seeds it.
        /// </summary>
        private double _fastEMA;
        private double _slowSMA;
        private double _mid;
        /// <summary>
        /// Index of the 5-minute bar last processed. It is -1 until the first trade sets it, and a
        /// different index from TryAdd means a new bar has started.
        /// </summary>
        private int _barIndex;
        /// <summary>
        /// 5-minute bars counted towards EntryBars. A jump can cap it at EntryBars + 1, and it is
        /// lowered by one when a bar spans the channel or a unit fails.
        /// </summary>
        private int _barsInitCount;

        public enum AverageFilter { Buy, Sell, Flat }

        public Guid DatabaseId { get; private set; }

        public DastanStock(DastanManagement manager, ITradingFeedAdaptor tradingFeed, StockSecurity security, Guid databaseId, string account,
                             int unitValue, int numEntryBars, int numExitBars, int periodFastEMA, int periodSlowSMA)
            : base(security)
        {
            _isEnabled = false;
            _manager = manager;
            _tradingFeed = tradingFeed;
            DatabaseId = databaseId;
            Account = account;
            _security = security;
            _unitValue = unitValue;
            _numEntryBars = numEntryBars;
            _numExitBars = numExitBars;
            _periodFastEMA = periodFastEMA;
            _periodSlowSMA = periodSlowSMA;
            // With 20 entry bars, 10 exit bars, FastEMA 5 and SlowSMA 20 this is "20:10:5:20".
            // Each of the four setters rebuilds it, and Name and ToString append it to the
            // security.
            _id = _numEntryBars + ":" + _numExitBars + ":" + _periodFastEMA + ":" + _periodSlowSMA;
            Phase = Phases.Initialised;
            _averageFilter = AverageFilter.Flat;
            _barIndex = -1;
            if (security.Currency == Currencies.Currency.GBX) _divisor = 100;
            else _divisor = 1;

            Log.Info("{0}|{1}|DastanStock Creating Dastan strategy "
                + "with a unit value of {2} with Account({3}) DatabaseId({4})",
                _security, _id, unitValue, account, databaseId);
        }

        public string Name
        {
            get { return Security.ToString() + "-" + _id; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                lock (_lock) { _isEnabled = value; }
                // Re-enabling after a fill failure is the only way out of FillFailure and goes
                // back to BuildingData. It writes _phase directly, so the Phase setter's log and
                // notification do not run for it.
                if (value && _phase == Phases.FillFailure)
                {
                    Log.Info("{0}|{1}|IsEnabled User has re-enabled after a fill failure"
                        , _security, _id);
                    _phase = Phases.BuildingData;
                }
                Log.Info("{0}|{1}|IsEnabled {2} ",
                    _security, _id, value ? "enabled" : "disabled");
                NotifyPropertyChanged("IsEnabled");
            }
        }

        public string Account
        {
            get { return _account; }
            set
            {
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|{1}|Account changing from {2} to {3}", _security, _id, _account, value);
                lock (_lock) { _account = value; }
                NotifyPropertyChanged("Account");
            }
        }

        /// <summary>
        /// Read only when an entry is sized, so a change applies to the next unit and not to an
        /// open one.
        /// </summary>
        public int UnitValue
        {
            get { return _unitValue; }
            set
            {
                Log.Info("{0}|{1}|UnitValue changing from {2} to {3}",
                    _security, _id, _unitValue, value);
                _unitValue = value;
                NotifyPropertyChanged("UnitValue");
            }
        }

        public Phases Phase
        {
            get { return _phase; }
            private set
            {
                // Logs and notifies on every set, even when the value is the same.
                Log.Info("{0}|{1}|Phase changing from {2} to {3}",
                    _security, _id, _phase, value);
                _phase = value;
                NotifyPropertyChanged("Phase");
            }
        }

        public string Sector
        {
            get { return _security.Sector; }
        }

        public int EntryBars
        {
            get { return _numEntryBars; }
            set
            {
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|{1}|EntryBars changing from {2} to {3}",
                        _security, _id, _numEntryBars, value);
                _numEntryBars = value;
                // The id is rebuilt from all four settings, and a "Security" change is raised as
                // well as the setting's own.
                _id = _numEntryBars + ":" + _numExitBars + ":" + _periodFastEMA + ":" + _periodSlowSMA;
                NotifyPropertyChanged("EntryBars");
                NotifyPropertyChanged("Security");
            }
        }

        public int ExitBars
        {
            get { return _numExitBars; }
            set
            {
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|{1}|ExitBars changing from {2} to {3}",
                        _security, _id, _numExitBars, value);
                _numExitBars = value;
                _id = _numEntryBars + ":" + _numExitBars + ":" + _periodFastEMA + ":" + _periodSlowSMA;
                NotifyPropertyChanged("ExitBars");
                NotifyPropertyChanged("Security");
            }
        }

        public int FastEMA
        {
            get { return _periodFastEMA; }
            set
            {
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|{1}|FastEMA changing from {2} to {3}",
                        _security, _id, _periodFastEMA, value);
                _periodFastEMA = value;
                _id = _numEntryBars + ":" + _numExitBars + ":" + _periodFastEMA + ":" + _periodSlowSMA;
                NotifyPropertyChanged("FastEMA");
                NotifyPropertyChanged("Security");
            }
        }

        public int SlowSMA
        {
            get { return _periodSlowSMA; }
            set
            {
                if (Log.IsInfoEnabled)
                    Log.Info("{0}|{1}|SlowSMA changing from {2} to {3}",
                        _security, _id, _periodSlowSMA, value);
                _periodSlowSMA = value;
                _id = _numEntryBars + ":" + _numExitBars + ":" + _periodFastEMA + ":" + _periodSlowSMA;
                NotifyPropertyChanged("SlowSMA");
                NotifyPropertyChanged("Security");
            }
        }

        public double Last
        {
            get { return _last; }
            private set
            {
                _last = value;
                NotifyPropertyChanged("Last");
            }
        }

        public double High { get { return _high; } }

        public double Low { get { return _low; } }

        public double MAFast { get { return _fastEMA; } }

        public double MASlow { get { return _slowSMA; } }

        public AverageFilter Filter
        {
            // Only GetFilter sets this, and only when the direction changes, so each notification
            // marks a real change.
            get { return _averageFilter; }
            private set
            {
                _averageFilter = value;
                NotifyPropertyChanged("Filter");
            }
        }

        public override string ToString()
        {
            return Security.ToString() + "-" + _id;
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Handles one trade: adds it to both bar sets, then runs the current phase. A trade that
        /// can't take _lock within 10 ms is dropped entirely, bars included, and Last keeps its old
        /// value.
        /// </summary>
        public void OnPriceLast(IStock stock, PriceVolume last)
        {
            if (Monitor.TryEnter(_lock, 10))
            {
                try
                {
                    int barIndex, barIndex1min;
                    // The first trade fixes both bar sets to run from its time to 16:30 of its
                    // day. Its 5-minute index becomes the starting _barIndex, so that bar counts
                    // as already seen.
                    if (_bars5min == null)
                    {
                        _bars5min = new OHLCMinuteBars(last.TimeStamp, 
                            last.TimeStamp.Date.AddHours(16.5), TimeSpan.FromMinutes(BAR_SIZE));
                        _bars1min = new OHLCMinuteBars(last.TimeStamp,
                            last.TimeStamp.Date.AddHours(16.5), TimeSpan.FromMinutes(1));
                        Log.Info("{0}|{1}|OnPriceLast Initialising price bars to {2} minutes"
                            + " between {3} and {4}",
                            _security, _id, _bars5min.BarSize, _bars5min.StartTime, _bars5min.EndTime);
                        // barIndex1min receives the 1-minute bar index that GetFilter uses. barIndex is
                        // the 5-minute index that drives the phases.
                        _bars5min.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex);
                        _bars1min.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex1min);
                        _barIndex = barIndex;
                        
                    }
                    else
                    {
                        // we need to see if we have a new 5 minute bar
                        _bars5min.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex);
                        _bars1min.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex1min);
                    }
                    switch (_phase)
                    {
                        // The first trade only moves the phase to BuildingData; counting starts
                        // with the next new bar.
                        case Phases.Initialised:
                            Phase = Phases.BuildingData;
                            break;
                        case Phases.BuildingData:
                            if (barIndex != _barIndex)
                            {
                                int diff = barIndex - _barIndex;
                                // diff counts every bar passed, including empty ones. Example:
                                // with EntryBars 4 and a count of 3, a jump of 3 bars gives 6 > 4,
                                // so the count becomes 5; a jump of 1 gives 4.
                                if (diff + _barsInitCount > _numEntryBars)
                                {
                                    _barsInitCount = _numEntryBars + 1;
                                }
                                else
                                {
                                    _barsInitCount += diff;
                                }
                                _barIndex = barIndex;
                                // The average from before this bar becomes the slow reference that
                                // GetFilter compares against.
                                _slowSMA = _fastEMA;
                            }
                            // With enough bars, the filter and channel are computed at once so the
                            // next trade can be checked for entry. With EntryBars 0 this happens
                            // on the first BuildingData trade.
                            if (_barsInitCount >= _numEntryBars)
                            {
                                Phase = Phases.Analysing;
                                GetFilter(barIndex1min);
                                GetChannel(barIndex);
                                _mid = _bars1min.Mid;
                            }
                            break;
                        case Phases.Analysing:
                            // On a new bar the channel moves to the EntryBars bars before it, and
                            // the slow reference takes the last average before the filter is
                            // recomputed.
                            if (barIndex != _barIndex) // see if we have a new bar
                            {
                                GetChannel(barIndex);
                                _barIndex = barIndex;
                                _slowSMA = _fastEMA;
                                GetFilter(barIndex1min);
                            }
                            else if (last.Price != _last)
                            {
                                // Same bar at a new price: only the fast average and the filter
                                // move.
                                GetFilter(barIndex1min);
                            }
                            double currentBarHigh = _bars5min.High;
                            double currentBarLow = _bars5min.Low;
                            // The current 5-minute bar has traded both above the channel high and
                            // below its low, so no entry is taken from it.
                            if (currentBarHigh > _high && currentBarLow < _low)
                            {
                                if (Log.IsInfoEnabled)
                                    Log.Info("{0}|{1}|OnPriceLast Filtered price as current bar is both higher than"
                                    + " high and lower than low, waiting till next bar"
                                    + " BarHigh({2}) BarLow({3}) High({4}) Low({5})",
                                        _security, _id, currentBarHigh, currentBarLow, _high, _low);
                                // Goes back to BuildingData with one bar fewer. At a count of
                                // exactly EntryBars the next new bar returns to Analysing; at the
                                // cap of EntryBars + 1 the next trade does.
                                _barsInitCount -= 1;
                                Phase = Phases.BuildingData;
                                break;
                            }
                            // Buy is checked first. If it enters, Phase is Triggered when
                            // CheckSellEntry runs, and under the Buy filter that method passes
                            // this trade to the new unit's OnBestPrice.
                            CheckBuyEntry(last);
                            CheckSellEntry(last);
                            break;
                        case Phases.Triggered:
                            Debug.Assert(_triggeredUnit != null, "Phase is triggered, but unit is null");
                            // From TIME_EXIT_ALL the unit is asked to exit once; before that,
                            // every trade goes to its OnBestPrice.
                            if (last.TimeStamp.TimeOfDay >= DastanManagement.TIME_EXIT_ALL)
                            {
                                if (!_isExiting)
                                {
                                    _isExiting = true;
                                    if (Log.IsInfoEnabled) Log.Info("{0}|{1}|OnPriceLast Triggered order has reached it's exit time", _security, _id);
                                    _triggeredUnit.ExitUnit(last.TimeStamp);
                                }
                            }
                            else
                            {
                                _triggeredUnit.OnBestPrice(last.Price, last.TimeStamp);
                            }
                            // On a new bar the exit target trails. A short unit takes the previous
                            // high over ExitBars bars from the bar just left and a long unit takes
                            // the previous low; the value also lands in _high or _low.
                            if (barIndex != _barIndex)
                            {
                                if (_triggeredUnit != null)
                                {
                                    if (!_triggeredUnit.IsBuy &&
                                        _bars5min.TryGetPreviousHigh(_barIndex, _numExitBars, out _high))
                                    {
                                        _triggeredUnit.ExitTarget = _high;
                                        NotifyPropertyChanged("High");
                                    }
                                    else if (_triggeredUnit.IsBuy &&
                                        _bars5min.TryGetPreviousLow(_barIndex, _numExitBars, out _low))
                                    {
                                        _triggeredUnit.ExitTarget = _low;
                                        NotifyPropertyChanged("Low");
                                    }
                                }
                                
                                // The channel is then recomputed as for the bar after the one just
                                // left, which can overwrite the exit value just stored in _high or
                                // _low.
                                GetChannel(_barIndex + 1);
                                _barIndex = barIndex;
                            }
                            break;
                    }
                }
                finally
                {
                    // Runs even when the phase logic throws, so Last reflects this trade and the
                    // lock is released.
                    Last = last.Price;
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                if (Log.IsTraceEnabled)
                    Log.Trace("{0}|{1}|OnPriceLast couldn't enter lock after 10 milliseconds", _security, _id);
            }

        }

        /// <summary>
        /// Long entry: requires Analysing, a Buy filter, a channel, the strategy enabled, and a
        /// time before TIME_LAST_ENTRY. In Triggered it instead handles the exit time and, under a
        /// Sell filter, passes the price to the unit.
        /// </summary>
        void CheckBuyEntry(PriceVolume price)
        {
            double target;
            uint unitSize;
            // Long
            if ((_phase == Phases.Analysing) && (_averageFilter == AverageFilter.Buy) &&
                (_high != 0) && (_isEnabled) &&
                (price.TimeStamp.TimeOfDay < DastanManagement.TIME_LAST_ENTRY))
            {
                // A channel with no width is never entered, whatever the price.
                if (_high == _low)
                {
                    if (Log.IsInfoEnabled)
                        Log.Info("{0}|{1}|CheckBuyEntry Filtered short entry at {2} due to channel"
                            + " range being 0 High({3}) Low({4})",
                            _security, _id, price.Price, _high, _low);
                    return;
                }
                // Breakout
                else if (price.Price > _high)
                {
                    // The initial exit target is the previous low over ExitBars bars from one bar
                    // before _barIndex. Without enough bars no entry is made.
                    if (_bars5min.TryGetPreviousLow(_barIndex - 1, _numExitBars, out target))
                    {
                        if (_isEnabled)
                        {
                            Phase = Phases.Triggered;
                            // Shares = UnitValue / (price / divisor), truncated. Example:
                            // UnitValue 10000 at 250 in GBX gives 10000 / 2.5 = 4000; at 3 with
                            // divisor 1 it gives 3333.
                            unitSize = (uint)(_unitValue / (price.Price / _divisor));
                            Log.Info("{0}|{1}|CheckBuyEntry Entering long {2}@{3} BarHigh({4})",
                                _security, _id, unitSize, price.Price, _high);
                            _triggeredUnit = new DastanUnit(this, _tradingFeed, this, true, price.Price, target, unitSize);
                            // The unit is registered with the manager before it is entered.
                            _manager.AddStrategyUnit(_triggeredUnit);
                            _triggeredUnit.EnterUnit(price.TimeStamp);
                        }
                        else
                        {
                            Log.Debug("{0}|{1}|CheckBuyEntry Disabled so filtered long entry at {2}",
                                _security, _id, price.Price);
                        }
                    }
                    return;
                }
            }
            else if (_phase == Phases.Triggered)
            {
                if (price.TimeStamp.TimeOfDay >= DastanManagement.TIME_EXIT_ALL)
                {
                    if (!_isExiting)
                    {
                        _isExiting = true;
                        Log.Info("{0}|{1}|CheckBuyEntry Exiting triggered unit due to time > than exit time {2}",
                            _security, _id, DastanManagement.TIME_EXIT_ALL);
                        _triggeredUnit.ExitUnit(price.TimeStamp);
                    }
                }
                else if (_averageFilter == AverageFilter.Sell && _triggeredUnit != null)
                {
                    _triggeredUnit.OnBestPrice(price.Price, price.TimeStamp);
                }
            }
        }

        /// <summary>
        /// Short entry, the mirror of CheckBuyEntry with a Sell filter and a break below the
        /// channel low. Here the zero-width check runs only after the price has broken out, and the
        /// initial target comes from the previous high.
        /// </summary>
        void CheckSellEntry(PriceVolume price)
        {
            double target;
            uint unitSize;
            // Short
            if ((_phase == Phases.Analysing) && (_averageFilter == AverageFilter.Sell) &&
                (_low != 0) && (_isEnabled) &&
                (price.TimeStamp.TimeOfDay < DastanManagement.TIME_LAST_ENTRY))
            {
                // Breakout
                if (price.Price < _low)
                {
                    if (_high == _low)
                    {
                        if (Log.IsInfoEnabled)
                            Log.Info("{0}|{1}|CheckSellEntry Filtered short entry at {2} due to channel"
                            + " range being 0 High({3}) Low({4})",
                            _security, _id, price.Price, _high, _low);
                        return;
                    }
                    if (_bars5min.TryGetPreviousHigh(_barIndex - 1, _numExitBars, out target))
                    {
                        if (_isEnabled)
                        {
                            Phase = Phases.Triggered;
                            unitSize = (uint)(_unitValue / (price.Price / _divisor));
                            Log.Info("{0}|{1}|CheckSellEntry Entering short {2}@{3} BarHigh({4})",
                                _security, _id, unitSize, price.Price, _low);
                            _triggeredUnit = new DastanUnit(this, _tradingFeed, this, false, price.Price, target, unitSize);
                            _manager.AddStrategyUnit(_triggeredUnit);
                            _triggeredUnit.EnterUnit(price.TimeStamp);
                        }
                        else
                        {
                            Log.Debug("{0}|{1}|CheckSellEntry Disabled so filtered short entry at {2}",
                                _security, _id, price.Price);
                        }
                    }
                    return;
                }
            }
            else if (_phase == Phases.Triggered)
            {
                if (price.TimeStamp.TimeOfDay >= DastanManagement.TIME_EXIT_ALL)
                {
                    if (!_isExiting)
                    {
                        _isExiting = true;
                        Log.Info("{0}|{1}|CheckSellEntry Exiting triggered unit due to time > than exit time {2}",
                            _security, _id, DastanManagement.TIME_EXIT_ALL);
                        _triggeredUnit.ExitUnit(price.TimeStamp);
                    }
                }
                else if (_averageFilter == AverageFilter.Buy && _triggeredUnit != null)
                {
                    _triggeredUnit.OnBestPrice(price.Price, price.TimeStamp);
                }
            }
        }

        /// <summary>
        /// Asks the open unit to exit, once, for callers outside the trade flow. It waits up to one
        /// second for _lock, and does nothing if it can't get the lock or no unit is triggered.
        /// </summary>
        public void ExitUnit(System.DateTime timeStamp)
        {
            if (Monitor.TryEnter(_lock, 1000))
            {
                try
                {
                    if ((_phase == Phases.Triggered) && (_triggeredUnit != null))
                    {
                        if (!_isExiting)
                        {
                            _isExiting = true;
                            if (Log.IsInfoEnabled) Log.Info("{0}|{1}|ExitUnit exiting currently triggered unit at market",
                                _security, _id);
                            _triggeredUnit.ExitUnit(timeStamp);
                        }
                    }
                    else
                    {
                        if (Log.IsTraceEnabled) Log.Trace("{0}|{1}|ExitUnit can not exit when not triggered",
                            _security, _id);
                    }
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|ExitUnit couldn't enter lock after 1 second",
                        _security, _id);
            }
        }

        /// <summary>
        /// Sets the channel from the EntryBars 5-minute bars before barIndex. If
        /// TryGetPreviousHighLow can't supply them, the old channel stays, so before the first
        /// success both sides remain 0.
        /// </summary>
        void GetChannel(int barIndex)
        {
            double high;
            double low;
            if (_bars5min.TryGetPreviousHighLow(barIndex - 1, _numEntryBars, out high, out low))
            {
                // Notifies only when either side changes.
                if ((high != _high) || (low != _low))
                {
                    if (Log.IsDebugEnabled)
                        Log.Info("{0}|{1}|GetChannel has updated the channels"
                                           + " from High:{2:F2} Low:{3:F2}"
                                           + " to High:{4:F2} Low:{5:F2}",
                        _security, _id, _high, _low, high, low);

                    _high = high;
                    _low = low;
                    NotifyPropertyChanged("High");
                    NotifyPropertyChanged("Low");
                }
            }
        }

        /// <summary>
        /// Recomputes the fast average at a 1-minute bar index and sets the filter: Buy when it is
        /// above the slow reference, Sell when below, Flat when equal.
        /// </summary>
        void GetFilter(int barIndex)
        {
            // A simple average of 1-minute closes over FastEMA * 5 bars: FastEMA 4 covers 20
            // one-minute bars, the span of four 5-minute bars.
            _fastEMA = _bars1min.GetMovingAverage(barIndex, _periodFastEMA * BAR_SIZE, OHLCMinuteBars.Data.Close, OHLCMinuteBars.MAType.SMA);
            // The first call seeds the slow reference with the fast value, so the filter starts
            // Flat.
            if (_slowSMA == 0) _slowSMA = _fastEMA;
            NotifyPropertyChanged("MAFast");
            NotifyPropertyChanged("MASlow");

            if (_fastEMA > _slowSMA)
            {
                if (_averageFilter != AverageFilter.Buy)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug("{0}|{1}|GetFilter has updated from {2} to Buy Fast({3:F2}) Slow({4:F2})",
                            _security, _id, _averageFilter, _fastEMA, _slowSMA);
                    Filter = AverageFilter.Buy;
                }
            }
            else if (_fastEMA < _slowSMA)
            {
                if (_averageFilter != AverageFilter.Sell)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug("{0}|{1}|GetFilter has updated from {2} to Sell Fast({3:F2}) Slow({4:F2})",
                            _security, _id, _averageFilter, _fastEMA, _slowSMA);
                    Filter = AverageFilter.Sell;
                }
            }
            else
            {
                if (_averageFilter != AverageFilter.Flat)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug("{0}|{1}|GetFilter has updated from {2} to Flat Fast({3:F2}) Slow({4:F2})",
                            _security, _id, _averageFilter, _fastEMA, _slowSMA);
                    Filter = AverageFilter.Flat;
                }
            }
        }

        /// <summary>
        /// Called when the unit finishes: back to BuildingData with the unit cleared.
        /// _barsInitCount is kept, so if it still reaches EntryBars, the next trade goes straight
        /// to Analysing.
        /// </summary>
        public void OnTerrapinUnitComplete(DastanUnit unit)
        {
            lock (_lock)
            {
                Log.Info("{0}|{1}|OnTerrapinUnitComplete has recieved a completed unit"
                    + " with a profit of {2}", _security, _id, unit.Profit);
                Phase = Phases.BuildingData;
                _triggeredUnit = null;
                _isExiting = false;
            }
        }

        /// <summary>
        /// Called when the unit fails to fill: the strategy disables itself and stays in
        /// FillFailure until it is re-enabled.
        /// </summary>
        public void OnTerrapinUnitFailed(DastanUnit unit)
        {
            lock (_lock)
            {
                Log.Info("{0}|{1}|OnTerrapinUnitFailed has failed to"
                    + " fill a unit so is disabling this unit", _security, _id, unit.Profit);
                IsEnabled = false;
                // The channel is recomputed as for the next bar, and the count drops by one, so at
                // a count of EntryBars one more bar is needed after re-enabling before Analysing.
                GetChannel(_barIndex + 1);
                _barsInitCount--;
                Phase = Phases.FillFailure;
                _triggeredUnit = null;
                _isExiting = false;
            }
        }
    }
}
