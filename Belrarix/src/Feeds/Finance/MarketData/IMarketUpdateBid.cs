/*
 * Callback through which subscribers receive a stock's updated bid price and volume.
 */
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Feeds.Finance.MarketData
{
    public interface IMarketUpdateBid
    {
        void OnPriceBid(IStock stock, PriceVolume bid);
    }
}
