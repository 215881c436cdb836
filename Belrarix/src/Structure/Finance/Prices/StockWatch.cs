using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Structure.Finance.Prices
{
    /// <summary>
    /// The current prices of one stock: best bid and ask, the last trade, the day's bar and VWAP.
    /// </summary>
    public class StockWatch
    {
        public StockWatch(IStock stock)
        {
            Stock = stock;
            Bid = new PriceVolume(PriceVolume.PriceType.Bid);
            Ask = new PriceVolume(PriceVolume.PriceType.Ask);
            Last = new PriceVolume(PriceVolume.PriceType.Last);
            OHLC = new OHLC();
            Depth = new OrderBook(this);
        }

        public IStock Stock { get; private set; }

        public PriceVolume Bid { get; private set; }

        public PriceVolume Ask { get; private set; }

        public PriceVolume Last { get; private set; }

        public OHLC OHLC { get; private set; }

        public double VWAP { get; set; }

        /// <summary>
        /// The order book that keeps Bid, Ask and Last for a feed that sends orders.
        /// </summary>
        public OrderBook Depth { get; private set; }
    }
}
