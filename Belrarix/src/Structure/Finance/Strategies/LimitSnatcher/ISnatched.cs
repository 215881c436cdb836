using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Orders;

namespace Belrarix.Structure.Finance.Strategies.LimitSnatcher
{
    /// <summary>
    /// Limit snatching event interface.
    /// </summary>
    public interface ISnatched
    {
        /// <summary>
        /// Id identifies this listener; both callbacks pass the snatcher and the order involved.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Limit snatching of an order has been accepted.
        /// </summary>
        void OnSnatchComplete(LimitSnatchOrder snatcher, Order order);

        /// <summary>
        /// Limit snatching of an order has been rejected.
        /// </summary>
        void OnSnatchRejected(LimitSnatchOrder snatcher, Order order);
    }
}
