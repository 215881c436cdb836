/*
 * Exercises the trading simulator's submit, replace, cancel and lookup calls, with a
 * TestOrderEvents collector receiving the states it reports. Each test builds its own simulator
 * and orders, so tests share no state. Updates are read in arrival order, so a test must take the
 * submit's update before checking what a later replace or cancel reports.
 */
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Xunit;

namespace Belrarix.Tests
{
    public class TradingSimulatorTests
    {
        /// <summary>
        /// Each call builds a new limit day order on a new XLON listing, so two calls give two
        /// separate Order objects.
        /// </summary>
        private static Order NewOrder(decimal price, uint quantity)
        {
            var security = new StockSecurity("VOD.LN", MarketMIC.XLON);
            var listing = new StockListing(security, ExchangeMIC.XLON, TickStatic.Default(), 1);
            return new Order("ACC1", listing, true, price, quantity, Order.OrderType.Limit, Order.TimeInForce.Day);
        }

        [Fact]
        public void SubmittedOrderIsFilledAtItsPriceAndCanBeFound()
        {
            var simulator = new TradingSimulator();
            var events = new TestOrderEvents();
            Order order = NewOrder(101.5m, 300);
            string message;

            // A 300 lot at 101.5 is expected to fill completely: 300 filled, 0 remaining, average
            // price 101.5.
            Assert.True(simulator.TrySubmitOrder(order, events, out message));
            Assert.Equal(Order.Status.Filled, events.Next());
            Assert.Equal(300u, order.QuantityFilled);
            Assert.Equal(0u, order.QuantityRemaining);
            Assert.Equal(101.5m, order.PriceAverage);

            Order found;
            Assert.True(simulator.TryGetOrder(order.OrderIdClient, out found));
            Assert.Same(order, found);
            // The overload that names a destination is still refused, because this order object is
            // already held.
            Assert.False(simulator.TrySubmitOrder(order, events, Destinations.BATE, out message));
            Assert.Equal("AlreadyAdded", message);
        }

        [Fact]
        public void ReplaceAndCancelReportTheirStates()
        {
            var simulator = new TradingSimulator();
            var events = new TestOrderEvents();
            Order replaced = NewOrder(100m, 100);
            Order cancelled = NewOrder(100m, 100);
            string message;

            simulator.TrySubmitOrder(replaced, events, out message);
            // Takes the submit's update so that the next read gets the replace state.
            events.Next();
            Assert.True(simulator.TryReplaceOrder(replaced, out message, 99m, 50));
            Assert.Equal(Order.Status.Replaced, events.Next());
            Assert.Equal(99m, replaced.Price);
            Assert.Equal(50u, replaced.Quantity);

            simulator.TrySubmitOrder(cancelled, events, out message);
            events.Next();
            Assert.True(simulator.TryCancelOrder(cancelled, out message));
            Assert.Equal(Order.Status.Cancelled, events.Next());
            Order found;
            // A cancelled order is expected to drop out of the lookup.
            Assert.False(simulator.TryGetOrder(cancelled.OrderIdClient, out found));
        }

        [Fact]
        public void UnknownOrderIsRefusedWithAMessage()
        {
            var simulator = new TradingSimulator();
            Order order = NewOrder(100m, 100);
            string message;

            Assert.False(simulator.TryCancelOrder(order, out message));
            Assert.Equal("OrderNotFound", message);
            Assert.False(simulator.TryReplaceOrder(order, out message, 1m, 1));
            Assert.Equal("OrderNotFound", message);
            Order found;
            // A null client id is expected to give false rather than an exception.
            Assert.False(simulator.TryGetOrder(null, out found));
        }
    }
}
