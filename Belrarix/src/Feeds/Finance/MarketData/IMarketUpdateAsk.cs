/*
 * Callback through which subscribers receive a stock's updated ask price and volume.
 */
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Feeds.Finance.MarketData
{
    public interface IMarketUpdateAsk
    {
        void OnPriceAsk(IStock stock, PriceVolume ask);
    }
}
