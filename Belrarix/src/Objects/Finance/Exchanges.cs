/*
 * Defines enumerations for exchanges and destinations, plus a helper that maps a market value to
 * the exchange value with the same name.
 */
using System;

namespace Belrarix.Objects.Finance
{
    namespace Exchanges
    {
        #region Exchange MIC
        /// <summary>
        /// As defined on http://www.iso15022.org/MIC/homepageMIC.htm
        /// </summary>
        public enum ExchangeMIC
        {
            /// <summary>
            /// As the first member, XXXX has the value 0 and is therefore the default of an unset
            /// ExchangeMIC.
            /// </summary>
            XXXX,
            ARCX,
            BATE,
            BATS,
            CHIX,
            EDGA,
            EDGX,
            MTAA,
            NOME,
            TRQX,
            XAMS,
            XASE,
            XBRU,
            XETR,
            XEUR,
            XFRA,
            XLIF,
            XLIS,
            XLON,
            XLUX,
            XMIL,
            XNAS,
            XNYS,
            XPAR,
            XSWX,
            TRAD,
            Nasdaq,
            AMS,
            ASX,
            BATS_EU,
            BATS_US,
            LSE
        }
        #endregion



        public enum Destinations
        {
            /// <summary>
            /// BATE has the value 0, which makes it the default of an unset Destinations field.
            /// </summary>
            BATE,
            BATE_CYCLE,
            CHIX,
            XLON,
            CHIX_EU,
            BATS_EU,
            LSE
        }

        public static class ExchangeMarkets
        {
        public static Boolean TryGetExchangeMIC(Markets.MarketMIC market, out Exchanges.ExchangeMIC exchange)
        {
            // Matching is by member name and is case-sensitive. When a market's name has no
            // ExchangeMIC counterpart, the method returns false and sets exchange to its default,
            // XXXX.
            return Enum.TryParse<ExchangeMIC>(market.ToString(), out exchange);
        }
        }
    }
}
