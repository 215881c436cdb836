/*
 * Currency codes, where GBX (pence) and GBP (pounds) are separate members.
 */
namespace Belrarix.Objects.Finance
{
    namespace Currencies
    {
        public enum Currency { GBX, GBP, EUR, USD, SEK, DKK, HKD, AUD, SGD, NOK, CHF, ISK, CAD, RUB, NZD, JPY, CZK };
    }
}
