namespace Belrarix.Objects.Finance.Markets
{
    /// <summary>
    /// Market identifiers a security is listed under.
    /// </summary>
    public enum MarketMIC { NULL, NonSpecific, E, Nasdaq, XLON };
}
