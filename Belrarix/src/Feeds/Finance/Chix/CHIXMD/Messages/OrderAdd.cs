/*
 * Parses add-order messages from fixed-width text into a single reusable instance. There is a
 * short layout and a long layout that widens the shares and price fields and scales the price
 * differently. Each parser checks the timestamp, shares, order reference and raw price in that
 * order, and returns an Error message on the first field that fails. Only when all four succeed
 * does it set the side, the symbol and the decimal price. Every call returns the same object, so a
 * result must be cloned before the next parse if it is to be kept, while the public constructor
 * builds a standalone instance from decoded values.
 */
using System;

namespace Belrarix.Feeds.Finance.Chix.CHIXMD.Messages
{
    public class OrderAdd : IMessage
    {

        #region Message Structure

        /// <summary>
        /// Short layout, zero-based: the order reference is at 10 to 18, the side at 19, shares at
        /// 20 to 25, the symbol at 26 to 31 and the price at 32 to 41.
        /// </summary>
        private const Int32 S_A_LEN = 43;
        private const Int32 S_A_ORDERREF_LOC = 10;
        private const Int32 S_A_ORDERREF_LEN = 9;
        private const Int32 S_A_BUYSELL_LOC = 19;
        private const Int32 S_A_SHARES_LOC = 20;
        private const Int32 S_A_SHARES_LEN = 6;
        private const Int32 S_A_STOCK_LOC = 26;
        private const Int32 S_A_STOCK_LEN = 6;
        private const Int32 S_A_PRICE_LOC = 32;
        private const Int32 S_A_PRICE_LEN = 10;
        /// <summary>
        /// The price is an integer with four implied decimals, so a field of 0000123450 parses to
        /// 123450 and becomes 12.345.
        /// </summary>
        private const Int32 S_A_PRICE_DECIMAL_DIVISOR = 10000;

        /// <summary>
        /// Long layout: shares widen to 10 characters, which moves the symbol to 30 to 35 and the
        /// price to 36 to 54.
        /// </summary>
        private const Int32 S_a_LEN = 56;
        private const Int32 S_a_ORDERREF_LOC = 10;
        private const Int32 S_a_ORDERREF_LEN = 9;
        private const Int32 S_a_BUYSELL_LOC = 19;
        private const Int32 S_a_SHARES_LOC = 20;
        private const Int32 S_a_SHARES_LEN = 10;
        private const Int32 S_a_STOCK_LOC = 30;
        private const Int32 S_a_STOCK_LEN = 6;
        private const Int32 S_a_PRICE_LOC = 36;
        private const Int32 S_a_PRICE_LEN = 19;
        /// <summary>
        /// This layout uses seven implied decimals, so a raw price of 123450000 becomes 12.345.
        /// </summary>
        private const Int32 S_a_PRICE_DECIMAL_DIVISOR = 10000000;

        #endregion
        
        public Int32 TimeStampMillis;
        public Int32 OrderReference;
        public Boolean IsBuy;
        public UInt64 Shares;
        public String Stock;
        /// <summary>
        /// The unscaled integer is kept next to Price so that Clone can preserve it; the public
        /// constructor leaves it at zero.
        /// </summary>
        private Int64 PriceRaw;
        public Double Price;

        private OrderAdd()
        {

        }
        /// <summary>
        /// Returns this processing instance. This Message Parser supports Zero Allocation Concurrent processing so that there is no Garbage Collection on the Application heap.
        /// </summary>
        public static OrderAdd GetInstance()
        {
            return m_Instance;
        }
        
        public OrderAdd(DateTime timeStamp, Int32 orderReference, Boolean isBuy, UInt64 shares, String stock, Double price)
        {
            // The difference is cast to Int32, which drops any fractional millisecond.
            TimeStampMillis = (Int32)(timeStamp - MessageParser.Date).TotalMilliseconds;
            OrderReference = orderReference;
            IsBuy = isBuy;
            Shares = shares;
            Stock = stock;
            Price = price;
        }


        public char MessageType { get { return 'S'; } }


        public DateTime TimeStamp { get { return MessageParser.Date.AddMilliseconds(TimeStampMillis); } }


