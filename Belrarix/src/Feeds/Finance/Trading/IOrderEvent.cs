/*
 * Callback receiving an order together with its new status on each update.
 */
using Belrarix.Objects.Finance.Orders;

namespace Belrarix.Feeds.Finance.Trading
{
    public interface IOrderEvent
    {
        void OrderUpdate(Order order, Order.Status state);
    }
}
