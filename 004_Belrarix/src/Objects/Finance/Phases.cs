namespace Belrarix.Objects.Finance
{
    public static class Phases
    {
        /// <summary>
        /// Closed is the first member, so a default Phase value is Closed.
        /// </summary>
        public enum Phase { Closed, Open, Halted, OpeningAuction, ClosingAuction, IntradayAuction};
    }
}
