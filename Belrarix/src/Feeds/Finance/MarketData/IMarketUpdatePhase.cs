using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Feeds.Finance.MarketData
{
    /// <summary>
    /// Update event arising from a phase change.
    /// Indicates a change between auction phases Open, Close, Halt etc...
    /// </summary>
    public interface IMarketUpdatePhase
    {
        /// <summary>
        /// Only the stock is passed; read the new phase from stock.Phase and the old one from
        /// PhasePrevious.
        /// </summary>
        void OnPhaseChange(IStock stock);
    }
}
