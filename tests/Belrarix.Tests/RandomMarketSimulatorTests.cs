/*
 * Drives RandomMarketSimulator through Start and Stop. One test reads the bid, ask and last it
 * pushes to a subscriber on each tick. The other subscribes and unsubscribes many stocks from two
 * threads at once and checks that none of them is ever priced.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Prices;
using Xunit;

namespace Belrarix.Tests
{
    public class RandomMarketSimulatorTests
    {
        [Fact]
        public void SubscribedStockGetsPricesAfterStartAndNoneAfterStop()
        {
            var simulator = new RandomMarketSimulator();
            var stock = new StockSecurity("SIM", MarketMIC.XLON);
            var updates = new TestPriceUpdates();
            simulator.SubscribeBid(stock, updates);
            simulator.SubscribeAsk(stock, updates);
            simulator.SubscribeLast(stock, updates);

            Assert.True(simulator.Start());
            Assert.True(simulator.IsStarted);
            double previous = 0;
            for (int tick = 0; tick < 2; tick++)
            {
                // Each tick delivers bid, ask, then last to the one listener, so three reads make
                // one tick. The bid and ask sit 0.05 either side of the last.
                PriceVolume bid = updates.Next(), ask = updates.Next(), last = updates.Next();
                Assert.Equal(PriceVolume.PriceType.Last, last.Type);
                Assert.Equal(last.Price - 0.05, bid.Price, 6);
                Assert.Equal(last.Price + 0.05, ask.Price, 6);
                Assert.True(last.Price > 0);
                // From the second tick on, the last must have moved by exactly 0.05 from the tick
                // before.
                if (tick > 0) Assert.Equal(0.05, Math.Abs(last.Price - previous), 6);
                previous = last.Price;
            }

            simulator.Stop();
            Assert.False(simulator.IsStarted);
            int count = updates.Count;
            // Any price delivered after Stop within the next 1.5 seconds would raise the count.
            Thread.Sleep(1500);
            Assert.Equal(count, updates.Count);
        }

        [Fact]
        public void StocksSubscribedFromTwoThreadsAtOnceGetNoPricesOnceUnsubscribed()
        {
            var simulator = new RandomMarketSimulator();
            var stocks = new List<StockSecurity>();
            TestPriceUpdates first = new TestPriceUpdates(), second = new TestPriceUpdates();
            for (int i = 0; i < 2000; i++)
            {
                var stock = new StockSecurity("S" + i, MarketMIC.XLON);
                // Both listeners subscribe the same stock at the same time. The two unsubscribes
                // that follow must leave it with no listener, however the race went.
                AtOnce.Run(() => simulator.SubscribeBid(stock, first), () => simulator.SubscribeBid(stock, second));
                simulator.UnsubscribeBid(stock, first);
                simulator.UnsubscribeBid(stock, second);
                stocks.Add(stock);
            }
            var subscribed = new StockSecurity("SIM", MarketMIC.XLON);
            var updates = new TestPriceUpdates();
            simulator.SubscribeLast(subscribed, updates);

            simulator.Start();
            // Two updates on a stock that is still subscribed show the simulator ticked at least
            // twice before it stops.
            updates.Next();
            updates.Next();
            simulator.Stop();

            // The first test shows simulated prices are positive, so a last of 0 means the stock
            // was never priced.
            Assert.All(stocks, stock => Assert.Equal(0, stock.Prices.Last.Price));
        }
    }
}
