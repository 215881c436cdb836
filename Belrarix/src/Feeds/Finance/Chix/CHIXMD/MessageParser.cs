using System;

namespace Belrarix.Feeds.Finance.Chix.CHIXMD
{
    /// <summary>
    /// The CHIX message parser's shared values.
    /// </summary>
    static class MessageParser
    {
        /// <summary>
        /// The day message times count from, taken when the class is first used.
        /// </summary>
        public static readonly DateTime Date = DateTime.Today;
    }
}
