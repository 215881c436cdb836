/*
 * Turns a stream of last-trade prices into one-minute bars and, once enough bars exist, watches
 * the RSI of closed bars for a double bottom below the lower RSI threshold or a double top above
 * the upper one, then enters against that move with a limit snatch order. OnPriceLast drives every
 * step under _lock: it feeds the bars, moves Phase through warm-up, analysis, the four pattern
 * phases and Triggered, and calls CheckBottom or CheckTop, which call EnterLong or EnterShort. The
 * snatch reports back through OnSnatchComplete or OnSnatchRejected. A fill is split into two
 * FractionUnits, and OnPriceLast keeps moving their exit targets to the weighted moving average
 * and to the opposite Bollinger band. The units report back through OnFractionUnitComplete and
 * OnFractionUnitFailed, which return the strategy to warm-up or to FillFailure.
 */
using System;
using System.ComponentModel;
using System.Threading;

using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Toolbox.Collections.TimeSeries;
using Belrarix.Structure.Finance.Strategies.LimitSnatcher;

using NLog;

namespace Belrarix.Structure.Finance.Strategies.FractionLive
{
    public class FractionStock : Strategy, INotifyPropertyChanged, IMarketUpdateLast, IFractionUnitCallback, ISnatched
    {
        /// <summary>
        /// Initialised lasts only until the first accepted tick; BuildingData and FillFailure count
        /// bars; Analysing computes indicators; Phase1 to Phase4 track a pattern; Triggered runs
        /// from an accepted Snatch until both units close; DoneForTheDay follows a tick the bars
        /// refuse.
        /// </summary>
        public enum Phases
        {
            Initialised,
            BuildingData,
            Analysing,
            Phase1,
            Phase2,
            Phase3,
            Phase4,
            Triggered,
            FillFailure,
            DoneForTheDay
        }
        /// <summary>
        /// These are added as hours to the first tick's date, so the bars span 08:00 to 16:30 of
        /// that day.
        /// </summary>
        private const double BARS_START = 8.0d;
        private const double BARS_END = 16.5;

        private const double BAR_SIZE = 1.0d;
        private const double RSI_MID = 50.0d;
        /// <summary>
        /// Once a pattern phase is under way, these fixed levels, not RSITop and RSIBottom, choose
        /// the checker. At 60 or above CheckTop runs, at 40 or below CheckBottom runs, and anything
        /// between sends the phase back to Analysing.
        /// </summary>
        private const double RSI_RESISTANCE_CUTOFF = 60.0d;
        private const double RSI_SUPPORT_CUTOFF = 40.0d;

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Backing delegate for PropertyChanged, changed only through the compare-exchange loops in
        /// the event accessors.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        private Guid _databaseId;
        private FractionManagement _manager;
        private ITradingFeedAdaptor _tradingFeed;
        private StockSecurity _security;
        private StockListing _listing;
        private Phases _phase;
        /// <summary>
        /// Created on the first accepted tick and never reassigned in this class, so every later
        /// tick is binned against that first day's window.
        /// </summary>
        private OHLCMinuteBars _bars;
        /// <summary>
        /// Guards the tick handler, the IsEnabled and Account setters and both unit callbacks.
        /// OnPriceLast only tries to take it for 10 ms.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Prefix for every log line. The constructor builds it from the five parameters alone,
        /// while each parameter setter replaces it with ToString, which also leads with the
        /// security.
        /// </summary>
        private string _settings;
        private bool _isEnabled;
        private string _account;
        /// <summary>
        /// Money per entry. It is divided by the pattern's Phase3 price, in major units, to get the
        /// order quantity.
        /// </summary>
        private int _unitValue;

        private int _rsiTop;
        private int _rsiBottom;
        private int _rsiRetrace;
        private int _bollyPeriod;
        private double _bollyStdDevs;

        /// <summary>
        /// Set to 100 for GBX securities so that a price in pence is turned into pounds before
        /// sizing, and to 1 otherwise.
        /// </summary>
        private int _divisor;
        private double _last;
        private double _rsi;
        private double _bollyHigh;
        private double _bollyLow;
        private double _movingAverage;
        private double _mid;

        /// <summary>
        /// Index of the bar last handled. It is -1 until the first tick, and any change in it marks
        /// a newly opened bar.
        /// </summary>
        private int _barIndex;
        /// <summary>
        /// Bars counted during warm-up, capped at BollyPeriod + 1. Analysing starts once the count
        /// passes BollyPeriod.
        /// </summary>
        private int _barsInitCount;
        /// <summary>
        /// Pattern anchors. Phase1 holds the first extreme's RSI and price, Phase2 the RSI of the
        /// counter-move, Phase3 the second extreme's RSI and price, and Phase4 the RSI of the move
        /// away from it.
        /// </summary>
        private double _phase1RSI;
        private double _phase1Price;
        private double _phase2RSI;
        private double _phase3RSI;
        private double _phase3Price;
        private double _phase4RSI;
        private double _triggerBarCount;
        /// <summary>
        /// The two exit units built from one filled entry. Each is set back to null when it
        /// completes or fails.
        /// </summary>
        private FractionUnit _triggeredUnit1;
        private FractionUnit _triggeredUnit2;
        /// <summary>
        /// Built once and reused for every entry, with this instance passed as its ISnatched
        /// callback.
        /// </summary>
        private LimitSnatchOrder _entryOrder;

