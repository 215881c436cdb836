using System;
using System.Collections.Concurrent;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Orders;

namespace Belrarix.Tests
{
    /// <summary>
    /// Collects the updates a trading feed sends for orders, so a test can wait for them.
    /// </summary>
    public class TestOrderEvents : IOrderEvent
    {
        private readonly BlockingCollection<Tuple<Order, Order.Status>> _updates = new BlockingCollection<Tuple<Order, Order.Status>>();

        public void OrderUpdate(Order order, Order.Status state)
        {
            _updates.Add(Tuple.Create(order, state));
        }

        public Order.Status Next()
        {
            return _updates.Wait("no order update").Item2;
        }
    }
}
