namespace Belrarix.Objects.Finance.Prices
{
    /// <summary>
    /// Price-Volume structure associated with bid,ask and last trade events.
    /// </summary>
    internal interface IPriceVolume
    {
        /// <summary>
        /// Price is a double, while ITick rounding returns decimal.
        /// </summary>
        double Price { get; set; }

        /// <summary>
        /// Volume is unsigned, so it is never negative.
        /// </summary>
        ulong Volume { get; set; }
    }
}
