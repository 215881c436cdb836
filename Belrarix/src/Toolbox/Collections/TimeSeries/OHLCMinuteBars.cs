using System;

namespace Belrarix.Toolbox.Collections.TimeSeries
{
    /// <summary>
    /// Price bars of a fixed size between a start and an end time. Bar i spans
    /// [StartTime + i * size, StartTime + (i + 1) * size). A bar with no trade of its own, between
    /// two bars with trades, is flat at the previous close. The indicators take the count bars
    /// ending at index (inclusive), cut to the bars that hold data.
    /// </summary>
    public class OHLCMinuteBars
    {
        /// <summary>
        /// The value an indicator reads from each bar: its close, or the middle of its range.
        /// </summary>
        public enum Data { Close, Mid }

        /// <summary>
        /// Simple, or linearly weighted with the newest bar weighing most.
        /// </summary>
        public enum MAType { SMA, WMA }

        private readonly DateTime _start;
        private readonly DateTime _end;
        private readonly TimeSpan _barSize;
        private readonly double[] _high;
        private readonly double[] _low;
        private readonly double[] _close;
        private int _first = -1;
        private int _current = -1;

        public OHLCMinuteBars(DateTime start, DateTime end, TimeSpan barSize)
        {
            _start = start;
            _end = end;
            _barSize = barSize;
            int count = Math.Max((int)Math.Ceiling((end - start).Ticks / (double)barSize.Ticks), 0);
            _high = new double[count];
            _low = new double[count];
            _close = new double[count];
        }

        /// <summary>
        /// The bar size in minutes.
        /// </summary>
        public double BarSize { get { return _barSize.TotalMinutes; } }

        public DateTime StartTime { get { return _start; } }

        public DateTime EndTime { get { return _end; } }

        /// <summary>
        /// High of the latest bar.
        /// </summary>
        public double High { get { return _current < 0 ? 0 : _high[_current]; } }

        /// <summary>
        /// Low of the latest bar.
        /// </summary>
        public double Low { get { return _current < 0 ? 0 : _low[_current]; } }

        /// <summary>
        /// Middle of the latest bar's range.
        /// </summary>
        public double Mid { get { return (High + Low) / 2; } }

        /// <summary>
        /// Adds a trade to the bar its time falls in; barIndex is that bar's index even when the
        /// time is outside the bars. Fails for a time before StartTime, at or after EndTime, or
        /// before the first bar with data. No bar reads the volume, so it is not kept.
        /// </summary>
        public bool TryAdd(DateTime time, double price, ulong volume, out int barIndex)
        {
            barIndex = (int)Math.Floor((time - _start).Ticks / (double)_barSize.Ticks);
            if (time < _start || time >= _end || barIndex < _first)
                return false;

            if (barIndex > _current)
            {
                // Bars skipped since the latest one stay flat at its close.
                for (int i = _current + 1; _current >= 0 && i < barIndex; i++)
                {
                    _high[i] = _low[i] = _close[i] = _close[_current];
                }
                _high[barIndex] = _low[barIndex] = price;
                _current = barIndex;
                if (_first < 0) _first = barIndex;
            }
            _high[barIndex] = Math.Max(_high[barIndex], price);
            _low[barIndex] = Math.Min(_low[barIndex], price);
            _close[barIndex] = price;
            return true;
        }

        public bool TryGetPreviousHigh(int index, int count, out double high)
        {
            double low;
            return TryGetPreviousHighLow(index, count, out high, out low);
        }

        public bool TryGetPreviousLow(int index, int count, out double low)
        {
            double high;
            return TryGetPreviousHighLow(index, count, out high, out low);
        }

        /// <summary>
        /// Highest high and lowest low of the count bars ending at index. Fails, leaving both 0,
        /// unless all count bars hold data.
        /// </summary>
        public bool TryGetPreviousHighLow(int index, int count, out double high, out double low)
        {
            high = low = 0;
            int from;
            if (Window(index, count, out from) < count || count < 1)
                return false;

            high = double.MinValue;
            low = double.MaxValue;
            for (int i = from; i <= index; i++)
            {
                high = Math.Max(high, _high[i]);
                low = Math.Min(low, _low[i]);
            }
            return true;
        }

        /// <summary>
        /// Average of the data over the count bars ending at index; 0 when none holds data.
        /// </summary>
        public double GetMovingAverage(int index, int count, Data data, MAType type)
        {
            int from;
            int n = Window(index, count, out from);
            double sum = 0;
            double weights = 0;
            for (int i = 0; i < n; i++)
            {
                double weight = type == MAType.WMA ? i + 1 : 1;
                sum += weight * Value(from + i, data);
                weights += weight;
            }
            return n == 0 ? 0 : sum / weights;
        }

        /// <summary>
        /// RSI of the count changes ending at index, from average gain over average loss
        /// (100 - 100 / (1 + gain / loss)). No loss gives 100; no change at all gives 50.
        /// </summary>
        public double GetRSI(int index, int count, Data data)
        {
            int from;
            int n = Window(index, count + 1, out from);
            double gain = 0;
            double loss = 0;
            for (int i = from + 1; i < from + n; i++)
            {
                double change = Value(i, data) - Value(i - 1, data);
                if (change > 0) gain += change;
                else loss -= change;
            }
            if (loss == 0)
                return gain == 0 ? 50 : 100;
            return 100 - 100 / (1 + gain / loss);
        }

        /// <summary>
        /// Bands stdDevs standard deviations (population, about the simple mean) of the data
        /// either side of its moving average, over the count bars ending at index.
        /// </summary>
        public void GetBollingerBands(int index, int count, double stdDevs, out double high, out double ma, out double low,
            Data data, MAType type)
        {
            ma = GetMovingAverage(index, count, data, type);
            int from;
            int n = Window(index, count, out from);
            double mean = GetMovingAverage(index, count, data, MAType.SMA);
            double squares = 0;
            for (int i = from; i < from + n; i++)
            {
                squares += Math.Pow(Value(i, data) - mean, 2);
            }
            double deviation = n == 0 ? 0 : Math.Sqrt(squares / n);
            high = ma + stdDevs * deviation;
            low = ma - stdDevs * deviation;
        }

        /// <summary>
        /// Cuts the count bars ending at index to those holding data; returns how many remain and
        /// the first of them.
        /// </summary>
        private int Window(int index, int count, out int from)
        {
            from = Math.Max(index - count + 1, _first);
            return _current < 0 || index > _current ? 0 : Math.Max(index - from + 1, 0);
        }

        private double Value(int index, Data data)
        {
            return data == Data.Close ? _close[index] : (_high[index] + _low[index]) / 2;
        }
    }
}