        public override string ToString()
        {
            return String.Format("IMessage->OrderAdd: Stock={0},IsBuy={1},Shares={2},Price={3},OrderReference={4},TimeStamp={5}", Stock, IsBuy, Shares, Price, OrderReference, TimeStamp);
        }


        private static OrderAdd m_Instance = new OrderAdd();


        #region SpecificStringParsing

        internal static IMessage ParseShort(ref String inbound)
        {
            // The timestamp is read from the eight characters starting at index 1.
            if (!Int32.TryParse(inbound.Substring(1, 8), out m_Instance.TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis as Double", inbound);
            }
            if (!UInt64.TryParse(inbound.Substring(S_A_SHARES_LOC, S_A_SHARES_LEN), out m_Instance.Shares))
            {
                return Error.GetInstance("OrderAdd failed to parse Shares as Int32", inbound);
            }
            if (!Int32.TryParse(inbound.Substring(S_A_ORDERREF_LOC, S_A_ORDERREF_LEN), out m_Instance.OrderReference))
            {
                return Error.GetInstance("OrderAdd failed to parse OrderReference as Int32", inbound);
            }
            if (!Int64.TryParse(inbound.Substring(S_A_PRICE_LOC, S_A_PRICE_LEN), out m_Instance.PriceRaw))
            {
                return Error.GetInstance("OrderAdd failed to parse Price as Int64", inbound);
            }

            // Only an uppercase B means buy; any other character, a space included, is taken as
            // sell.
            m_Instance.IsBuy = (inbound[S_A_BUYSELL_LOC] == 'B');
            // An empty trim-character array makes TrimEnd strip trailing white space, so a padded
            // symbol such as "ABC   " becomes "ABC".
            m_Instance.Stock = inbound.Substring(S_A_STOCK_LOC, S_A_STOCK_LEN).TrimEnd(new Char[] { });
            // The cast to Double happens before the division, so the result keeps its fraction
            // instead of truncating.
            m_Instance.Price = (Double)m_Instance.PriceRaw / S_A_PRICE_DECIMAL_DIVISOR;

            return m_Instance;
        }

        internal static IMessage ParseLong(ref String inbound)
        {
            // The checks run in the same order as in ParseShort, and a failed check leaves the
            // earlier fields of the shared instance already overwritten.
            if (!Int32.TryParse(inbound.Substring(1, 8), out m_Instance.TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis as Double", inbound);
            }
            if (!UInt64.TryParse(inbound.Substring(S_a_SHARES_LOC, S_a_SHARES_LEN), out m_Instance.Shares))
            {
                return Error.GetInstance("OrderAdd failed to parse Shares as Int32", inbound);
            }
            if (!Int32.TryParse(inbound.Substring(S_a_ORDERREF_LOC, S_a_ORDERREF_LEN), out m_Instance.OrderReference))
            {
                return Error.GetInstance("OrderAdd failed to parse OrderReference as Int32", inbound);
            }
            if (!Int64.TryParse(inbound.Substring(S_a_PRICE_LOC, S_a_PRICE_LEN), out m_Instance.PriceRaw))
            {
                return Error.GetInstance("OrderAdd failed to parse Price as Int64", inbound);
            }

            m_Instance.IsBuy = (inbound[S_a_BUYSELL_LOC] == 'B');
            m_Instance.Stock = inbound.Substring(S_a_STOCK_LOC, S_a_STOCK_LEN).TrimEnd(new Char[] { });
            m_Instance.Price = (Double)m_Instance.PriceRaw / S_a_PRICE_DECIMAL_DIVISOR;

            return m_Instance;
        }

        #endregion

        /// <summary>
        /// Copies the fields of the object Clone is called on.
        /// </summary>
        public OrderAdd Clone()
        {
            // PriceRaw is private, so copying it here is the only way a clone carries the unscaled
            // value.
            return new OrderAdd { IsBuy = this.IsBuy, OrderReference = this.OrderReference, TimeStampMillis = this.TimeStampMillis, Price = this.Price, PriceRaw = this.PriceRaw, Shares = this.Shares, Stock = this.Stock };
        }

    }
}
