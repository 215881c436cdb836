/*
 * Contracts for the Moss strategy: a data source exposing stocks by key and a feed name that loads
 * and saves a MossManagement per username, and a callback receiving a MossUnit on completion or
 * failure.
 */
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Orders;
using System.Collections.Generic;

namespace Belrarix.Structure.Finance.Strategies.Moss
{
    public interface IMossData
    {
        IDictionary<string, StockSecurity> Stocks { get; }

        string FeedName { get; }

        bool TryLoadStrategyMoss(string username, MossManagement manager);

        bool TrySaveStrategyMoss(string username, MossManagement manager);
    }

    public interface IMossUnitCallback
    {
        void OnMossUnitComplete(MossUnit unit);

        void OnMossUnitFailed(MossUnit unit);
    }
}
