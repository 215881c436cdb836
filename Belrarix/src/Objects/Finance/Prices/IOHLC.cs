using System;

namespace Belrarix.Objects.Finance.Prices
{
    /// <summary>
    /// Interface defining a bar of price information.
    /// </summary>
    internal interface IOHLC
    {
        /// <summary>
        /// The Close price of the bar.
        /// </summary>
        double Close { get; }

        /// <summary>
        /// High and Low are the extremes of the bar, bounding Open and Close.
        /// </summary>
        double High { get; }

        double Low { get; }

        /// <summary>
        /// The Open price of the bar.
        /// </summary>
        double Open { get; }

        /// <summary>
        /// Unsigned, so a bar's volume is never negative.
        /// </summary>
        ulong Volume { get; }

        DateTime TimeStamp { get; }
    }
}
