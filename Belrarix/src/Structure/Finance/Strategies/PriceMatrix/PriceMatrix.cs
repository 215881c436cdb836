using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Toolbox.Collections;

namespace Belrarix.Structure.Finance.Strategies.PriceMatrix
{
    /// <summary>
    /// The price grid on a market feed: one PriceMatrixView per stock. Nothing adds a stock yet.
    /// </summary>
    public class PriceMatrix
    {
        private readonly IMarketFeedAdaptor _marketFeed;

        public PriceMatrix(IMarketFeedAdaptor marketFeed)
        {
            _marketFeed = marketFeed;
        }

        public ConcurrentObservableDictionary<IStock, PriceMatrixView> ViewPrices { get; set; }
    }
}
