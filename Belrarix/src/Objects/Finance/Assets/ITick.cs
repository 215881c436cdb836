using System;

namespace Belrarix.Objects.Finance.Assets
{
    public interface ITick
    {
        string Name { get; }

        /// <summary>
        /// Both Round and GetTickSize accept decimal or double, and every overload returns decimal.
        /// </summary>
        decimal Round(decimal price);

        /// <summary>
        /// Rounds the price using the MidpointRounding.AwayFromZero to avoid the Math.Round issues
        /// </summary>
        decimal Round(double price);

        decimal GetTickSize(decimal price);

        decimal GetTickSize(double price);
    }
}
