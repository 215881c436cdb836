/*
 * Callback through which subscribers receive a stock's last traded price and volume.
 */
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Feeds.Finance.MarketData
{
    public interface IMarketUpdateLast
    {
        void OnPriceLast(IStock stock, PriceVolume last);
    }
}
