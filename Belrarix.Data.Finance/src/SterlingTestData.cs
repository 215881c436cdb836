/*
 * Fills a caller-supplied dictionary with a short list of test stocks and serves canned Terrapin,
 * Moss and Dastan setups from it. The constructor keeps the dictionary and calls LoadStocks, which
 * builds each security with three exchange listings through AddStock; symbols already present are
 * left untouched. Each load method looks up one fixed symbol and registers it, skipping it if
 * absent; the Terrapin, Moss and Dastan save methods only return true, while both Fraction methods
 * return false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Belrarix.Structure.Finance.Strategies.Terrapin;
using Belrarix.Structure.Finance.Strategies.Dastan;
using Belrarix.Structure.Finance.Strategies.Moss;
using Belrarix.Structure.Finance.Strategies.FractionPrototype;

namespace Belrarix.Data.Finance
{
    public class SterlingTestData : ITerrapinData, IMossData, IDastanData, IFractionData
    {
        private ConcurrentDictionary<string, StockSecurity> _stocks;

        public SterlingTestData(ConcurrentDictionary<string, StockSecurity> stocks)
        {
            _stocks = stocks;

            // Needs _stocks assigned first, since AddStock writes into it.
            LoadStocks();
        }

        public IDictionary<string, StockSecurity> Stocks
        {
            get { return _stocks; }
        }

        public string FeedName
        {
            get { return "SterlingTerrapinTestData"; }
        }

        public bool TryLoadStrategyTerrapin(TerrapinManagement manager)
        {
            StockSecurity stock = null;

            // Only ENRC.LN is registered here, and the returned object is not used, so no enabled
            // flag is set.
            const string member = "LQA001";

            if (_stocks.TryGetValue("ENRC.LN", out stock))
            {
                manager.AddOrUpdate(Guid.NewGuid(), stock, member, 1000, 2, 2, 2, 2);
            }

            return true;
        }

        public bool TrySaveStrategyTerrapin(TerrapinManagement manager)
        {
            return true;
        }

        private void LoadStocks()
        {
            AddStock("LLOY.LN");
            AddStock("CPW.LN");
            AddStock("HSBA.LN");
            AddStock("BP.LN");
            AddStock("WOS.LN");
            AddStock("ANTO.LN");
            AddStock("VOD.LN");
            AddStock("ARM.LN");
            AddStock("CNE.LN");
            AddStock("TLW.LN");
            AddStock("OML.LN");
            AddStock("WEIR.LN");
            AddStock("KAZ.LN");
            AddStock("ISYS.LN");
            AddStock("ENRC.LN");
            AddStock("PSN.LN");
            AddStock("AV.LN");
            // ARM.LN appears a second time; that call takes the update path, which returns the
            // stored security unchanged, so it has no effect.
            AddStock("ARM.LN");
            AddStock("EMG.LN");
        }

        /// <summary>
        /// Returns whatever ends up stored; for an existing symbol the update delegate hands back
        /// the stored object untouched, so no listings are added and the caller receives the
        /// security that was already there.
        /// </summary>
        public StockSecurity AddStock(string symbol)
        {
            return _stocks.AddOrUpdate(symbol, key =>
            {
                StockSecurity security = new StockSecurity(key, MarketMIC.E)
                {
                    Currency = Currency.GBP,
                    Index = "FTSE100",
                    Sector = "SectorB",
                    IndustryGroup = "IndustryB",
                    Industry = "IndustryGroupB1",
                    ISIN = "GB0000000000",
                    Phase = Phase.NORMAL
                };

                security.Listings.TryAdd(ExchangeMIC.CHIX, new StockListing(security, ExchangeMIC.CHIX, TickStatic.Default(), 3));
                security.Listings.TryAdd(ExchangeMIC.BATE, new StockListing(security, ExchangeMIC.BATE, TickStatic.Default(), 1));
                security.Listings.TryAdd(ExchangeMIC.TRAD, new StockListing(security, ExchangeMIC.TRAD, TickStatic.Default(), 2));

                return security;
            }, (key, security) =>
            {
                return security;
            });
        }

        public bool TryLoadStrategyMoss(string username, MossManagement manager)
        {
            StockSecurity stock = null;

            // The username is never read, so VOD.LN is set up the same way for every user.
            if (_stocks.TryGetValue("VOD.LN", out stock))
            {
                manager.AddOrUpdate
                    (
                    Guid.NewGuid(),
                    stock,
                    "LQA001",
                    1000,
                    70,
                    30,
                    5,
                    14,
                    1.5
                    );
            }

            return true;
        }

        public bool TrySaveStrategyMoss(string username, MossManagement manager)
        {
            return true;
        }

        public bool TryLoadStrategyDastan(DastanManagement manager)
        {
            StockSecurity stock = null;

            const string member = "LQA001";

            if (_stocks.TryGetValue("ENRC.LN", out stock))
            {
                manager.AddOrUpdate(Guid.NewGuid(), stock, member, 1000, 2, 2, 2, 2);
            }

            return true;
        }

        public bool TrySaveStrategyDastan(DastanManagement manager)
        {
            return true;
        }

        /// <summary>
        /// Fraction setups are not provided: both Fraction methods report failure without touching
        /// the manager.
        /// </summary>
        public bool TryLoadStrategyFraction(string username, FractionManagement manager)
        {
            return false;
        }

        public bool TrySaveStrategyFraction(string username, FractionManagement manager)
        {
            return false;
        }
    }
}
