/*
 * Holds the ask and bid sides of one quote as two price-volume pairs.
 */
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Structure.Finance.Prices
{
    public class BidOffer
    {
        public PriceVolume Ask { get; set; }
        public PriceVolume Bid { get; set; }
    }
}
