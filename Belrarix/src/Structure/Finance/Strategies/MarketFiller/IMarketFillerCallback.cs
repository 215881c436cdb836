using Belrarix.Objects.Finance.Orders;

namespace Belrarix.Structure.Finance.Strategies.MarketFiller
{
    /// <summary>
    /// Each callback passes the MarketFillOrder itself, so one listener can tell several fills
    /// apart.
    /// </summary>
    public interface IMarketFillerCallback
    {
        /// <summary>
        /// The client order id of the triggering order.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Market fill order has completed.
        /// </summary>
        void OnMarketFillerCompleted(MarketFillOrder caller);

        /// <summary>
        /// Market fill order has failed.
        /// </summary>
        void OnMarketFillerFailed(MarketFillOrder caller);
    }
}
