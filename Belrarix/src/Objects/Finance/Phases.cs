/*
 * Market phases a stock can be in; Closed, listed first, is the default value.
 */
namespace Belrarix.Objects.Finance
{
    namespace Phases
    {
        public enum Phase { Closed, Open, Halted, OpeningAuction, ClosingAuction, IntradayAuction, NORMAL, Auction, Trading };
    }
}
