using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Objects.Finance.Assets.Stock;
using System.Threading;

namespace Belrarix.Structure.Finance.Strategies
{
    using System.ComponentModel;

    /// <summary>
    /// Summary of strategy Profit & Loss.
    /// </summary>
    public class StrategyUnitSummary : INotifyPropertyChanged, IMarketUpdateLast
    {
        private readonly Strategy _strategy;
        private readonly string _name;
        private int _divisor;
        private long _position;
        private double _entryValue;
        private double _unrealPL;
        private double _realPL;

        // Thread-safe
        private readonly object _lock = new object();

        public StrategyUnitSummary(Strategy strategy, string name)
        {
            _strategy = strategy;
            _name = name;
            // GBX quotes are in pence, so prices are divided by 100 to give pounds; every other
            // currency is used as quoted.
            if (strategy.Security.Currency == Objects.Finance.Currencies.Currency.GBX) _divisor = 100;
            else _divisor = 1;
        }

        // Event raising via INotifyPropertyChanged.
        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        /// <summary>
        /// Get the name of the strategy.
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Get or set the position.
        /// </summary>
        public long Position
        {
            get { return _position; }
            set
            {
                _position = value;
                NotifyPropertyChanged("Position");
            }
        }

        /// <summary>
        /// Get or set the unrealised Profit & Loss.
        /// </summary>
        public double UnrealPL
        {
            get { return _unrealPL; }
            set
            {
                _unrealPL = value;
                NotifyPropertyChanged("UnrealPL");
                // NetPL has no field of its own, so any change to either component must also
                // announce NetPL.
                NotifyPropertyChanged("NetPL");
            }
        }

        /// <summary>
        /// Get the realised Profit & Loss.
        /// </summary>
        public double RealPL
        {
            get { return _realPL; }
            set
            {
                _realPL = value;
                NotifyPropertyChanged("RealPL");
                NotifyPropertyChanged("NetPL");
            }
        }

        /// <summary>
        /// Get the total Net Profit & Loss.
        /// </summary>
        public double NetPL { get { return _realPL + _unrealPL; } }

        #endregion

        /// <summary>
        /// Add a strategy unit to this object for Profit & Loss calculation.
        /// </summary>
        /// <param name="unit"></param>
        internal void AddUnit(IStrategyUnit unit)
        {
            unit.PropertyChanged += new PropertyChangedEventHandler(Unit_PropertyChanged);
        }

        // Property change notification.
        private void Unit_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IStrategyUnit unit = sender as IStrategyUnit;
            if (unit != null)
            {
                // Only the EntryActual and ExitActual notifications change the figures; all other
                // unit properties are ignored.
                if (e.PropertyName == "EntryActual")
                {
                    // Fill updates and price ticks share this lock, so position and entry value
                    // are never read half-updated.
                    lock (_lock)
                    {
                        if (unit.Direction == Side.Long)
                        {
                            Position = Position + unit.Quantity;
                            // A long fill adds its cost as a negative entry value, so unrealised
                            // profit is entry value plus market value. For example, buying 100 GBX
                            // shares at 250 gives an entry value of -250 and a position of 100,
                            // and at the fill price the unrealised profit is -250 + 2.5 * 100 = 0.
                            _entryValue = _entryValue - (unit.Quantity * (unit.EntryActual / _divisor));
                        }
                        else
                        {
                            Position = Position - unit.Quantity;
                            // A short fill books the proceeds as positive while the position goes
                            // negative, so the same formula applies to both sides.
                            _entryValue = _entryValue + (unit.Quantity * (unit.EntryActual / _divisor));
                        }

                        // Compute total unrealised Profit & Loss.
                        UnrealPL = _entryValue + ((unit.EntryActual / _divisor) * _position);
                    }
                }
                else if (e.PropertyName == "ExitActual")
                {
                    lock (_lock)
                    {
                        if (unit.Direction == Side.Long)
                        {
                            // Closing reverses the amount booked at entry, so a fully closed
                            // position brings the entry value back to where it was before the unit
                            // opened.
                            Position = Position - unit.Quantity;
                            _entryValue = _entryValue + (unit.Quantity * (unit.EntryActual / _divisor));
                        }
                        else
                        {
                            Position = Position + unit.Quantity;
                            _entryValue = _entryValue - (unit.Quantity * (unit.EntryActual / _divisor));
                        }

                        // Compute total unrealised Profit & Loss.
                        UnrealPL = _entryValue + ((unit.ExitActual / _divisor) * _position);

                        // Sum closed units Profit & Loss.
                        RealPL = RealPL + unit.Profit;
                    }
                }
            }
        }

        // Raise the PropertyChanged event with the specified property name.
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                // Handlers run synchronously on the raising thread, which is inside the lock when
                // the call comes from a fill update.
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Event raising via IMarketUpdateLast.
        public void OnPriceLast(IStock stock, PriceVolume last)
        {
            // Try to lock for the shortest period.
            if (_entryValue != 0 && last.Price != 0 && Monitor.TryEnter(_lock))
            {
                // TryEnter skips a tick instead of waiting while a fill update holds the lock; the
                // next last-trade price reprices the position.
                try
                {
                    // Use cached check to avoid NaN or infinite values.
                    if (_entryValue != 0 && last.Price != 0 && _position != 0) UnrealPL = _entryValue + ((last.Price / _divisor) * _position);
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
        }
    }
}
