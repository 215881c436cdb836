using System;

namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    /// <summary>
    /// The fields add-order and trade messages share, at the same offsets: order reference 10-21,
    /// side 22, then shares, symbol and price. The long forms widen shares from 6 to 10 digits and
    /// price from 10 digits with 4 implied decimals to 19 digits with 7. Each type parses into its
    /// one shared instance.
    /// </summary>
    public abstract class OrderMessage<T> : IMessage where T : OrderMessage<T>, new()
    {
        #region Messages Structure
        private const Int32 S_ORDERREF_LOC = 10;
        private const Int32 S_ORDERREF_LEN = 12;
        private const Int32 S_BUYSELL_LOC = 22;
        private const Int32 S_SHARES_LOC = 23;
        private const Int32 S_SHARES_LEN = 6;
        private const Int32 S_l_SHARES_LEN = 10;
        private const Int32 S_STOCK_LEN = 6;
        private const Int32 S_PRICE_LEN = 10;
        private const Int32 S_l_PRICE_LEN = 19;
        private const Double S_PRICE_DECIMAL_DIVISOR = 10000;
        private const Double S_l_PRICE_DECIMAL_DIVISOR = 10000000;

        #endregion

        public Int32 TimeStampMillis;
        public String OrderReference;
        public Boolean IsBuy;
        public UInt64 Shares;
        public String Symbol;
        public Double Price;

        private static readonly T _instance = new T();

        public abstract char MessageType { get; }

        public DateTime TimeStamp
        {
            get { return BatsMessageParser.Date.AddMilliseconds(TimeStampMillis); }
        }

        public override string ToString()
        {
            return String.Format("IMessage->{0}: Symbol={1},IsBuy={2},Shares={3},Price={4},OrderReference={5},TimeStamp={6}",
                GetType().Name, Symbol, IsBuy, Shares, Price, OrderReference, TimeStamp);
        }

        internal static IMessage ParseShort(ref String inbound)
        {
            return _instance.Parse(ref inbound, false);
        }

        internal static IMessage ParseLong(ref String inbound)
        {
            return _instance.Parse(ref inbound, true);
        }

        /// <summary>
        /// Fills this instance from a line of the short or long layout and returns it, or returns an
        /// Error naming the first field that failed.
        /// </summary>
        private IMessage Parse(ref String inbound, Boolean isLong)
        {
            Int32 sharesLength = isLong ? S_l_SHARES_LEN : S_SHARES_LEN;
            Int32 stockLocation = S_SHARES_LOC + sharesLength;
            Int64 priceRaw;
            if (!Int32.TryParse(inbound.Substring(BatsMessageParser.S_TIMESTAMP_LOC, BatsMessageParser.S_TIMESTAMP_LEN), out TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis", ref inbound);
            }
            if (!UInt64.TryParse(inbound.Substring(S_SHARES_LOC, sharesLength), out Shares))
            {
                return Error.GetInstance(GetType().Name + " failed to parse Shares as UInt64", ref inbound);
            }
            if (!Int64.TryParse(inbound.Substring(stockLocation + S_STOCK_LEN, isLong ? S_l_PRICE_LEN : S_PRICE_LEN), out priceRaw))
            {
                return Error.GetInstance(GetType().Name + " failed to parse Price as Int64", ref inbound);
            }

            OrderReference = inbound.Substring(S_ORDERREF_LOC, S_ORDERREF_LEN);
            IsBuy = inbound[S_BUYSELL_LOC] == 'B';
            Symbol = inbound.Substring(stockLocation, S_STOCK_LEN).TrimEnd();
            Price = priceRaw / (isLong ? S_l_PRICE_DECIMAL_DIVISOR : S_PRICE_DECIMAL_DIVISOR);
            return this;
        }
    }
}
