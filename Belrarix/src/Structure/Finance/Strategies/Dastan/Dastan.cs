/*
 * Contracts for the Dastan strategy: a data source that exposes stocks keyed by string and a feed
 * name and loads or saves a DastanManagement, plus a callback receiving a DastanUnit on completion
 * or failure.
 */
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using System.Collections.Generic;

namespace Belrarix.Structure.Finance.Strategies.Dastan
{
    public interface IDastanData
    {
        IDictionary<string, StockSecurity> Stocks { get; }

        string FeedName { get; }

        bool TryLoadStrategyDastan(DastanManagement manager);

        bool TrySaveStrategyDastan(DastanManagement manager);
    }

    /// <summary>
    /// Unit interface for receiving events.
    /// </summary>
    public interface IDastanUnitCallback
    {
        void OnTerrapinUnitComplete(DastanUnit unit);

        void OnTerrapinUnitFailed(DastanUnit unit);
    }
}
