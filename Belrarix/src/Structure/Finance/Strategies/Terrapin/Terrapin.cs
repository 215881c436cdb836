/*
 * Contracts for the Terrapin strategy: a data source with stocks keyed by string and a feed name
 * that loads and saves a TerrapinManagement, and a callback receiving a TerrapinUnit on completion
 * or failure.
 */
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Orders;
using System.Collections.Generic;

namespace Belrarix.Structure.Finance.Strategies.Terrapin
{
    public interface ITerrapinData
    {
        IDictionary<string, StockSecurity> Stocks { get; }

        string FeedName { get; }

        bool TryLoadStrategyTerrapin(TerrapinManagement manager);

        bool TrySaveStrategyTerrapin(TerrapinManagement manager);
    }

    /// <summary>
    /// Unit interface for receiving events.
    /// </summary>
    public interface ITerrapinUnitCallback
    {
        void OnTerrapinUnitComplete(TerrapinUnit unit);

        void OnTerrapinUnitFailed(TerrapinUnit unit);
    }
}
