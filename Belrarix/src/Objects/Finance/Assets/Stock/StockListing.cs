/*
 * Ties one security to one exchange with its tick ladder, identifiers, priority and trading phase.
 * The listing gets its own StockWatch, separate from the security's.
 */
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Structure.Finance.Prices;

namespace Belrarix.Objects.Finance.Assets.Stock
{
    /// <summary>
    /// A security as traded on one exchange, with that exchange's tick ladder, prices and phase.
    /// A lower Priority is tried first when orders are worked across listings.
    /// </summary>
    public class StockListing : IStock
    {
        private Phase _phase;

        /// <summary>
        /// Gives the listing priority 0.
        /// </summary>
        public StockListing(StockSecurity security, ExchangeMIC exchange, ITick tick)
            : this(security, exchange, tick, 0)
        {
        }

        public StockListing(StockSecurity security, ExchangeMIC exchange, ITick tick, int priority)
        {
            Security = security;
            Exchange = exchange;
            TickSize = tick;
            Priority = priority;
            // Built with this listing as its stock, and with its own order book inside.
            Prices = new StockWatch(this);
        }

        public StockSecurity Security { get; private set; }

        public ExchangeMIC Exchange { get; private set; }

        public int Priority { get; private set; }

        public ITick TickSize { get; set; }

        public string Bloomberg { get; set; }

        public string Reuters { get; set; }

        /// <summary>
        /// Read through Security on every call rather than stored.
        /// </summary>
        public string Symbol { get { return Security.Symbol; } }

        public StockWatch Prices { get; private set; }

        public Phase Phase
        {
            get { return _phase; }
            // Each set keeps the value it replaces in PhasePrevious, even when the new value is
            // the same.
            set { PhasePrevious = _phase; _phase = value; }
        }

        public Phase PhasePrevious { get; private set; }

        public override string ToString()
        {
            return Symbol + "." + Exchange;
        }
    }
}
