using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Tests
{
    /// <summary>
    /// Collects copies of the bid, ask and last prices a market feed sends, so a test can wait for
    /// them or list them per stock.
    /// </summary>
    public class TestPriceUpdates : IMarketUpdateBid, IMarketUpdateAsk, IMarketUpdateLast
    {
        private readonly BlockingCollection<KeyValuePair<IStock, PriceVolume>> _updates = new BlockingCollection<KeyValuePair<IStock, PriceVolume>>();

        public void OnPriceBid(IStock stock, PriceVolume bid) { Add(stock, bid); }
        public void OnPriceAsk(IStock stock, PriceVolume ask) { Add(stock, ask); }
        public void OnPriceLast(IStock stock, PriceVolume last) { Add(stock, last); }

        private void Add(IStock stock, PriceVolume price)
        {
            _updates.Add(new KeyValuePair<IStock, PriceVolume>(stock, new PriceVolume(price.Type, price.Price, price.Volume, price.TimeStamp)));
        }

        public int Count { get { return _updates.Count; } }

        public PriceVolume Next()
        {
            return _updates.Wait("no price update").Value;
        }

        /// <summary>
        /// The updates for one stock so far, as "Type price x volume HH:mm:ss.fff".
        /// </summary>
        public string[] Of(IStock stock)
        {
            return _updates.Where(update => update.Key == stock)
                .Select(update => string.Format(CultureInfo.InvariantCulture, "{0} {1}x{2} {3:HH:mm:ss.fff}",
                    update.Value.Type, update.Value.Price, update.Value.Volume, update.Value.TimeStamp))
                .ToArray();
        }
    }
}
