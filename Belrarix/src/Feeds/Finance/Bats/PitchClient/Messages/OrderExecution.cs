/*
 * Parses order-execution messages from fixed-width text into one shared static instance. There are
 * two layouts: a short one and a long one whose shares field is wider. ParseShort and ParseLong
 * each read the timestamp, then the executed shares, then copy the order and trade references, and
 * return an Error message as soon as a numeric field fails. Both parsers overwrite and return the
 * same object, so a caller that must keep a result past the next parse has to call Clone first.
 * TimeStamp turns the stored milliseconds into a DateTime relative to BatsMessageParser.Date.
 */
using System;

namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    public class OrderExecution : IMessage
    {
        #region Messages Structure
        /// <summary>
        /// Short layout, zero-based: the order reference is at 10 to 21, shares at 22 to 27 and the
        /// trade reference at 28 to 39, so the text must hold at least 40 characters or Substring
        /// throws.
        /// </summary>
        private const Int32 S_E_ORDERREF_LOC = 10;
        private const Int32 S_E_ORDERREF_LEN = 12;
        private const Int32 S_E_SHARES_LOC = 22;
        private const Int32 S_E_SHARES_LEN = 6;
        private const Int32 S_E_TRADEREF_LOC = 28;
        private const Int32 S_E_TRADEREF_LEN = 12;

        /// <summary>
        /// Long layout: the shares field grows from 6 to 10 characters, which pushes the trade
        /// reference from 28 to 32, so the text needs at least 44 characters.
        /// </summary>
        private const Int32 S_e_ORDERREF_LOC = 10;
        private const Int32 S_e_ORDERREF_LEN = 12;
        private const Int32 S_e_SHARES_LOC = 22;
        private const Int32 S_e_SHARES_LEN = 10;
        private const Int32 S_e_TRADEREF_LOC = 32;
        private const Int32 S_e_TRADEREF_LEN = 12;

        #endregion
        
        public Int32 TimeStampMillis;
        public String OrderReference;
        public String TradeReference;
        public UInt64 ExecutedShares;

        private OrderExecution()
        {

        }
        /// <summary>
        /// Returns this processing instance. This Message Parser supports Zero Allocation Concurrent processing so that there is no Garbage Collection on the Application heap.
        /// </summary>
        public static OrderExecution GetInstance()
        {
            return _instance;
        }
        
        public char MessageType
        {
            get { return 'E'; }
        }

        public DateTime TimeStamp
        {
            // For example, 34200000 stored milliseconds yields Date plus 9 hours 30 minutes.
            get { return BatsMessageParser.Date.AddMilliseconds(TimeStampMillis); }
        }
        
        public override string ToString()
        {
            return String.Format("IMessage->OrderExec: OrderReference={0},TradeReference={1},ExecutedShares={2},TimeStamp={3}", 
                OrderReference, TradeReference, ExecutedShares, TimeStamp);
        }
        /// <summary>
        /// This single instance is returned by GetInstance and by both parsers, and every
        /// successful parse overwrites its fields in place.
        /// </summary>
        private static OrderExecution _instance = new OrderExecution();
        #region SpecificStringParsing

        internal static IMessage ParseShort(ref String inbound)
        {
            // On a failure, the fields parsed earlier in this call are already overwritten, while
            // the later ones still hold the previous message's values.
            if(!Int32.TryParse(inbound.Substring(BatsMessageParser.S_TIMESTAMP_LOC, BatsMessageParser.S_TIMESTAMP_LEN), out _instance.TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis as Double", ref inbound);
            }
            if (!UInt64.TryParse(inbound.Substring(S_E_SHARES_LOC, S_E_SHARES_LEN), out _instance.ExecutedShares))
            {
                return Error.GetInstance("OrderExecution failed to parse ExecutedShares as Int64", ref inbound);
            }

            // The references are copied as raw text, padding included, and are not checked.
            _instance.OrderReference = inbound.Substring(S_E_ORDERREF_LOC, S_E_ORDERREF_LEN);
            _instance.TradeReference = inbound.Substring(S_E_TRADEREF_LOC, S_E_TRADEREF_LEN);
            return _instance;
        }

        internal static IMessage ParseLong(ref String inbound)
        {
            if (!Int32.TryParse(inbound.Substring(BatsMessageParser.S_TIMESTAMP_LOC, BatsMessageParser.S_TIMESTAMP_LEN), out _instance.TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis as Double", ref inbound);
            }
            if (!UInt64.TryParse(inbound.Substring(S_e_SHARES_LOC, S_e_SHARES_LEN), out _instance.ExecutedShares))
            {
                return Error.GetInstance("OrderExecution failed to parse ExecutedShares as Int64", ref inbound);
            }

            _instance.OrderReference = inbound.Substring(S_e_ORDERREF_LOC, S_e_ORDERREF_LEN);
            _instance.TradeReference = inbound.Substring(S_e_TRADEREF_LOC, S_e_TRADEREF_LEN);
            return _instance;
        }
        
        #endregion

        /// <summary>
        /// Copies the object Clone is called on.
        /// </summary>
        public OrderExecution Clone()
        {
            // Strings are immutable, so sharing them keeps the copy unaffected by later parses
            // into the shared instance.
            return new OrderExecution{ExecutedShares = this.ExecutedShares, OrderReference=this.OrderReference, TimeStampMillis =this.TimeStampMillis, TradeReference = this.TradeReference};
        }
    }
}
