/*
 * Checks OHLCMinuteBars, a fixed grid of one-minute bars from a start time to an end time. Trades
 * land in the bar of their minute, and lookbacks over the bars ending at an index give previous
 * highs and lows, simple and weighted moving averages, Bollinger bands and RSI. Both tests use the
 * same seven trades, built by NewBars.
 */
using System;
using Belrarix.Toolbox.Collections.TimeSeries;
using Xunit;

namespace Belrarix.Tests
{
    public class OHLCMinuteBarsTests
    {
        private static readonly DateTime Start = new DateTime(2024, 3, 4, 8, 0, 0);

        /// <summary>
        /// One-minute bars 08:00 to 08:10. Closes 11, 10, 10 (no trade: flat), 14, 14; mids 10,
        /// 10, 10, 14.5, 14.
        /// </summary>
        private static OHLCMinuteBars NewBars(out int[] indexes)
        {
            // Ten one-minute bars, indexes 0 to 9, covering 08:00 up to but not including 08:10.
            var bars = new OHLCMinuteBars(Start, Start.AddMinutes(10), TimeSpan.FromMinutes(1));
            // Trades at 10, 40 and 50 seconds fall in bar 0 (high 12, low 8, close 11), 90 in bar
            // 1, 185 and 200 in bar 3, and 240 in bar 4. Bar 2 gets no trade.
            int[] seconds = { 10, 40, 50, 90, 185, 200, 240 };
            double[] prices = { 12, 8, 11, 10, 15, 14, 14 };
            indexes = new int[seconds.Length];
            for (int i = 0; i < seconds.Length; i++)
            {
                Assert.True(bars.TryAdd(Start.AddSeconds(seconds[i]), prices[i], 100, out indexes[i]));
                // After the sixth trade bar 3 holds 15 and 14, so its mid is (15 + 14) / 2.
                if (i == 5)
                {
                    Assert.Equal(15, bars.High);
                    Assert.Equal(14, bars.Low);
                    Assert.Equal(14.5, bars.Mid);
                }
            }
            return bars;
        }

        [Fact]
        public void TradesFallIntoTheirMinuteAndPreviousHighLowSpanTheBarsEndingAtIndex()
        {
            int[] indexes;
            OHLCMinuteBars bars = NewBars(out indexes);
            Assert.Equal(new[] { 0, 0, 0, 1, 3, 3, 4 }, indexes);

            int index;
            // A time before the start or at the end time is refused; for the end time the index
            // still comes back as 10.
            Assert.False(bars.TryAdd(Start.AddSeconds(-1), 10, 100, out index));
            Assert.False(bars.TryAdd(Start.AddMinutes(10), 10, 100, out index));
            Assert.Equal(10, index);

            double high, low;
            // Three bars ending at index 2 are bars 0 to 2, whose high is 12 and low 8, both from
            // bar 0.
            Assert.True(bars.TryGetPreviousHighLow(2, 3, out high, out low));
            Assert.Equal(12, high);
            Assert.Equal(8, low);
            // Bars 3 and 4 give the high of 15 traded in bar 3.
            Assert.True(bars.TryGetPreviousHigh(4, 2, out high));
            Assert.Equal(15, high);
            // Bars 1 to 3 give a low of 10, from bar 1 and the flat bar 2.
            Assert.True(bars.TryGetPreviousLow(3, 3, out low));
            Assert.Equal(10, low);
            // Not enough history, and a bar not yet begun.
            Assert.False(bars.TryGetPreviousLow(1, 3, out low));
            Assert.False(bars.TryGetPreviousHigh(5, 1, out high));
        }

        [Fact]
        public void MovingAveragesBandsAndRSIFollowTheStandardArithmetic()
        {
            int[] indexes;
            OHLCMinuteBars bars = NewBars(out indexes);

            // Closes of bars 1 to 4: (10 + 10 + 14 + 14) / 4 = 12.
            Assert.Equal(12, bars.GetMovingAverage(4, 4, OHLCMinuteBars.Data.Close, OHLCMinuteBars.MAType.SMA), 9);
            // (10*1 + 10*2 + 14*3 + 14*4) / 10
            Assert.Equal(12.8, bars.GetMovingAverage(4, 4, OHLCMinuteBars.Data.Close, OHLCMinuteBars.MAType.WMA), 9);
            // Mids of bars 3 and 4: (14.5 + 14) / 2 = 14.25.
            Assert.Equal(14.25, bars.GetMovingAverage(4, 2, OHLCMinuteBars.Data.Mid, OHLCMinuteBars.MAType.SMA), 9);
            // The window is cut to the five bars with data.
            Assert.Equal(11.8, bars.GetMovingAverage(4, 10, OHLCMinuteBars.Data.Close, OHLCMinuteBars.MAType.SMA), 9);

            // Closes 10, 10, 14, 14: population standard deviation 2.
            double high, ma, low;
            // The bands are the weighted average 12.8 plus and minus 2 * 2.
            bars.GetBollingerBands(4, 4, 2, out high, out ma, out low, OHLCMinuteBars.Data.Close, OHLCMinuteBars.MAType.WMA);
            Assert.Equal(16.8, high, 9);
            Assert.Equal(12.8, ma, 9);
            Assert.Equal(8.8, low, 9);

            // Changes -1, 0, +4, 0: 100 - 100 / (1 + 4 / 1).
            Assert.Equal(80, bars.GetRSI(4, 4, OHLCMinuteBars.Data.Close), 9);
            // Mids 10, 14.5, 14: 100 - 100 / (1 + 4.5 / 0.5).
            Assert.Equal(90, bars.GetRSI(4, 2, OHLCMinuteBars.Data.Mid), 9);
            // Closes 10, 14, 14 give changes of +4 and 0 with no losses, so the RSI is 100.
            Assert.Equal(100, bars.GetRSI(4, 2, OHLCMinuteBars.Data.Close), 9);
            // Closes 11 and 10 give a single loss and no gain, so the RSI is 0.
            Assert.Equal(0, bars.GetRSI(1, 1, OHLCMinuteBars.Data.Close), 9);
            // Closes 10 and 10 give no gain and no loss, which reads as 50.
            Assert.Equal(50, bars.GetRSI(2, 1, OHLCMinuteBars.Data.Close), 9);
        }
    }
}
