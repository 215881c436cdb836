using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Structure.Finance.Prices;

namespace Belrarix.Objects.Finance.Assets.Stock
{
    /// <summary>
    /// Interface defining a tradeable security. 
    /// The implementor maintains a StockWatch and a Phase of the market.
    /// </summary>
    public interface IStock
    {
        /// <summary>
        /// The Symbol name of the stock.
        /// </summary>
        string Symbol { get; }

        /// <summary>
        /// The current StockWatch data of the stock.
        /// </summary>
        StockWatch Prices { get; }

        /// <summary>
        /// The current market phase.
        /// </summary>
        Phases.Phase Phase { get; set; }

        /// <summary>
        /// The previous market phase.
        /// </summary>
        Phases.Phase PhasePrevious { get; }

        /// <summary>
        /// Phase has a setter but PhasePrevious does not, so callers cannot set the previous phase
        /// directly.
        /// </summary>
        string ToString();
    }
}
