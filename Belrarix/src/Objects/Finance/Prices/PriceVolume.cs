using System;

namespace Belrarix.Objects.Finance.Prices
{
    /// <summary>
    /// Represents a base level of the price book
    /// </summary>
    public class PriceVolume : IPriceVolume
    {
        /// <summary>
        /// Represents the type of price which is being represented e.g Ask
        /// </summary>
        public enum PriceType
        {
            /// <summary>
            /// Values are explicit, so adding or reordering members leaves the existing numbers
            /// unchanged.
            /// </summary>
            Bid = 0,
            Ask = 1,
            Last = 2
        }

        #region Method
        /// <summary>
        /// Price and volume start at zero and TimeStamp at default(DateTime) until Update or the
        /// setters fill them.
        /// </summary>
        public PriceVolume(PriceType type) { _type = type; }
        public PriceVolume(PriceType type, double price, ulong volume) { _price = price; _volume = volume; _type = type; }
        public PriceVolume(PriceType type, double price, ulong volume, DateTime timeStamp) { _price = price; _volume = volume; _timeStamp = timeStamp; _type = type; }
        #endregion

        #region Members
        double _price;
        ulong _volume;
        DateTime _timeStamp;
        PriceType _type;
        #endregion

        #region Properties
        /// <summary>
        /// Holds the price for this level
        /// </summary>
        public double Price
        {
            get { return _price; }
            set { _price = value; }
        }

        /// <summary>
        /// Holds the volume for this level of price
        /// </summary>
        public ulong Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        /// <summary>
        /// Gets the exact time which the dpeth of market was captured
        /// </summary>
        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }

        /// <summary>
        /// Gets the type of market depth this represents e.g. Bid
        /// </summary>
        public PriceType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        #endregion

        /// <summary>
        /// A string which represents the depth we hold
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Volume + "@" + Price;
        }


        /// <summary>
        /// Leaves TimeStamp as it was, so it can be older than the price and volume it sits beside.
        /// </summary>
        public void Update(double price, ulong volume)
        {
            _price = price;
            _volume = volume;
        }

        public void Update(double price, ulong volume, DateTime timeStamp)
        {
            _price = price;
            _volume = volume;
            _timeStamp = timeStamp;
        }
    }
}
