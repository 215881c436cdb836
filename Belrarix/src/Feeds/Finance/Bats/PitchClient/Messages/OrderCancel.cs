/*
 * Parses cancel lines of the fixed-width feed into one reused OrderCancel: the timestamp at the
 * parser's shared offset, the 12-character order reference at 10 and the canceled shares at 22, 6
 * digits in the short form and 10 in the long. A field that fails to parse returns the shared
 * Error instead.
 */
using System;

namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    /// <summary>
    /// Parses short 'X' and long 'x' cancel messages, which take shares off a resting order. The
    /// long form widens shares from 6 to 10 digits.
    /// </summary>
    public class OrderCancel : IMessage
    {
        #region Messages Structure
        private const Int32 S_X_ORDERREF_LOC = 10;
        private const Int32 S_X_ORDERREF_LEN = 12;
        private const Int32 S_X_SHARES_LOC = 22;
        private const Int32 S_X_SHARES_LEN = 6;
        private const Int32 S_x_SHARES_LEN = 10;

        #endregion

        public Int32 TimeStampMillis;
        public String OrderReference;
        public UInt64 CanceledShares;

        private OrderCancel()
        {
        }

        public char MessageType
        {
            // Both the short and the long form report 'X'.
            get { return 'X'; }
        }

        public DateTime TimeStamp
        {
            // Milliseconds past the parser's Date: 34200000 gives 09:30:00 on that day.
            get { return BatsMessageParser.Date.AddMilliseconds(TimeStampMillis); }
        }

        public override string ToString()
        {
            return String.Format("IMessage->OrderCancel: OrderReference={0},CanceledShares={1},TimeStamp={2}",
                OrderReference, CanceledShares, TimeStamp);
        }

        /// <summary>
        /// Each parse overwrites this single shared instance.
        /// </summary>
        private static OrderCancel _instance = new OrderCancel();
        #region SpecificStringParsing

        internal static IMessage ParseShort(ref String inbound)
        {
            return Parse(ref inbound, S_X_SHARES_LEN);
        }

        internal static IMessage ParseLong(ref String inbound)
        {
            return Parse(ref inbound, S_x_SHARES_LEN);
        }

        private static IMessage Parse(ref String inbound, Int32 sharesLength)
        {
            // Fields are parsed straight into the shared instance, so after a failure it can hold
            // a mix of this line and the last one; only a returned OrderCancel is meant to be
            // read.
            if (!Int32.TryParse(inbound.Substring(BatsMessageParser.S_TIMESTAMP_LOC, BatsMessageParser.S_TIMESTAMP_LEN), out _instance.TimeStampMillis))
            {
                return Error.GetInstance("Sequenced data message failed to parse TimeStamp millis", ref inbound);
            }
            // Example: short shares "000100" parse to 100. A line too short for the field throws
            // from Substring rather than returning an Error.
            if (!UInt64.TryParse(inbound.Substring(S_X_SHARES_LOC, sharesLength), out _instance.CanceledShares))
            {
                return Error.GetInstance("OrderCancel failed to parse CanceledShares as UInt64", ref inbound);
            }

            // Taken as it stands, padding included, and only after both numeric fields have
            // parsed.
            _instance.OrderReference = inbound.Substring(S_X_ORDERREF_LOC, S_X_ORDERREF_LEN);
            return _instance;
        }

        #endregion
    }
}
