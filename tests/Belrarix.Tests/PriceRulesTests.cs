/*
 * Checks how OHLC folds a run of trades into one bar, and how a fixed tick and a price-dependent
 * tick ladder each pick a step and round a price to it.
 */
using System;
using System.Collections.Generic;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Prices;
using Xunit;

namespace Belrarix.Tests
{
    public class PriceRulesTests
    {
        [Fact]
        public void OhlcUpdateFoldsTradesIntoTheBar()
        {
            var bar = new OHLC();
            var time = new DateTime(2026, 1, 5, 8, 0, 0);

            bar.Update(10, 100, time);
            bar.Update(12, 50, time.AddSeconds(1));
            bar.Update(9, 25, time.AddSeconds(2));
            bar.Update(11, 10, time.AddSeconds(3));

            Assert.Equal(10, bar.Open);
            Assert.Equal(12, bar.High);
            Assert.Equal(9, bar.Low);
            Assert.Equal(11, bar.Close);
            // 185 is 100 + 50 + 25 + 10. The bar's timestamp follows the last trade, not the
            // first.
            Assert.Equal(185ul, bar.Volume);
            Assert.Equal(time.AddSeconds(3), bar.TimeStamp);
        }

        [Fact]
        public void StaticTickRoundsMidpointsAwayFromZero()
        {
            var tick = new TickStatic("Half", 0.5m);

            Assert.Equal(0.5m, tick.GetTickSize(1234.56));
            // 10.25 lies midway between 10.0 and 10.5 on a 0.5 tick and goes up to 10.5; -10.25
            // mirrors it down to -10.5.
            Assert.Equal(10.5m, tick.Round(10.25m));
            Assert.Equal(10m, tick.Round(10.2m));
            Assert.Equal(11m, tick.Round(10.75));
            Assert.Equal(-10.5m, tick.Round(-10.25m));
            Assert.Equal(0.01m, TickStatic.Default().GetTickSize(5m));
        }

        [Fact]
        public void DynamicTickTakesTheStepOfThePrice()
        {
            // The keys are thresholds, given out of order. The step is the one for the highest
            // threshold at or below the price, so 100 itself takes 0.5.
            var tick = new TickDynamic("Ladder", new Dictionary<decimal, decimal> { { 1000m, 1m }, { 0m, 0.1m }, { 100m, 0.5m } });

            Assert.Equal(0.1m, tick.GetTickSize(99.99m));
            Assert.Equal(0.5m, tick.GetTickSize(100m));
            Assert.Equal(1m, tick.GetTickSize(5000.0));
            Assert.Equal(100.5m, tick.Round(100.25m));
            // 50.25 on a 0.1 step is 502.5 ticks, which rounds away from zero to 503, giving 50.3.
            Assert.Equal(50.3m, tick.Round(50.25));
            Assert.Equal(1001m, tick.Round(1000.5m));
        }
    }
}
