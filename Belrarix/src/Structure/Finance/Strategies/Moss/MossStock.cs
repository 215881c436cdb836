using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.LimitSnatcher;
using Belrarix.Toolbox.Collections.TimeSeries;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.Moss
{
    /// <summary>
    /// Runs one RSI/Bollinger retrace strategy on one stock. Ticks drive a phase machine:
    /// BuildingData, then Analysing, then Phase1 to Phase4, then Triggered. A filled entry is split
    /// into two MossUnit exits. _lock guards the phase and bar state shared by tick and unit
    /// callbacks.
    /// </summary>
    public class MossStock : Strategy, INotifyPropertyChanged, IMarketUpdateLast, IMossUnitCallback, ISnatched 
    {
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

        // Window of time to measure RSI
        private const double BARS_START = 8;
        private const double BARS_END = 16.5;
        private const double BAR_SIZE = 1;

        private const double RSI_MID = 50;
        /// <summary>
        /// This also works as the lower bound that keeps an overbought pattern alive after the
        /// first bar.
        /// </summary>
        private const double RSI_RESISTANCE_CUTOFF = 60; // The price is high enough that when buying we must be done for the day
        /// <summary>
        /// This also works as the upper bound that keeps an oversold pattern alive after the first
        /// bar.
        /// </summary>
        private const double RSI_SUPPORT_CUTOFF = 40;   // The price is low enough that when shorting we must be done for the day

        private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();
        public event PropertyChangedEventHandler PropertyChanged;

        private MossManagement _manager;
        private ITradingFeedAdaptor _tradingFeed;
        private StockSecurity _security;
        private StockListing _listing;
        private object _lock = new object();
        private Phases _phase;
        private OHLCMinuteBars _bars;
        private string _settings;

        //Bindings
        private bool _isEnabled;
        private string _account;
        private int _unitValue;
        private int _rsiTop;
        private int _rsiBottom;
        private int _rsiRetrace;
        private int _bollyPeriod;
        private double _bollyStdDevs;

        private int _divisor;
        
        private double _last;
        private double _rsi;
        private double _bollyHigh;
        private double _bollyLow;
        private double _movingAverage;
        private double _mid;

        //Bars state
        private int _barIndex;          // The current bar id     
        private int _barsInitCount;  // Counts every tick gets us to the point of requiring Bolly_Period bars

        //RSI trigger phase info
        private double _phase1RSI;
        private double _phase1Price;
        private double _phase2RSI;
        private double _phase3RSI;
        private double _phase3Price;
        private double _phase4RSI;
        private double _triggerBarCount;

        //Unit info
        private MossUnit _triggeredUnit1;
        private MossUnit _triggeredUnit2;
        private LimitSnatchOrder _entryOrder;

        public Guid DatabaseId { get; private set; }
        public string Name { get { return ToString(); } }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                lock (_lock)
                {
                    _isEnabled = value;

                    // Re-enabling is the only way out of FillFailure apart from the warm-up path in
                    // OnPriceLast. It restarts bar counting from BuildingData.
                    if (value && _phase == Phases.FillFailure)
                    {
                        Log.Info("{0}|{1}|IsEnabled User has re-enabled after a fill failure", _security, _settings);
                        Phase = Phases.BuildingData;
                    }
                }
                Log.Info("{0}|{1}|IsEnabled {2} ", _security, _settings, (value == true ? "enabled" : "disabled"));
                NotifyPropertyChanged("IsEnabled");
            }
        }
        public string Account
        {
            get { return _account; }
            set
            {
                if (Log.IsInfoEnabled) Log.Info("{0}|{1}|Account changing from {2} to {3}", _security, _settings, _account, value);
                lock (_lock)
                    _account = value;
                NotifyPropertyChanged("Account");
            }
        }
        public int UnitValue
        {
            get { return _unitValue; }
            set
            {
                Log.Info("{0}|{1}|UnitValue changing from {2} to {3}", _strategyIdString, _settings, _unitValue, value);
                _unitValue = value;
                NotifyPropertyChanged("UnitValue");
            }
        }
        public Phases Phase
        {
            get { return _phase; }

            private set
            {
                Log.Info("{0}|{1}|Phase changing from {2} to {3}", _strategyIdString, _settings, _phase, value);
                _phase = value;
                NotifyPropertyChanged("Phase");
            }
        }
        public int RSITop
        {
            get { return _rsiTop; }
            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|{1}|RSITop changing from {2} to {3}", _strategyIdString, _settings, _rsiTop, value);
                _rsiTop = value;
                // Refreshed so later log lines carry the new setting. Security is notified too,
                // because it is part of the display string.
                _settings = ToString();
                NotifyPropertyChanged("RSITop");
                NotifyPropertyChanged("Security");
            }
        }
        public int RSIBottom
        {
            get { return _rsiBottom; }

            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|{1}|RSIBottom changing from {2} to {3}", _strategyIdString, _settings, _rsiBottom, value);
                _rsiBottom = value;
                _settings = ToString();
                NotifyPropertyChanged("RSIBottom");
                NotifyPropertyChanged("Security");
            }

        }
        public int RSIRetrace
        {
            get { return _rsiRetrace; }
            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|{1}|RSIRetrace changing from {2} to {3}", _strategyIdString, _settings, _rsiRetrace, value);
                _rsiRetrace = value;
                _settings = ToString();
                NotifyPropertyChanged("RSIRetrace");
                NotifyPropertyChanged("Security");
            }
        }
        public int BollyPeriod
        {
            get { return _bollyPeriod; }
            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|{1}|BollyPeriod changing from {2} to {3}", _strategyIdString, _settings, _bollyPeriod, value);
                _bollyPeriod = value;
                _settings = ToString();
                NotifyPropertyChanged("BollyPeriod");
                NotifyPropertyChanged("Security");
            }
        }
        public double BollySTDEV
        {
            get { return _bollyStdDevs; }
            set
            {
                if (Log.IsDebugEnabled) Log.Debug("{0}|{1}|BollySTDEV changing from {2} to {3}", _strategyIdString, _settings, _bollyStdDevs, value);
                _bollyStdDevs = value;
                _settings = ToString();
                NotifyPropertyChanged("BollySTDEV");
                NotifyPropertyChanged("Security");
            }
        }

        // Tick data
        public double Last
        {
            get { return _last; }
            private set { _last = value; NotifyPropertyChanged("Last"); }
        }
        public double BollyHigh
        {
            get { return _bollyHigh; }
            private set { _bollyHigh = value; NotifyPropertyChanged("BollyHigh"); }
        }
        public double BollyLow
        {
            get { return _bollyLow; }
            private set { _bollyLow = value; NotifyPropertyChanged("BollyLow"); }
        }
        public double Average
        {
            get { return _movingAverage; }
            private set { _movingAverage = value; NotifyPropertyChanged("Average"); }
        }

        public double RSI
        {
            get { return _rsi; }
            private set
            {
                if (Log.IsTraceEnabled) Log.Trace(_strategyIdString + "|{0}| {1}:RSI:Last |{2}|" + _last, _settings, _security, value);
                _rsi = value;
                NotifyPropertyChanged("RSI");
            }
        }

        public MossStock(MossManagement manager, ITradingFeedAdaptor tradingFeed, [CLSCompliant(false)] StockSecurity security,
            Guid databaseId, string account, int unitValue, int rsiTop, int rsiBottom, int rsiRetrace, int bollyPeriod, double bollyStdDevs)
            : base(security)
        {
            _isEnabled = false;
            _manager = manager;
            _tradingFeed = tradingFeed;
            DatabaseId = databaseId;
            Account = account;
            _security = security;
            _unitValue = unitValue;
            _rsiTop = rsiTop;
            _rsiBottom = rsiBottom;
            _rsiRetrace = rsiRetrace;
            _bollyPeriod = bollyPeriod;
            _bollyStdDevs = bollyStdDevs;
            _entryOrder = new LimitSnatchOrder(tradingFeed, this);
            // Built without the security, unlike ToString. The property setters then replace it
            // with ToString output, security included.
            _settings = string.Format("{0}:{1}:{2}:{3}:{4}", _rsiTop, _rsiBottom, _rsiRetrace, _bollyPeriod, _bollyStdDevs);
            // Orders always go to the BATE listing.
            _listing = security.Listings[ExchangeMIC.BATE];
            Phase = Phases.Initialised;

            // Starts at -1 so the first real bar index always counts as a new bar.
            _barIndex = -1;

            // GBX prices are in pence, so dividing by 100 expresses them in pounds before
            // UnitValue is turned into a share count. Every other currency is used unchanged.
            if (security.Currency == Currency.GBX)
                _divisor = 100;
            else
                _divisor = 1;

            Log.Info("{0}|{1}|MossStock Creating Moss strategy with a unit value of {2} with Account({3}) DatabaseId({4})",
                _strategyIdString, _settings, unitValue, account, databaseId);
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}:{2}:{3}:{4}:{5}", _security.ToString(), _rsiTop, _rsiBottom, _rsiRetrace, _bollyPeriod, _bollyStdDevs);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnPriceLast(IStock stock, Belrarix.Objects.Finance.Prices.PriceVolume last)
        {
            // Ticks before the manager's start time never reach the bars or the phase machine.
            if (last.TimeStamp.TimeOfDay < MossManagement.TIME_BARS_START)
                return;

            // A tick is dropped if the lock is not free within 10 milliseconds. Bars and phases
            // then simply miss that price.
            if (Monitor.TryEnter(_lock, 10))
            {
                try
                {
                    //Initialise on Tick is fine so we don't need to replay to build up the ticks befor higher timeframe bars

                    int barIndex;
                    // The bars are created lazily on the first accepted tick of the day. That
                    // tick's date fixes the 8:00 to 16:30 window of one-minute bars.
                    if (_bars == null)
                    {
                        //Set the period to 8am but just regard that as market open for this case
                        _bars = new OHLCMinuteBars(last.TimeStamp.Date.AddHours(BARS_START), last.TimeStamp.Date.AddHours(BARS_END), TimeSpan.FromMinutes(BAR_SIZE));
                        if (Log.IsInfoEnabled)
                        {
                            Log.Info("{0}|{1}|OnPriceLast Initialising price bars to {2} minutes between {3} and {4}", _strategyIdString,
                                _settings, _bars.BarSize, _bars.StartTime, _bars.EndTime);
                        }
                        
                        //Setup the initial bar to start the ball rolling
                        //it's possible that some ticks have come through before the period opens
                        //read around 8am so this means this bar is start at about that time rather
                        //than the very official start
                        _bars.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex);

                        _barIndex = barIndex;
                    }
                    else
                    {
                        // TryAdd fails when the tick cannot be placed in the window. The strategy
                        // then stops for the day, because no case handles DoneForTheDay.
                        if (!_bars.TryAdd(last.TimeStamp, last.Price, last.Volume, out barIndex))
                        {
                            if (Phase != Phases.DoneForTheDay)
                                Phase = Phases.DoneForTheDay;
                            return;
                        }
                    }

                    switch (_phase)
                    {
                        case Phases.Initialised:
                            Phase = Phases.BuildingData;
                            break;
                        case Phases.BuildingData:
                        case Phases.FillFailure:
                            if (barIndex != _barIndex)
                            {
                                // One tick can jump several bars, so the gap is added in one step.
                                // The count is clamped to BollyPeriod + 1, which is just enough to
                                // leave warm-up.
                                var newBars = barIndex - _barIndex;
                                //Rather than just ++ we need to catch any bars we were dozing through
                                if (newBars + _barsInitCount > _bollyPeriod)
                                {
                                    //If we go straight from the start of _bars.Start we don't just want to add the index since it's the whole bar period and
                                    //the start may be lik 7:30am so we need to ct it were Data starts to better simulate the future.
                                    _barsInitCount = _bollyPeriod + 1;
                                }
                                else _barsInitCount += newBars;

                                _barIndex = barIndex;
                            }
                            //Do we have enough bars to begin the analysis stage
                            if (_barsInitCount > _bollyPeriod)
                            {
                                Phase = Phases.Analysing;

                                //Initialise values
                                _mid = _bars.Mid;
                            }
                            break;
                        case Phases.Analysing:
                            //Only on a new enough bar do calcs
                            if (barIndex != _barIndex)
                            {
                                _barIndex = barIndex;
                                // Reset on each new bar in Analysing. It is counted up once per
                                // bar while in Phase1 to Phase4.
                                _triggerBarCount = 0;

                                //Use the last complete bar to calculate RSI since a bar will open with just a tiny amount of data
                                RSI = _bars.GetRSI(barIndex - 1, _bollyPeriod, OHLCMinuteBars.Data.Close);
                            }

                            //We calculate bollinger bands every tick
                            double bollyHigh, movingAverage, bollyLow;
                            // The bands are recomputed on every tick from weighted moving averages
                            // of the bar mids.
                            _bars.GetBollingerBands(barIndex, _bollyPeriod, _bollyStdDevs, out bollyHigh,
                                out movingAverage, out bollyLow, OHLCMinuteBars.Data.Mid, OHLCMinuteBars.MAType.WMA);
                            BollyHigh = bollyHigh;
                            BollyLow = bollyLow;
                            Average = movingAverage;

                            // The configurable RSITop and RSIBottom open a pattern from Analysing.
                            // Once in Phase1 to Phase4, the fixed cutoffs of 60 and 40 keep it
                            // alive, and RSI between them drops back to Analysing.
                            if (_rsi >= _rsiTop)
                            {
                                CheckTop(last.Price);
                            }
                            else if (_rsi <= _rsiBottom)
                            {
                                CheckBottom(last.Price);
                            }
                            break;
                        case Phases.Phase1:
                        case Phases.Phase2:
                        case Phases.Phase3:
                        case Phases.Phase4:
                            //Update on a new bar
                            if (barIndex != _barIndex)
                            {
                                _barIndex = barIndex;
                                _triggerBarCount++;
                                // The phases advance only once per new bar, never per tick. So
                                // each phase test compares one bar's RSI with the last.
                                RSI = _bars.GetRSI(barIndex - 1, _bollyPeriod, OHLCMinuteBars.Data.Close);

                                if (_rsi >= RSI_RESISTANCE_CUTOFF)
                                {
                                    CheckTop(last.Price);
                                }
                                else if (_rsi <= RSI_SUPPORT_CUTOFF)
                                {
                                    CheckBottom(last.Price);
                                }
                                else
                                {
                                    Phase = Phases.Analysing;
                                }
                            }
                            break;
                        case Phases.Triggered:
                            // Exits are recomputed only when the bar or the price changes, which
                            // skips repeated identical ticks.
                            if (barIndex != _barIndex || last.Price != _last)
                            {
                                _barIndex = barIndex;
                                //We calculate bollinger bands every bar to support exit
                                _bars.GetBollingerBands(barIndex, _bollyPeriod, _bollyStdDevs, out bollyHigh,
                                    out movingAverage, out bollyLow, OHLCMinuteBars.Data.Mid, OHLCMinuteBars.MAType.WMA);
                                BollyHigh = bollyHigh;
                                BollyLow = bollyLow;
                                Average = movingAverage;

                                //Update unit exit strategy
                                if (_triggeredUnit1 != null)
                                {
                                    // Unit 1 always follows the current moving average.
                                    _triggeredUnit1.ExitTarget = movingAverage;
                                    _triggeredUnit1.OnBestPrice(last.Price, last.TimeStamp);
                                }
                                if (_triggeredUnit2 != null)
                                {
                                    if (_triggeredUnit2.IsBuy)
                                    {
                                        _triggeredUnit2.ExitTarget = bollyHigh;
                                    }
                                    else
                                    {
                                        _triggeredUnit2.ExitTarget = bollyLow;
                                    }
                                    _triggeredUnit2.OnBestPrice(last.Price, last.TimeStamp);
                                }
                            }
                            break;
                    }

                    // Set after the switch, so inside it _last still holds the previous tick's
                    // price. The Triggered test depends on that.
                    Last = last.Price;
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else if (Log.IsTraceEnabled)
            {
                Log.Trace("{0}|{1}|OnPriceLast couldn't enter lock after 10 milliseconds", _strategyIdString, _settings);
            }
        }

        /// <summary>
        /// Oversold pattern. Phase1 tracks the RSI low and its price. Phase2 tracks the bounce
        /// high. Phase3 tracks the pullback low. A later rise of half the retrace enters long, but
        /// only if the Phase3 price is below the Phase1 price.
        /// </summary>
        private bool CheckBottom(double price)
        {
            switch (_phase)
            {
                case Phases.Analysing:
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    return false;  //So we don't lose this new state
                case Phases.Phase1:
                    // Phase1 ends without a trade once RSI rises back above RSIBottom.
                    if (_rsi > _rsiBottom) // Have we retraced
                    {
                        Phase = Phases.Analysing;
                        return false; // We didn't trade
                    }
                    else if (_rsi <= _phase1RSI) // Have we set a new low
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        return false; // Keep at phase 1
                    }
                    else // We've bumped upwards
                    {
                        _phase2RSI = _rsi;
                        Phase = Phases.Phase2;
                        return false; // We didn't trade
                    }
                case Phases.Phase2:
                    if (_rsi >= _phase2RSI) // We're still going up
                    {
                        _phase2RSI = _rsi;
                        return false; // Stay in phase 2
                    }
                    else if (_rsi < _phase1RSI) // We've dipped down to a new low
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_phase2RSI - _phase1RSI >= _rsiRetrace) // We've stalled bouncing up
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        Phase = Phases.Phase3;
                        return false; // We didn't trade
                    }
                    else // We're going up but haven't risen enough
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                case Phases.Phase3:
                    if (_rsi < _phase1RSI) // We've broken through a new low
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_rsi <= _phase3RSI && _rsi >= _phase1RSI) // We've gone back down past phase 3 or even phase1 value and are heading back down
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        return false; // Stay in phase 3
                    }
                    else if (_rsi - _phase3RSI >= _rsiRetrace / 2.0) // we've bounced upwards significantly
                    {
                        _phase4RSI = _rsi;
                        // Entry needs a lower price at Phase3 than at Phase1 while RSI has not
                        // made a new low.
                        if (_phase3Price < _phase1Price) // The last bottom was higher than low so we should enter long as we are bouncing off phase 1 price
                        {
                            EnterLong(price);
                            return _phase == Phases.Triggered;
                        }
                        else // The last bottom was lower than the last low so don't enter
                        {
                            Phase = Phases.Phase4;
                            return false; // We completed phase 4 but did not trade
                        }
                    }
                    else if (_phase3RSI > _rsiBottom) // We've retraced above the RSIBottom
                    {
                        Phase = Phases.Analysing;
                        return false; // We didn't trade                          
                    }
                    else //We're still bouncing about with no real change up or down
                    {
                        _phase4RSI = _rsi;
                        Phase = Phases.Phase4;
                        return false; // We didn't trade
                    }
                case Phases.Phase4:
                    if (_rsi < _phase1RSI) // We've broken through a new low
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_rsi < _phase4RSI) // We're going back down in a puller back?
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else // We're bouncing further up
                    {
                        _phase4RSI = _rsi;
                        // The rise is measured from the Phase3 RSI, so several small bars can add
                        // up to the half retrace.
                        if (_phase4RSI - _phase3RSI >= _rsiRetrace / 2.0) //We've bounced exceed again
                        {
                            if (_phase3Price < _phase1Price) // The last bottom was higher than low so we should enter long as we are bouncing off phase 1 price
                            {
                                EnterLong(price);
                                return _phase == Phases.Triggered;
                            }
                            else // The phase 3 bottom was lower than the last low so don't enter
                            {
                                Phase = Phases.Phase4;
                                return false; // We didn't trade
                            }
                        }
                        else // Still consolidating/bouncing about but not enough to change things
                        {
                            return false; // We didn't trade
                        }
                    }
                // Reached from BuildingData, FillFailure or Triggered. It is not reached from
                // OnPriceLast, which calls this only in Analysing or Phase1 to Phase4.
                default:
                    // we're still warming up and have just gone oversold
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    return false;  //No trade
            }
        }

        /// <summary>
        /// Overbought mirror of CheckBottom. Phase1 tracks the RSI high, Phase2 the drop, and
        /// Phase3 the rebound peak. A later fall of half the retrace enters short, but only if the
        /// Phase3 price is above the Phase1 price.
        /// </summary>
        private bool CheckTop(double price)
        {
            switch (_phase)
            {
                case Phases.Analysing:
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    return false;  //So we don't lose this new state
                case Phases.Phase1:
                    if (_rsi < _rsiTop) // Have we retraced
                    {
                        Phase = Phases.Analysing;
                        return false; // We didn't trade
                    }
                    else if (_rsi >= _phase1RSI) // Have we set a new high
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        return false; // Keep at phase 1
                    }
                    else // We've bumped downwards
                    {
                        _phase2RSI = _rsi;
                        Phase = Phases.Phase2;
                        return false; // We didn't trade
                    }
                case Phases.Phase2:
                    if (_rsi <= _phase2RSI) // We're still going down
                    {
                        _phase2RSI = _rsi;
                        return false; // Stay in phase 2
                    }
                    else if (_rsi > _phase1RSI) // We've bounced up to a new high
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_phase1RSI - _phase2RSI >= _rsiRetrace) // We've retraced off the high significantly
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        Phase = Phases.Phase3;
                        return false; // We didn't trade
                    }
                    else // We ae bouncing downwards but not signifcantly enough 
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                case Phases.Phase3:
                    if (_rsi > _phase1RSI) // We've broken through a new height                             
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_rsi >= _phase3RSI && _rsi <= _phase1RSI) // We've regained update after retracing
                    {
                        _phase3RSI = _rsi;
                        _phase3Price = price;
                        return false; // Stay in phase 3
                    }
                    else if (_phase3RSI - _rsi >= _rsiRetrace / 2.0) // we've fallen again
                    {
                        _phase4RSI = _rsi;
                        // Entry needs a higher price at Phase3 than at Phase1 while RSI has not
                        // made a new high.
                        if (_phase3Price > _phase1Price) // The last peak  was higher than high so we should enter short as we have fallen again
                        {
                            EnterShort(price);
                            return _phase == Phases.Triggered;
                        }
                        else // The last peak was lower than the last high so don't enter
                        {
                            Phase = Phases.Phase4;
                            return false; // We completed phase 4 but did not trade
                        }
                    }
                    else if (_phase3RSI < _rsiTop) // We've retraced below the RSITop
                    {
                        Phase = Phases.Analysing;
                        return false; // We didn't trade
                    }
                    else //We're still bouncing about with no real change up or down
                    {
                        _phase4RSI = _rsi;
                        Phase = Phases.Phase4;
                        return false; // We didn't trade
                    }
                case Phases.Phase4:
                    if (_rsi > _phase1RSI) // We've broken through a new high
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else if (_rsi > _phase4RSI) // We're going back upwards and may be breaking through a upwards trend
                    {
                        _phase1RSI = _rsi;
                        _phase1Price = price;
                        Phase = Phases.Phase1;
                        return false; // We didn't trade
                    }
                    else // We're falling further down
                    {
                        _phase4RSI = _rsi;
                        // The fall is measured from the Phase3 RSI.
                        if (_phase3RSI - _phase4RSI >= _rsiRetrace / 2.0) //We've plummetted down again being lower than the last peak
                        {
                            if (_phase3Price > _phase1Price) // The last peak was higher than high so we should enter short as we are bouncing off phase 1 price
                            {
                                EnterShort(price);
                                return _phase == Phases.Triggered;
                            }
                            else // The phase 3 peak was lower than the last high so don't enter
                            {
                                Phase = Phases.Phase4;
                                return false; // We didn't trade
                            }
                        }
                        else // Still consolidating/bouncing about but not enough to change things
                        {
                            return false; // We didn't trade
                        }
                    }
                default:
                    // we're still warming up and have just gone overbought
                    _phase1RSI = _rsi;
                    _phase1Price = price;
                    Phase = Phases.Phase1;
                    return false; //No trade 
            }
        }

        private void EnterLong(double price)
        {
            // No order is sent while disabled. The Triggered check stops a second entry order once
            // one is live.
            if (_isEnabled && Phase != Phases.Triggered)
            {
                //Create Orders:
                uint unitSize = (uint)(_unitValue / (_phase3Price / _divisor));
                string message;
                // The limit price is rounded to the listing's tick size. Phase becomes Triggered
                // only if Snatch accepts the order.
                if (_entryOrder.Snatch(_account, _listing, true,
                    _listing.TickSize.Round(price), unitSize,
                    Destinations.BATE_CYCLE, out message))
                {
                    Phase = Phases.Triggered;
                    Log.Info("{0}|{1}|EnterLong Snatching {2}@{3} Phase1RSI({4}) Phase2RSI({5}) Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ", _strategyIdString,
                                        _settings, unitSize, _last, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
                }
                else
                {
                    Log.Info("{0}|{1}|EnterLong Failed to snatch entery order for {2}@{3} Message({10}) Phase1RSI({4}) Phase2RSI({5})  Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ", _strategyIdString,
                        _settings, unitSize, _last, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price, message);
                }
            }
            else
            {
                Log.Debug("{0}|{1}|EnterLong Disabled so filtered long entry at {2}", _strategyIdString, _settings, _last);
            }
        }

        private void EnterShort(double price)
        {
            if (_isEnabled && Phase != Phases.Triggered)
            {
                //Create Orders:
                uint unitSize = (uint)(_unitValue / (_phase3Price / _divisor));
                string message;
                if (_entryOrder.Snatch(_account, _listing, false,
                    _listing.TickSize.Round(price), unitSize, Destinations.BATE_CYCLE, out message))
                {
                    Phase = Phases.Triggered;
                    Log.Info("{0}|{1}|EnterShort Snatching {2}@{3} Phase1RSI({4}) Phase2RSI({5}) Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ", _strategyIdString,
                                        _settings, unitSize, _last, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
                }
                else
                {
                    Log.Info("{0}|{1}|EnterShort Failed to snatch entery order for {2}@{3} Message({10}) Phase1RSI({4}) Phase2RSI({5})  Phase3RSI({6}) Phase4RSI({7}) Phase1Price({8}) Phase3Price({9}) ", _strategyIdString,
                        _settings, unitSize, _last, _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price, message);
                }
            }
            else
            {
                Log.Debug("{0}|{1}|EnterShort Disabled so filtered long entry at {2}", _strategyIdString, _settings, _last);
            }
        }

        //This comes back from our unit who reports it's fill
        public void OnMossUnitComplete(MossUnit unit)
        {
            lock (_lock)
            {
                // Units are matched by reference. A unit that is neither stored unit changes
                // nothing here except the final check.
                if (unit == _triggeredUnit1)
                {
                    if (Log.IsInfoEnabled) Log.Info("{0}|{1}|OnMossUnitComplete recieved completed unit 1 with a profit of {2}", _strategyIdString, _settings, unit.Profit);
                    _triggeredUnit1 = null;
                }
                else if (unit == _triggeredUnit2)
                {
                    if (Log.IsInfoEnabled) Log.Info("{0}|{1}|OnMossUnitComplete recieved completed unit 2 with a profit of {2}", _strategyIdString, _settings, unit.Profit);
                    _triggeredUnit2 = null;
                }

                // The strategy rearms only after both exits finish. The bar count is still past
                // BollyPeriod, so the next tick moves straight to Analysing.
                if (_triggeredUnit1 == null && _triggeredUnit2 == null)
                {
                    Phase = Phases.BuildingData;
                }
            }
        }

        public void OnMossUnitFailed(MossUnit unit)
        {
            lock (_lock)
            {
                if (unit == _triggeredUnit1)
                {
                    if (Log.IsErrorEnabled) Log.Error("{0}|{1}|OnMossUnitFailed has failed to fill unit 1 so is disabling this strategy", _strategyIdString, _settings);
                    _triggeredUnit1 = null;
                }
                else if (unit == _triggeredUnit2)
                {
                    if (Log.IsErrorEnabled) Log.Error("{0}|{1}|OnMossUnitFailed has failed to fill unit 2 so is disabling this strategy", _strategyIdString, _settings);
                    _triggeredUnit2 = null;
                }

                // Disabling blocks new entries only. Ticks still run, and FillFailure warms up the
                // same way as BuildingData.
                IsEnabled = false;

                // Triggered is left only once neither unit is open, so the other unit keeps its
                // exit updates.
                if (_triggeredUnit1 == null && _triggeredUnit2 == null)
                {
                    //Hack so that we can see the entry order of the next bar start being the start of the next bar to enter, rather than 2 bars along
                    _barsInitCount--;

                    Phase = Phases.FillFailure;
                }
            }
        }

        #region ISnatch

        public string Id
        {
            get { return base.Id; }
        }

        public void OnSnatchComplete(LimitSnatchOrder snatcher, Order order)
        {
            // Both units are expected to be clear when an entry fills, so a fill cannot overwrite
            // live units.
            Debug.Assert(snatcher == _entryOrder && _triggeredUnit1 == null && _triggeredUnit2 == null);

            // An IOC entry that filled nothing holds no position, so as on a rejection the
            // strategy goes back to warm-up.
            if (order.QuantityFilled == 0)
            {
                Phase = Phases.BuildingData;
                return;
            }

            // Split the filled order into 2 units
            uint unitQuantityFilled = order.QuantityFilled / 2;

            // Unit 1 trades opposite to the entry and starts with the moving average as its exit
            // target. It is retargeted on every Triggered update.
            _triggeredUnit1 = new MossUnit(this,
                _tradingFeed, _settings, !order.IsBuy, order.Price,
                _movingAverage, unitQuantityFilled,
                _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);

            _manager.AddStrategyUnit(_triggeredUnit1);
            // The entry is registered at the order's average fill price and update time, not at
            // the limit price.
            _triggeredUnit1.RegisterEntry(order.PriceAverage, order.TimeUpdated); // We know the order filled so register with it's values.


            // Using integer division causes us to get into troube if the quantity isn't an even amount so calculate the remainder here.
            unitQuantityFilled = order.QuantityFilled - unitQuantityFilled;

            // Unit 2 exits at the far band: the upper band after a buy, the lower band after a
            // sell. The band values are those last computed before the fill.
            if (order.IsBuy)
            {
                _triggeredUnit2 = new MossUnit(this,
                _tradingFeed, _settings, false, order.Price,
                _bollyHigh, unitQuantityFilled,
                _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
            }
            else
            {
                _triggeredUnit2 = new MossUnit(this,
                _tradingFeed, _settings, true, order.Price,
                _bollyLow, unitQuantityFilled,
                _phase1RSI, _phase2RSI, _phase3RSI, _phase4RSI, _phase1Price, _phase3Price);
            }

            _manager.AddStrategyUnit(_triggeredUnit2);
            _triggeredUnit2.RegisterEntry(order.PriceAverage, order.TimeUpdated); // We know the order filled so register with it's values.
        }

        public void OnSnatchRejected(LimitSnatchOrder snatcher, Order order)
        {
            Debug.Assert(snatcher == _entryOrder);

            // On a rejection the strategy goes back to warm-up. The bar count is kept, so analysis
            // resumes on the next tick.
            Phase = Phases.BuildingData;
        }
        #endregion
    }
}
