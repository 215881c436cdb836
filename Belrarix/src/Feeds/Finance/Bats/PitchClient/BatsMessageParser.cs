/*
 * Turns one sequenced BATS PITCH message string into a typed IMessage. TryParseMessage reads the
 * type character at a fixed offset and requires the string to have exactly the length set for that
 * type. It then hands the string to the matching short or long parser of OrderAdd, OrderExecution,
 * OrderCancel or Trade. For a length mismatch or an unrecognized type it sets message to an Error
 * carrying the input and returns false. Otherwise the result is true only when the parser produced
 * the expected message class.
 */
using System;
using Belrarix.Feeds.Finance.Bats.PitchClient.Messages;

namespace Belrarix.Feeds.Finance.Bats.PitchClient
{
    /*
     * just the lowest level message parser; generic to the exchange (BATS) - 
     * no concept of 'hedonistic' or 'agressive'
     */
    static class BatsMessageParser
    {
        /// <summary>
        /// The timestamp occupies characters 1 through 8 of each message, directly before the type
        /// character at index 9; these two constants are public, unlike the type offset.
        /// </summary>
        public const int S_TIMESTAMP_LOC = 1;
        public const int S_TIMESTAMP_LEN = 8;
        private const int S_MESSAGETYPE_LOC = 9;

        /// <summary>
        /// These are exact total string lengths per message type. Each lowercase type is the long
        /// form of its uppercase counterpart and is longer, e.g. 'a' is 59 characters against 46
        /// for 'A'. A message one character off its expected length is rejected rather than parsed.
        /// </summary>
        private const int S_A_LEN = 46;
        private const int S_a_LEN = 59;
        private const int S_E_LEN = 40;
        private const int S_e_LEN = 44;
        private const int S_X_LEN = 28;
        private const int S_x_LEN = 32;
        private const int S_P_LEN = 57;
        private const int S_p_LEN = 70;

        /// <summary>
        /// Evaluated once, when the class is first initialized, so it keeps that day's date for the
        /// life of the process.
        /// </summary>
        public static readonly DateTime Date = DateTime.Today;

        /// <summary>
        /// Both parameters are passed by reference; message is overwritten in every branch except
        /// 'B', which returns false and leaves the caller's value as it was.
        /// </summary>
        internal static bool TryParseMessage(ref string inbound, ref IMessage message)
        {
            // Guards the index read at S_MESSAGETYPE_LOC.
            if (inbound.Length <= S_MESSAGETYPE_LOC)
            {
                // A 9-character string fails here because index 9 would be past its end; a
                // 10-character one passes and then fails the exact-length check of whatever type
                // it carries.
                message = Error.GetInstance($"Sequenced message failed minimum length check of {S_MESSAGETYPE_LOC}", ref inbound);
                return false; //early return
            }

            // Case matters: 'A' and 'a' select different layouts and lengths.
            switch(inbound[S_MESSAGETYPE_LOC])
            {
                case 'A':
                    if (inbound.Length != S_A_LEN)
                    {
                        message = Error.GetInstance($"OrderAdd failed message length check of {S_A_LEN}", ref inbound);
                        return false; //early return
                    }
                    // Example: a 46-character string with 'A' at index 9 reaches here, while one
                    // of 45 or 47 characters was stopped above with an Error.
                    message = OrderAdd.ParseShort(ref inbound);
                    // If ParseShort returns null or any other IMessage type, the method returns
                    // false while message still holds that result; the same holds for every parser
                    // branch below.
                    return (message as OrderAdd) != null;

                case 'a':
                    if (inbound.Length != S_a_LEN)
                    {
                        message = Error.GetInstance($"OrderAdd failed message length check of {S_a_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = OrderAdd.ParseLong(ref inbound);
                    return (message as OrderAdd) != null;

                case 'E':
                    if (inbound.Length != S_E_LEN)
                    {
                        message = Error.GetInstance($"OrderExecution (short) failed message length check of {S_E_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = OrderExecution.ParseShort(ref inbound);
                    return (message as OrderExecution) != null;

                case 'e':
                    if (inbound.Length != S_e_LEN)
                    {
                        message = Error.GetInstance($"OrderExecution (long) failed message length check of {S_e_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = OrderExecution.ParseLong(ref inbound);
                    return (message as OrderExecution) != null;

                case 'X':
                    if (inbound.Length != S_X_LEN)
                    {
                        message = Error.GetInstance($"OrderCancel (short) failed message length check of {S_X_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = OrderCancel.ParseShort(ref inbound);
                    return (message as OrderCancel) != null;

                case 'x':
                    if (inbound.Length != S_x_LEN)
                    {
                        message = Error.GetInstance($"OrderCancel (long) failed message length check of {S_x_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = OrderCancel.ParseLong(ref inbound);
                    return (message as OrderCancel) != null;

                case 'P':
                    if (inbound.Length != S_P_LEN)
                    {
                        message = Error.GetInstance($"TradeMessage (short) failed message length check of {S_P_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = Trade.ParseShort(ref inbound);
                    return (message as Trade) != null;

                case 'p':
                    if (inbound.Length != S_p_LEN)
                    {
                        message = Error.GetInstance($"TradeMessage (long) failed message length check of {S_p_LEN}", ref inbound);
                        return false; //early return
                    }
                    message = Trade.ParseLong(ref inbound);
                    return (message as Trade) != null;

                case 'B':
                    // 'B' is neither parsed nor reported as an Error; callers see only the false
                    // return.
                    return false;

                default:
                    // The unknown type character is embedded in the Error text, e.g. a 'Z' at
                    // index 9 yields "SquencedData MessageType Z not yet implemented".
                    message = Error.GetInstance("SquencedData MessageType " + inbound[S_MESSAGETYPE_LOC] + " not yet implemented", ref inbound);
                    return false;
            }
        }
    }
}
