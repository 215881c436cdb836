/*
 * Holds one open-high-low-close price bar with a volume and a timestamp; the bar can be built from
 * numbers or strings and then grown tick by tick through Update. Update treats a zero open or low
 * as not yet set, so a bar created empty takes its first traded price as its open, low and close.
 * Constructors that take no timestamp stamp the bar with the current local time.
 */
using System;

namespace Belrarix.Objects.Finance.Prices
{
    public class OHLC : IOHLC
    {
        #region Fields

        #region Open

        private double _open;

        #endregion

        #region High

        private double _high;

        #endregion

        #region Low

        private double _low;

        #endregion

        #region Close

        private double _close;

        #endregion

        #region Volume

        private ulong _volume;

        #endregion

        #region TimeStamp

        private DateTime _timeStamp;

        #endregion

        #endregion

        #region Constructors

        public OHLC()
        {
            _open = 0;
            _high = 0;
            _low = 0;
            _close = 0;
            _volume = 0;
            _timeStamp = DateTime.Now;
        }

        public OHLC(double open, double high, double low, double close)
        {
            _open = open;
            _high = high;
            _low = low;
            _close = close;
            _volume = 0;
            _timeStamp = DateTime.Now;
        }

        public OHLC(double open, double high, double low, double close, ulong volume)
        {
            _open = open;
            _high = high;
            _low = low;
            _close = close;
            _volume = volume;
            _timeStamp = DateTime.Now;
        }

        public OHLC(double open, double high, double low, double close, ulong volume, DateTime timeStamp)
        {
            _open = open;
            _high = high;
            _low = low;
            _close = close;
            _volume = volume;
            _timeStamp = timeStamp;
        }

        /// <summary>
        /// double.Parse and ulong.Parse use the current culture and throw on malformed text, so one
        /// bad field stops construction.
        /// </summary>
        public OHLC(string open, string high, string low, string close, string volume)
        {
            _open = double.Parse(open);
            _high = double.Parse(high);
            _low = double.Parse(low);
            _close = double.Parse(close);
            _volume = ulong.Parse(volume);
            _timeStamp = DateTime.Now;
        }

        #endregion








        #region Properties

        public double Open { get { return _open; } set { _open = value; } }

        public double High { get { return _high; } set { _high = value; } }

        public double Low { get { return _low; } set { _low = value; } }

        public double Close { get { return _close; } set { _close = value; } }

        public ulong Volume { get { return _volume; } set { _volume = value; } }

        public DateTime TimeStamp { get { return _timeStamp; } set { _timeStamp = value; } }


        /// <summary>
        /// Volume and timestamp are left out, which gives text such as 10:12:9:11.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}:{1}:{2}:{3}", Open, High, Low, Close);
        }

        #endregion

        #region Methods

        public void Update(double price, ulong volume, DateTime timeStamp)
        {
            _timeStamp = timeStamp; // so that incorrect timeStamps are corrected after each tick
            // Volume accumulates across ticks instead of being replaced.
            _volume += volume;
            _close = price;

            // The high starts at 0, so a new bar's first positive price always raises it. For
            // example, on an empty bar Update(10, 100, t) gives an open, high, low and close of 10
            // with a volume of 100. A following Update(9, 50, t) then lowers the low and close to
            // 9 and raises the volume to 150.
            if (price > _high)
                _high = price;
            if (_low == 0 || price < _low)
                _low = price;
            if (_open == 0)
                _open = price;

        }

        #endregion
    }
}