        /// <summary>
        /// The strategy starts disabled, so the pattern logic runs but places no order until
        /// IsEnabled is set. Orders always go to the security's BATE listing, whatever other
        /// listings it has.
        /// </summary>
        public FractionStock(FractionManagement manager, ITradingFeedAdaptor tradingFeed, StockSecurity security, Guid databaseId, string account, int unitValue, int rsiTop, int rsiBottom, int rsiRetrace, int bollyPeriod, double bollyStdDevs)
            : base(security)
        {
            _isEnabled = false;
            _manager = manager;
            _tradingFeed = tradingFeed;
            DatabaseId = databaseId;
            Account = account;
            this._security = security;
            this._unitValue = unitValue;
            this._rsiTop = rsiTop;
            this._rsiBottom = rsiBottom;
            this._rsiRetrace = rsiRetrace;
            this._bollyPeriod = bollyPeriod;
            this._bollyStdDevs = bollyStdDevs;
            _entryOrder = new LimitSnatchOrder(tradingFeed, this);


            // With top 70, bottom 30, retrace 10, period 20 and 2 deviations this gives
            // "70:30:10:20:2".
            this._settings = string.Format("{0}:{1}:{2}:{3}:{4}",
                _rsiTop, _rsiBottom, _rsiRetrace, _bollyPeriod, _bollyStdDevs);
            _listing = security.Listings[ExchangeMIC.BATE];
            this.Phase = Phases.Initialised;
            // The first tick overwrites this with its own bar index, so warm-up counts only the
            // bars that open after that tick.
            _barIndex = -1;
            if (security.Currency == Currency.GBX)
                _divisor = 100;
            else
                _divisor = 1;
            Log.Info("{0}|{1}|FractionStock Creating Fraction strategy with a unit value of {2} with Account({3}) DatabaseId({4})", _strategyIdString, _settings, unitValue, account, databaseId);
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // This adds the handler lock-free. It retries the combine until no other thread
                // has swapped _propertyChanged in between.
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref _propertyChanged,
                        (PropertyChangedEventHandler) Delegate.Combine(comparand, value), comparand);
                } while (handler != comparand);
            }
            // Delegate.Remove returns the list unchanged when the handler is absent, so the
            // exchange succeeds at once and the loop ends after one pass.
            remove
            {
                PropertyChangedEventHandler handler = _propertyChanged;
                PropertyChangedEventHandler comparand;
                do
                {
                    comparand = handler;
                    handler = Interlocked.CompareExchange(ref _propertyChanged,
                        (PropertyChangedEventHandler) Delegate.Remove(comparand, value), comparand);
                } while (handler != comparand);
            }
        }

        public Guid DatabaseId { get { return _databaseId; } private set { _databaseId = value; } }
        public string Name { get { return this.ToString(); } }
        /// <summary>
        /// The getter reads without the lock. Disabling only blocks new entries in EnterLong and
        /// EnterShort; the Triggered branch keeps updating open units. The notification runs after
        /// the lock is released, except when the setter is called from OnFractionUnitFailed, which
        /// already holds the lock.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                lock (_lock)
                {
                    _isEnabled = value;
                    // Re-enabling after a fill failure restarts the warm-up phase, under the lock
                    // the ticks take.
                    if (value && _phase == Phases.FillFailure)
                    {
                        Log.Info("{0}|{1}|IsEnabled User has re-enabled after a fill failure", _security, _settings);
                        Phase = Phases.BuildingData;
                    }
                }
                Log.Info("{0}|{1}|IsEnabled {2} ", _security, _settings, value ? "enabled" : "disabled");
                NotifyPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// The value is read when the next entry is sent to Snatch.
        /// </summary>
        public string Account
        {
            get
            {
                return _account;
            }
            set
			{
                if (Log.IsInfoEnabled)
				    Log.Info("{0}|{1}|Account changing from {2} to {3}", new object[]{_security, _settings, _account, value});
                lock (_lock)
                {
                    _account = value;
                }
				NotifyPropertyChanged("Account");
			}
        }
        /// <summary>
        /// Affects only the quantity of the next entry; open units are sized from their fill.
        /// </summary>
        public int UnitValue
        {
            get
            {
                return _unitValue;
            }
            set
            {
                Log.Info("{0}|{1}|UnitValue changing from {2} to {3}", new object[] { _strategyIdString, _settings, _unitValue, value });
                _unitValue = value;
                NotifyPropertyChanged("UnitValue");
            }
        }
        /// <summary>
        /// Every set logs and raises PropertyChanged, even when the value does not change. When the
        /// setter runs from OnPriceLast, the handlers run inside _lock.
        /// </summary>
        public Phases Phase
        {
            get
            {
                return _phase;
            }
            private set
            {
                Log.Info("{0}|{1}|Phase changing from {2} to {3}", new object[] { _strategyIdString, _settings, _phase, value });
                _phase = value;
                NotifyPropertyChanged("Phase");
            }
        }
        /// <summary>
        /// Read on each tick in Analysing and in CheckTop's Phase1 and Phase3 tests. Like the other
        /// parameter setters, it also raises a change for "Security" and rewrites _settings through
        /// ToString.
        /// </summary>
        public int RSITop
        {
            get
            {
                return _rsiTop;
            }
            set
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|RSITop changing from {2} to {3}", new object[] { _strategyIdString, _settings, _rsiTop, value });
                _rsiTop = value;
                _settings = this.ToString();
                NotifyPropertyChanged("RSITop");
                NotifyPropertyChanged("Security");
            }
        }
        public int RSIBottom
        {
            get
            {
                return _rsiBottom;
            }
            set
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|RSIBottom changing from {2} to {3}", new object[] { _strategyIdString, _settings, _rsiBottom, value });
                _rsiBottom = value;
                _settings = this.ToString();
                NotifyPropertyChanged("RSIBottom");
                NotifyPropertyChanged("Security");
            }
        }
        /// <summary>
        /// A double pattern needs a counter-move of at least this many RSI points and then a second
        /// move of at least half of it.
        /// </summary>
        public int RSIRetrace
        {
            get
            {
                return _rsiRetrace;
            }
            set
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|RSIRetrace changing from {2} to {3}", new object[] { _strategyIdString, _settings, _rsiRetrace, value });
                _rsiRetrace = value;
                _settings = this.ToString();
                NotifyPropertyChanged("RSIRetrace");
                NotifyPropertyChanged("Security");
            }
        }
        /// <summary>
        /// Also sets the warm-up length and the RSI lookback. Raising it after warm-up does not
        /// send the strategy back to BuildingData; the new value reaches the indicator calls on the
        /// next tick.
        /// </summary>
        public int BollyPeriod
        {
            get
            {
                return _bollyPeriod;
            }
            set
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|BollyPeriod changing from {2} to {3}", new object[] { _strategyIdString, _settings, _bollyPeriod, value });
                _bollyPeriod = value;
                _settings = this.ToString();
                NotifyPropertyChanged("BollyPeriod");
                NotifyPropertyChanged("Security");
            }
        }
        /// <summary>
        /// Band width in standard deviations. The bands feed unit 2's exit target.
        /// </summary>
        public double BollySTDEV
        {
            get
            {
                return _bollyStdDevs;
            }
            set
            {
                if (Log.IsDebugEnabled)
                    Log.Debug("{0}|{1}|BollySTDEV changing from {2} to {3}", new object[] { _strategyIdString, _settings, _bollyStdDevs, value });
                _bollyStdDevs = value;
                _settings = this.ToString();
                NotifyPropertyChanged("BollySTDEV");
                NotifyPropertyChanged("Security");
            }
        }
        /// <summary>
        /// Set at the end of each accepted tick. Inside the handler _last therefore still holds the
        /// previous tick's price, which is what the entry logs print and what Triggered compares
        /// against.
        /// </summary>
        public double Last
        {
            get { return _last; }
            private set
            {
                _last = value;
                NotifyPropertyChanged("Last");
            }
        }
        public double BollyHigh
        {
            get { return _bollyHigh; }
            private set
            {
                _bollyHigh = value;
                NotifyPropertyChanged("BollyHigh");
            }
        }
        public double BollyLow
        {
            get { return _bollyLow; }
            private set
            {
                _bollyLow = value;
                NotifyPropertyChanged("BollyLow");
            }
        }
        public double Average
        {
            get { return _movingAverage; }
            private set
            {
                _movingAverage = value;
                NotifyPropertyChanged("Average");
            }
        }
        public double RSI
        {
            get { return _rsi; }
            private set
            {
                // The trace format has _last appended to it, so the line shows the previous tick's
                // price.
                if (Log.IsTraceEnabled) Log.Trace("{0}|{1}| {2}:RSI:Last |{3}|" + _last, _strategyIdString, _settings, _security, value);
                _rsi = value;
                NotifyPropertyChanged("RSI");
            }
        }

        /// <summary>
        /// Also serves as Name and, after any parameter change, as the log prefix.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                _security.ToString(),
                _rsiTop, _rsiBottom, _rsiRetrace, _bollyPeriod, _bollyStdDevs
               );
        }
        /// <summary>
        /// Handlers run synchronously on the calling thread. From OnPriceLast that is inside _lock,
        /// so a slow handler holds up ticks, and other threads give up on the lock after 10 ms.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            // _propertyChanged is read once, so a handler removed meanwhile cannot leave it null for the call.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnPriceLast(IStock stock, PriceVolume last)
        {
            // Ticks before the management start time are dropped before the lock is taken, so they
            // can never create the bars.
            if (last.TimeStamp.TimeOfDay < FractionManagement.TIME_BARS_START)
                return;
            int barIndex;
            // A tick that cannot get the lock within 10 ms is dropped with only a trace line. Its
            // price never reaches the bars or Last.
            if (Monitor.TryEnter(_lock, 10))
            {
                try
                {
                    // The first tick fixes the bar window to its own date. _barIndex is seeded
                    // from that tick so that warm-up counts only later bars.
                    if (_bars == null)
                    {
                        _bars = new OHLCMinuteBars(last.TimeStamp.Date.AddHours(BARS_START), last.TimeStamp.Date.AddHours(BARS_END), TimeSpan.FromMinutes(BAR_SIZE));
                        if (Log.IsInfoEnabled)
                        {
                            Log.Info("{0}|{1}|OnPriceLast Initialising price bars to {2} minutes between {3} and {4}",
                                _strategyIdString,
                                _settings,
                                _bars.BarSize,
                                _bars.StartTime,
                                _bars.EndTime);
                        }
                        _bars.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex);
                        _barIndex = barIndex;
                    }
                    else if (!_bars.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex))
                    {
                        // When the bars refuse a tick, the phase moves to DoneForTheDay and the
                        // method returns before the switch, so Last is not updated.
                        if (Phase != Phases.DoneForTheDay)
                            Phase = Phases.DoneForTheDay;
                        return;
                    }
                    switch (_phase)
                    {
                        // Counting starts on the next tick, so the tick that created the bars adds
                        // nothing to the warm-up.
                        case Phases.Initialised:
                            Phase = Phases.BuildingData;
                            break;
                        // FillFailure shares the warm-up count. After a failure the strategy
                        // therefore goes back to Analysing by itself once the count passes
                        // BollyPeriod again, even while disabled.
                        case Phases.FillFailure:
                        case Phases.BuildingData:
                            if (barIndex != _barIndex)
                            {
                                // The count grows by the gap in bar index, not by one per tick.
                                // Example with BollyPeriod 20: the count is 18 and the index jumps
                                // from 40 to 43, so 3 + 18 = 21 > 20 and the count is capped at
                                // 21.
                                var newBars = barIndex - _barIndex;
                                if (newBars + _barsInitCount > _bollyPeriod) // cap barcount to bollyPeriod + 1
                                    _barsInitCount = _bollyPeriod + 1;
                                else
                                    _barsInitCount += newBars;
                                _barIndex = barIndex;
                            }
                            // Once the count is capped at BollyPeriod + 1 this test holds on every
                            // later tick. A return to BuildingData after a trade therefore reaches
                            // Analysing on the next tick; only the decrement in
                            // OnFractionUnitFailed makes it wait for one more bar.
                            if (_barsInitCount > _bollyPeriod)
                            {
                                Phase = Phases.Analysing;
                                _mid = _bars.Mid;
                            }
                            break;
                        case Phases.Analysing:
                            if (barIndex != _barIndex)
                            {
                                _barIndex = barIndex;
                                _triggerBarCount = 0;
                                // The RSI is taken on the bar that has just closed (barIndex - 1),
                                // so the still-forming bar does not move it. The Phase1 to Phase4
                                // branch below does the same.
                                RSI = _bars.GetRSI(barIndex - 1, _bollyPeriod, OHLCMinuteBars.Data.Close);
                            }
                            // The bands are taken on the current, still-forming bar and refreshed
                            // on every tick, unlike the RSI, which changes only when a bar opens.
                            double high;
                            double low;
                            double ma;
                            _bars.GetBollingerBands(barIndex, _bollyPeriod, _bollyStdDevs, out high, out ma, out low, OHLCMinuteBars.Data.Mid, OHLCMinuteBars.MAType.WMA);
                            BollyHigh = high;
                            BollyLow = low;
                            Average = ma;

                            // CheckTop or CheckBottom is called on every tick while the RSI sits
                            // past a configured threshold. The first call moves the phase to
                            // Phase1, and from then on the pattern branch below re-checks only
                            // when a bar opens.
                            if (_rsi >= _rsiTop)
                            {
                                CheckTop(last.Price);
                            }
                            else if (_rsi <= _rsiBottom)
                            {
                                CheckBottom(last.Price);
                            }
                            break;
                        // Pattern phases act only when a bar opens. Each step therefore uses the
                        // RSI of the bar just closed and the price of the first tick in the new
                        // bar.
                        case Phases.Phase1:
                        case Phases.Phase2:
                        case Phases.Phase3:
                        case Phases.Phase4:
                            if (barIndex != _barIndex)
                            {
                                _barIndex = barIndex;
                                _triggerBarCount++;
                                RSI = _bars.GetRSI(barIndex - 1, _bollyPeriod, OHLCMinuteBars.Data.Close);
                                // The checker is picked from the RSI alone. An RSI of 60 or more
                                // during a bottom pattern hands the current phase and its anchors
                                // to CheckTop, and an RSI of 40 or less during a top pattern hands
                                // them to CheckBottom.
                                if (_rsi >= RSI_RESISTANCE_CUTOFF)
                                    CheckTop(last.Price);
                                else if (_rsi <= RSI_SUPPORT_CUTOFF)
                                    CheckBottom(last.Price);
                                else
                                    Phase = Phases.Analysing;
                            }
                            break;
                        case Phases.Triggered:
                            // Units are updated when a bar opens or when the price differs from
                            // the previous accepted tick; repeated prices within a bar are
                            // skipped.
                            if (barIndex != _barIndex || last.Price != _last)
                            {
                                _barIndex = barIndex;

                                _bars.GetBollingerBands(barIndex, _bollyPeriod, _bollyStdDevs, out high, out ma, out low, OHLCMinuteBars.Data.Mid, OHLCMinuteBars.MAType.WMA);
                                BollyHigh = high;
                                BollyLow = low;
                                Average = ma;
                                // Unit 1's target follows the moving average on every update.
                                if (_triggeredUnit1 != null)
                                {
                                    _triggeredUnit1.ExitTarget = ma;
                                    _triggeredUnit1.OnBestPrice(last.Price, last.TimeStamp);
                                }
                                if (_triggeredUnit2 != null)
                                {
                                    // The unit exits on the opposite side to the entry, but
                                    // IsBuy is its position's side: a long sells at the upper
                                    // band, and a short buys back at the lower band.
                                    if (_triggeredUnit2.IsBuy) // opposite sided!
                                        _triggeredUnit2.ExitTarget = high;
                                    else
                                        _triggeredUnit2.ExitTarget = low;
                                    // Each unit gets the tick after its target has moved, so the
                                    // new target already applies to this price.
                                    _triggeredUnit2.OnBestPrice(last.Price, last.TimeStamp);
                                }
                            }
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    Last = last.Price;
                }
                finally
                {
                    // Released in finally, so an exception from the switch or from a unit cannot
                    // leave the lock held.
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                if (Log.IsTraceEnabled)
                    Log.Trace("{0}|{1}|OnPriceLast couldn't enter lock after 10 milliseconds", _strategyIdString, _settings);
            }
        }

        /// <summary>
        /// Walks a double bottom one closed bar at a time and returns true only if the entry
        /// reached Triggered. Example with RSIBottom 30 and RSIRetrace 10: RSI 28 starts Phase1 and
        /// 25 lowers the anchor. 27 moves to Phase2, and the rebound peaks at 36. A fall to 33
        /// passes 36 - 25 = 11 &gt;= 10 and starts Phase3 at 33, and a dip to 31 lowers that
        /// anchor. A rise to 37 then clears 37 - 31 = 6 &gt;= 5, so EnterLong runs if the Phase3
        /// price is below the Phase1 price, and otherwise the phase becomes Phase4.
        /// </summary>
        private bool CheckBottom(double price)
        {
            switch (_phase)
            {
                // Reached from Analysing, or from any phase other than Phase1 to Phase4, and
                // starts a fresh pattern at this bar.
                default:
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    break;
                case Phases.Phase1:
                    // if its still going lower...
                    if (_rsi > _rsiBottom) // has the RSI came off the bottom without bouncing?
                    {
                        Phase = Phases.Analysing; // back to analysing
                    }
                    else if (_rsi <= _phase1RSI) // is the RSI still falling?
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                    }
                    else
                    {
                        _phase2RSI = _rsi;
                        Phase = Phases.Phase2;
                    }
                    break;
                case Phases.Phase2:
                    // In Phase2 the RSI may rise past RSIBottom without a reset; only the 40
                    // cutoff in OnPriceLast ends the pattern here.
                    if (_rsi >= _phase2RSI) // is the RSI still rising?
                    {
                        _phase2RSI = _rsi;
                    }
                    else if (_rsi < _phase1RSI) // is the RSI now lower than the first bottom
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_phase2RSI - _phase1RSI >= _rsiRetrace) // has the RSI rebounded by the retrace amount?
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        Phase = Phases.Phase3;
                    }
                    else
                    {
                        // A fall that comes before the rebound has reached RSIRetrace restarts
                        // Phase1 at the current bar. Example with Phase1 at 25 and a retrace of
                        // 10: a peak of 33 and then 31 gives 33 - 25 = 8 < 10, so Phase1 restarts
                        // at 31.
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    break;
                case Phases.Phase3:
                    if (_rsi < _phase1RSI) // has the RSI fallen below the start bottom
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_rsi <= _phase3RSI && _rsi >= _phase1RSI) // has the RSI fallen back, without below the start?
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        // don't change phase, we're still looking for it to come back up
                    }
                    else if (_rsi - _phase3RSI >= _rsiRetrace / 2.0) // has the RSI risen again by the half range?
                    {
                        _phase4RSI = _rsi;
                        // The entry needs a lower price at a higher RSI low. RSIRetrace / 2.0 is a
                        // real division, so a retrace of 5 needs a rise of 2.5 points.
                        if (_phase3Price < _phase1Price)
                        {
                            EnterLong(price);
                            // Returns false when EnterLong was filtered or the snatch was refused;
                            // the phase then stays at Phase3.
                            return _phase == Phases.Triggered;
                        }
                        else
                        {
                            Phase = Phases.Phase4;
                        }
                    }
                    else if (_phase3RSI > _rsiBottom)
                    {
                        // Reached when the RSI rose by less than half the retrace. The pattern is
                        // dropped if the second low sat above RSIBottom; otherwise it waits in
                        // Phase4 with the current RSI as its anchor.
                        Phase = Phases.Analysing;
                    }
                    else
                    {
                        _phase4RSI = _rsi;
                        Phase = Phases.Phase4;
                    }
                    break;
                case Phases.Phase4:
                    if (_rsi < _phase1RSI) // has the RSI fallen below the start bottom
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_rsi < _phase4RSI)// has the RSI fallen a little more?
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1; // NEED TO RESET PHASE 1 OTHERWISE WE MIGHT SWITCH DIRECTIONS NEXT TIME WITHOUT CHANGING PHASE1PRICE AND RSI, OR KEEPING INACCURATE VARS
                    }
                    else
                    {
                        // Example with RSIRetrace 10, RSIBottom 30 and Phase1 at 25: a second low
                        // of 28 followed by 29 is a rise of 1, so Phase3 waits in Phase4 at 29. A
                        // next bar at 34 passes 34 - 28 = 6 >= 5 and enters long if the Phase3
                        // price is below the Phase1 price.
                        _phase4RSI = _rsi;
                        if (_phase4RSI - _phase3RSI >= _rsiRetrace / 2.0) // has the RSI risen again by the half range?
                        {
                            if (_phase3Price < _phase1Price)
                            {
                                EnterLong(price);
                                return _phase == Phases.Triggered;
                            }
                            else
                            {
                                Phase = Phases.Phase4;
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Mirror of CheckBottom for a double top, ending in EnterShort only when the second high's
        /// price is above the first. Example with RSITop 70 and RSIRetrace 10: 72 starts Phase1, 75
        /// raises it and 73 moves to Phase2. The drop bottoms at 64, and 67 passes 75 - 64 = 11
        /// &gt;= 10 to start Phase3. 69 raises that anchor, and 63 then clears 69 - 63 = 6 &gt;= 5.
        /// </summary>
        private bool CheckTop(double price)
        {
            switch (_phase)
            {
                default:
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    break;
                case Phases.Phase1:
                    // if its still going higher...
                    if (_rsi < _rsiTop) // has the RSI came off the top without bouncing?
                    {
                        Phase = Phases.Analysing; // start again
                    }
                    else if (_rsi >= _phase1RSI) // is the RSI still going up
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                    }
                    else
                    {
                        _phase2RSI = _rsi;
                        Phase = Phases.Phase2;
                    }
                    break;
                case Phases.Phase2:
                    if (_rsi <= _phase2RSI) // is the RSI still going down?
                    {
                        _phase2RSI = _rsi;
                    }
                    else if (_rsi > _phase1RSI) // is the RSI now higher than the first top
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_phase1RSI - _phase2RSI >= _rsiRetrace) // has the RSI bounced back down by the required amount?
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        Phase = Phases.Phase3;
                    }
                    else
                    {
                        // Example with Phase1 at 75: a fall to 68 and then 70 gives 75 - 68 = 7 <
                        // 10, so Phase1 restarts at 70. The next bar then falls back to Analysing
                        // unless its RSI is at or above RSITop.
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    break;
                case Phases.Phase3:
                    if (_rsi > _phase1RSI) // has the RSI gone higher than the first peak 
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_rsi >= _phase3RSI && _rsi <= _phase1RSI) // has the RSI risen back, without going above the start?
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                    }
                    else if (_phase3RSI - _rsi >= _rsiRetrace / 2.0) // has the RSI fallen again by the half range?
                    {
                        _phase4RSI = _rsi;
                        if (_phase3Price > _phase1Price)
                        {
                            EnterShort(price);
                            return _phase == Phases.Triggered;
                        }
                        else
                        {
                            Phase = Phases.Phase4;
                        }
                    }
                    else if (_phase3RSI < _rsiTop)
                    {
                        // As in CheckBottom, a small fall drops the pattern when the second high
                        // sat below RSITop and otherwise waits in Phase4.
                        Phase = Phases.Analysing;
                    }
                    else
                    {
                        _phase4RSI = _rsi;
                        Phase = Phases.Phase4;
                    }
                    break;
                case Phases.Phase4:
                    if (_rsi > _phase1RSI) // has the RSI risen higher than the start?
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                    }
                    else if (_rsi > _phase4RSI)// has the RSI risen a little more?
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1; // NEED TO RESET PHASE 1 OTHERWISE WE MIGHT SWITCH DIRECTIONS NEXT TIME WITHOUT CHANGING PHASE1PRICE AND RSI, OR KEEPING INACCURATE VARS
                    }
                    else
                    {
                        _phase4RSI = _rsi;
                        // The fall is measured from the second peak, with the same halving of the
                        // retrace.
                        if (_phase3RSI - _phase4RSI >= _rsiRetrace / 2.0) // has the RSI fallen again by the half range?
                        {
                            if (_phase3Price > _phase1Price)
                            {
                                EnterShort(price);
                                return _phase == Phases.Triggered;
                            }
                            else
                            {
                                Phase = Phases.Phase4;
                            }
                        }
                    }
                    break;
            }
            return false;
        }
        private void EnterLong(double price)
        {
            // The phase check stops a second entry while a snatch is already live. A disabled
            // strategy still runs the pattern logic but places no order, and the phase is left as
            // it was.
            if (_isEnabled && Phase != Phases.Triggered)
            {
                // Sizing uses the Phase3 price, not the entry price. Example: UnitValue 1000 and a
                // Phase3 price of 250 GBX give 250 / 100 = 2.5 and 1000 / 2.5 = 400. The cast to
                // uint truncates any fraction.
                var units = (uint)(_unitValue / (_phase3Price/_divisor));
                string reason;
                // The price is rounded to the listing's tick size. A false return leaves the phase
                // unchanged, so the pattern carries on from Phase3 or Phase4 on later bars.
                if (_entryOrder.Snatch(
                    _account,
                    _listing,
                    true,
                    _listing.TickSize.Round(price),
                    units,
                    Destinations.BATE_CYCLE,
                    out reason))
                {
                    // Triggered is set as soon as Snatch accepts the order, before any fill; the
                    // units are built only in OnSnatchComplete.
                    Phase = Phases.Triggered;
                    Log.Info("{0}|{1}|EnterLong Snatching {2}@{3} Phase1RSI({4}) Phase2RSI({5}) Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ",
                        _strategyIdString,
                        _settings,
                        units,
                        _last,
                        _phase1RSI,
                        _phase2RSI,
                        _phase3RSI,
                        _phase4RSI,
                        _phase1Price,
                        _phase3Price
                        );
                }
                else
                {
                    Log.Info("{0}|{1}|EnterLong Failed to snatch entery order for {2}@{3} Message({10}) Phase1RSI({4}) Phase2RSI({5})  Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ",
                        _strategyIdString,
                        _settings,
                        units,
                        _last,
                        _phase1RSI,
                        _phase2RSI,
                        _phase3RSI,
                        _phase4RSI,
                        _phase1Price,
                        _phase3Price,
                        reason
                        );
                }
            }
            else
            {
                Log.Debug("{0}|{1}|EnterLong Disabled so filtered long entry at {2}", _strategyIdString, _settings, _last);
            }
        }
        /// <summary>
        /// Same sizing, rounding and routing as EnterLong, but on the sell side; the Triggered
        /// check likewise blocks a second entry.
        /// </summary>
        private void EnterShort(double price)
        {
            if (_isEnabled && Phase != Phases.Triggered)
            {
                var units = (uint)(_unitValue / (_phase3Price/_divisor));
                string reason;
                if (_entryOrder.Snatch(
                    _account,
                    _listing,
                    false,
                    _listing.TickSize.Round(price),
                    units,
                    Destinations.BATE_CYCLE,
                    out reason))
                {
                    Phase = Phases.Triggered;
                    Log.Info("{0}|{1}|EnterShort Snatching {2}@{3} Phase1RSI({4}) Phase2RSI({5}) Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ",
                        _strategyIdString,
                        _settings,
                        units,
                        _last,
                        _phase1RSI,
                        _phase2RSI,
                        _phase3RSI,
                        _phase4RSI,
                        _phase1Price,
                        _phase3Price
                        );
                }
                else
                {
                    Log.Info("{0}|{1}|EnterShort Failed to snatch entery order for {2}@{3} Message({10}) Phase1RSI({4}) Phase2RSI({5})  Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ",
                        _strategyIdString,
                        _settings,
                        units,
                        _last,
                        _phase1RSI,
                        _phase2RSI,
                        _phase3RSI,
                        _phase4RSI,
                        _phase1Price,
                        _phase3Price,
                        reason
                        );
                }
            }
            else
            {
                Log.Debug("{0}|{1}|EnterShort Disabled so filtered long entry at {2}", _strategyIdString, _settings, _last);
            }
        }

        /// <summary>
        /// A unit that matches neither field changes nothing but still reaches the final check. The
        /// return to BuildingData keeps the warm-up count, so analysis resumes on the next accepted
        /// tick.
        /// </summary>
        public void OnFractionUnitComplete(FractionUnit unit)
        {
            lock (_lock)
            {
                if (unit == _triggeredUnit1)
                {
                    if (Log.IsInfoEnabled) Log.Info("{0}|{1}|OnFractionUnitComplete recieved completed unit 1 with a profit of {2}", _strategyIdString, _settings, unit.Profit);
                    _triggeredUnit1 = null;
                }
                else if (unit == _triggeredUnit2)
                {
                    if (Log.IsInfoEnabled) Log.Info("{0}|{1}|OnFractionUnitComplete recieved completed unit 2 with a profit of {2}", _strategyIdString, _settings, unit.Profit);
                    _triggeredUnit2 = null;
                }

                if (_triggeredUnit1 == null && _triggeredUnit2 == null)
                {
                    Phase = Phases.BuildingData;
                }
            }
        }
        /// <summary>
        /// Typically this will be caused by the fraction unit's first fill not filling up within the timeout we specify
        /// </summary>
        /// <param name="unit"></param>
        public void OnFractionUnitFailed(FractionUnit unit)
        {
            // The IsEnabled setter below takes this lock again, which Monitor allows on the same
            // thread.
            lock (_lock)
            {
                if (unit == _triggeredUnit1)
                {
                    if (Log.IsErrorEnabled) Log.Error("{0}|{1}|OnFractionUnitFailed has failed to fill unit 1 so is disabling this strategy", _strategyIdString, _settings);
                    _triggeredUnit1 = null;
                }
                else if (unit == _triggeredUnit2)
                {
                    if (Log.IsErrorEnabled) Log.Error("{0}|{1}|OnFractionUnitFailed has failed to fill unit 2 so is disabling this strategy", _strategyIdString, _settings);
                    _triggeredUnit2 = null;
                }
                // Any failed unit disables the strategy, even while the other unit is still open.
                // Re-enabling while the phase is FillFailure restarts warm-up.
                IsEnabled = false;
                // Triggered is left only once neither unit is open, so the other unit keeps its
                // exit updates.
                if (_triggeredUnit1 == null && _triggeredUnit2 == null)
                {
                    // This takes the count from BollyPeriod + 1 down to BollyPeriod, so the
                    // FillFailure branch in OnPriceLast needs one new bar before Analysing
                    // resumes.
                    _barsInitCount--;
                    Phase = Phases.FillFailure;
                }
            }
        }

        public new string Id
        {
            get { return base.Id; }
        }

        public void OnSnatchComplete(LimitSnatchOrder snatcher, Order order)
        {
            // The assert runs only in debug builds. It expects no unit to be open when an entry
            // completes.
            System.Diagnostics.Debug.Assert(snatcher == _entryOrder && _triggeredUnit1 == null && _triggeredUnit2 == null);
            // An IOC entry that filled nothing holds no position, so as on a rejection the
            // strategy goes back to warm-up.
            if (order.QuantityFilled == 0)
            {
                Phase = Phases.BuildingData;
                return;
            }
            // Integer halving puts the odd share in unit 2: 401 filled gives 200 and 201, and 1
            // filled gives 0 and 1.
            var unitQuantityFilled = order.QuantityFilled / 2;
            // Unit 1 exits on the side opposite the entry, aimed at the moving average from the
            // last tick. It is added to the manager before its entry is recorded at the average
            // fill price and time.
            _triggeredUnit1 = new FractionUnit(this, _tradingFeed, _settings, !order.IsBuy, order.Price, _movingAverage, unitQuantityFilled, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
            _manager.AddStrategyUnit(_triggeredUnit1);
            _triggeredUnit1.RegisterEntry(order.PriceAverage, order.TimeUpdated);
            unitQuantityFilled = order.QuantityFilled - unitQuantityFilled;
            // Unit 2 aims at the opposite band: a buy entry gets a sell unit at the upper band,
            // and a sell entry gets a buy unit at the lower band.
            if (order.IsBuy)
            {
                _triggeredUnit2 = new FractionUnit(this, _tradingFeed, _settings, false, order.Price, _bollyHigh, unitQuantityFilled, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
            }
            else
            {
                _triggeredUnit2 = new FractionUnit(this, _tradingFeed, _settings, true, order.Price, _bollyLow, unitQuantityFilled, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
            }
            _manager.AddStrategyUnit(_triggeredUnit2);
            _triggeredUnit2.RegisterEntry(order.PriceAverage, order.TimeUpdated);
        }

        /// <summary>
        /// A rejected entry returns to warm-up. With the count still past BollyPeriod, the next
        /// accepted tick goes straight to Analysing.
        /// </summary>
        public void OnSnatchRejected(LimitSnatchOrder snatcher, Order order)
        {
            System.Diagnostics.Debug.Assert(snatcher == _entryOrder);
            Phase = Phases.BuildingData;
        }

    }
}
