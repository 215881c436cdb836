/*
 * Data source for the Fraction strategy: stocks keyed by string, a feed name, load and save of a
 * FractionManagement per username, and creation of a StockSecurity from a symbol.
 */
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using System.Collections.Generic;

namespace Belrarix.Structure.Finance.Strategies.FractionPrototype
{
    public interface IFractionData
    {
        IDictionary<string, StockSecurity> Stocks { get; }

        string FeedName { get; }

        bool TryLoadStrategyFraction(string username, FractionManagement manager);

        bool TrySaveStrategyFraction(string username, FractionManagement manager);

        StockSecurity AddStock(string symbol);
    }
}
