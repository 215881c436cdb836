/*
 * Seeds the LiquidView tables with raw SQL through LiquidViewLinqDataContext: tick sizes with
 * their price bands, stocks, listings and SpikeArb settings. It then builds a
 * LiquidViewDataInterface, whose constructor fills the given dictionary with StockSecurity objects
 * keyed by symbol. The tests check stock fields, listings and tick sizes, which are scaled by 100
 * for GBX stocks. The first test also loads SpikeArb settings into a SpikeArbManagement, changes
 * them and saves them back. Random ids and symbols keep each run's rows apart.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Belrarix.Data.Finance.LiquidView;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// The stocks and SpikeArb settings source of the LiquidView database, on the PostgreSQL that
    /// .ci/test starts; its settings come from the tests' config. Each run adds its own rows.
    /// </summary>
    public class LiquidViewDataInterfaceTests
    {
        private static string NewSymbol()
        {
            // The result has 13 characters, so AddStock's Substring(1, 10) always fits.
            return "V" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// LINQ to SQL sends a bool argument as an Int, hence the cast.
        /// </summary>
        private static int AddTick(LiquidViewLinqDataContext linq, string name, bool isDynamic, params decimal[] limitsAndTicks)
        {
            // RETURNING hands back the new TickSizeId as the query's single row; the {n}
            // placeholders are sent as parameters.
            int id = linq.ExecuteQuery<int>("INSERT INTO dbo.TickSizes (TickSizeName, ExchangeMIC, IsDynamic) VALUES ({0}, {1}, CAST({2} AS boolean)) RETURNING TickSizeId", name, "XLON", isDynamic).Single();
            // The values are read in pairs of lower price limit and tick: 0, 0.0001, 10, 0.0005
            // means a tick of 0.0001 from 0 and 0.0005 from 10. An odd count would run past the
            // end of the array.
            for (int i = 0; i < limitsAndTicks.Length; i += 2)
                linq.ExecuteCommand("INSERT INTO dbo.TickSizeValues (TickSizeId, LowerPriceLimit, TickValue) VALUES ({0}, {1}, {2})", id, limitsAndTicks[i], limitsAndTicks[i + 1]);
            return id;
        }

        private static void AddStock(LiquidViewLinqDataContext linq, int id, string symbol, string currency, string index)
        {
            // Placeholders are reused: {0} fills InstrumentId and AssetId, and {1} fills Symbol,
            // Name and SterlingTrader. The ISIN is "GB" plus ten characters of the symbol, and
            // every stock gets MarketMIC XLON and the same four industry names.
            linq.ExecuteCommand("INSERT INTO dbo.ViewInstrumentsStocks (InstrumentId, AssetId, Symbol, Name, MarketMIC, ISIN, SettlementDays, IndexId, IndustrySubId, Currency, SterlingTrader," +
                " IndustrySub, Industry, IndustryGroup, IndustryGroupSector) VALUES ({0}, {0}, {1}, {1}, {5}, {2}, {6}, {3}, {7}, {4}, {1}, {8}, {9}, {10}, {11})",
                id, symbol, "GB" + symbol.Substring(1, 10), index, currency, "XLON", 3, 1, "Diversified Banks", "Banks", "Banking", "Financials");
        }

        private static void AddListing(LiquidViewLinqDataContext linq, int id, int stockId, string symbol, string exchange, int tickSizeId)
        {
            // {1} fills both StockId and InstrumentId. Bloomberg is "symbol exchange" and Reuters
            // is "symbol.exchange". Both currencies are GBX whatever the stock's currency, and
            // MarketMIC is always XLON.
            linq.ExecuteCommand("INSERT INTO dbo.ViewInstrumentsStocksListings (ListingId, StockId, InstrumentId, ExchangeMIC, ListingCurrency, TickSizeId, LocalSymbol, BloombergListing," +
                " ReutersListing, SettlementDays, SecurityCurrency, Symbol, SterlingTrader, IndexId, IndustrySubId, MarketMIC) VALUES ({0}, {1}, {1}, {2}, {7}, {3}, {4}, {5}, {6}, {8}, {7}, {4}, {4}, {9}, {10}, {11})",
                id, stockId, exchange, tickSizeId, symbol, symbol + " " + exchange, symbol + "." + exchange, "GBX", 3, "X", 1, "XLON");
        }

        private static void AddSettings(LiquidViewLinqDataContext linq, int stockId)
        {
            // With no column list, the values follow the table's column order: the stock id, three
            // listing flags, then four bands of enabled flag and three numbers each.
            linq.ExecuteCommand("INSERT INTO dbo.StrategySettingsSpikeArb VALUES ({0}, CAST({1} AS boolean), CAST({2} AS boolean), CAST({3} AS boolean), CAST({4} AS boolean), {5}, {6}, {7}," +
                " CAST({8} AS boolean), {9}, {10}, {11}, CAST({12} AS boolean), {13}, {14}, {15}, CAST({16} AS boolean), {17}, {18}, {19})",
                stockId, true, true, false, true, 1.5m, 20000, 0.1m, false, 2.5m, 30000, 0.2m, true, 3.5m, 40000, 0.3m, false, 4.5m, 50000, 0.4m);
        }

        [Fact]
        public void StocksListingsAndTicksLoadAndSpikeArbSettingsLoadAndSaveBack()
        {
            string ftse = NewSymbol(), other = NewSymbol();
            // The upper bound leaves room for id + 4, the largest id used below.
            int id = Random.Shared.Next(1, int.MaxValue - 8);
            var linq = new LiquidViewLinqDataContext();
            // Flat 0.005 from 0; a ladder of 0.0001 below 10 and 0.0005 from 10; and flat 0.001
            // for the EUR stock.
            int flat = AddTick(linq, "F" + ftse, false, 0m, 0.005m);
            int ladder = AddTick(linq, "L" + ftse, true, 0m, 0.0001m, 10m, 0.0005m);
            int euro = AddTick(linq, "E" + ftse, false, 0m, 0.001m);
            AddStock(linq, id, ftse, "GBX", "FTSE100");
            AddStock(linq, id + 1, other, "EUR", "AEX");
            AddListing(linq, id, id, ftse, "XLON", flat);
            AddListing(linq, id + 1, id, ftse, "CHIX", ladder);
            AddListing(linq, id + 2, id, ftse, "BATE", flat);
            // The other stock is listed on BATE and XPAR, but only its BATE listing is loaded.
            AddListing(linq, id + 3, id + 1, other, "BATE", euro);
            AddListing(linq, id + 4, id + 1, other, "XPAR", euro);
            AddSettings(linq, id);
            // Both stocks get settings, but only the FTSE100 one reaches SpikeArb.
            AddSettings(linq, id + 1);

            // FTSE stocks, the view's other stocks, then their XLON/CHIX/BATE listings; GBX is held
            // as GBP with its ticks in pence.
            var stocks = new ConcurrentDictionary<string, StockSecurity>();
            // Loading happens in the constructor, which fills the stocks dictionary.
            var data = new LiquidViewDataInterface(stocks);
            StockSecurity stock = stocks[ftse];
            Assert.Equal(new object[] { MarketMIC.XLON, Currency.GBP, "FTSE100", "Diversified Banks", "Banks", "Banking", "GB" + ftse.Substring(1, 10) },
                new object[] { stock.Market, stock.Currency, stock.Index, stock.Sector, stock.IndustryGroup, stock.Industry, stock.ISIN });
            Assert.Equal(new[] { ExchangeMIC.BATE, ExchangeMIC.CHIX, ExchangeMIC.XLON }, stock.Listings.Keys.OrderBy(e => e));
            StockListing xlon = stock.Listings[ExchangeMIC.XLON];
            // The GBX flat tick of 0.005 comes back as 0.5, scaled by 100 into pence.
            Assert.Equal(new object[] { ftse + " XLON", ftse + ".XLON", 0.5m }, new object[] { xlon.Bloomberg, xlon.Reuters, xlon.TickSize.GetTickSize(1m) });
            // Two listings with the same TickSizeId share one tick-size object.
            Assert.Same(xlon.TickSize, stock.Listings[ExchangeMIC.BATE].TickSize);
            // The ladder is scaled in both limit and tick: 10 becomes 1000, so 999 gets 0.0001 ×
            // 100 = 0.01 and 1000 gets 0.0005 × 100 = 0.05.
            Assert.Equal(new[] { 0.01m, 0.05m }, new[] { 999m, 1000m }.Select(p => stock.Listings[ExchangeMIC.CHIX].TickSize.GetTickSize(p)));
            StockSecurity euroStock = stocks[other];
            // For this non-FTSE stock, Sector gets the IndustryGroupSector value, IndustryGroup
            // gets IndustryGroup and Industry gets Industry. The FTSE100 stock above maps
            // IndustrySub, Industry and IndustryGroup instead.
            Assert.Equal(new object[] { Currency.EUR, "AEX", "Financials", "Banking", "Banks", ExchangeMIC.BATE, 0.001m },
                new object[] { euroStock.Currency, euroStock.Index, euroStock.Sector, euroStock.IndustryGroup, euroStock.Industry, euroStock.Listings.Keys.Single(), euroStock.Listings[ExchangeMIC.BATE].TickSize.GetTickSize(1m) });

            // Only FTSE100 settings reach SpikeArb, on the stocks already loaded.
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            var spikeArb = new SpikeArbManagement(feed, trading, new SmartStoplossManagement(feed, trading));
            // Settings attach to stocks already in the dictionary, which is why arb.Stock is the
            // same object.
            Assert.True(data.TryLoadStrategySpikeArb(spikeArb));
            Assert.False(spikeArb.Strategies.ContainsKey(other));
            SpikeArbStock arb = spikeArb.Strategies[ftse];
            Assert.Same(stock, arb.Stock);
            Assert.Equal(new object[] { id, true, true, false, true, 20000.0, 1.5, 0.1, false, true, 40000.0, 0.4 },
                new object[] { arb.Id, arb.ListingPrimary.IsEnabled, arb.ListingChix.IsEnabled, arb.ListingBats.IsEnabled, arb.Collar1.IsEnabled, arb.Collar1.Value, arb.Collar1.Percentage,
                    arb.Collar1.Window, arb.Collar2.IsEnabled, arb.Collar3.IsEnabled, arb.Collar3.Value, arb.Collar4.Window });

            // The same id replaces the settings in memory, and TrySaveStrategySpikeArb then writes
            // them to the row for that stock.
            spikeArb.AddOrUpdate(id, stock, false, true, true, false, 25000, 1.25m, 0.05m, true, 30000, 2.5m, 0.2m, true, 40000, 3.5m, 0.3m, false, 50000, 4.5m, 0.4m);
            Assert.True(data.TrySaveStrategySpikeArb(spikeArb));
            // A fresh context reads the saved row from the database rather than from the first
            // context's cache.
            StrategySettingsSpikeArb saved = new LiquidViewLinqDataContext().StrategySettingsSpikeArbs.Single(s => s.StockId == id);
            Assert.Equal(new object[] { false, true, true, false, 25000m, 1.25m, 0.05m, true, 30000m },
                new object[] { saved.IsEnabledPrimary, saved.IsEnabledChix, saved.IsEnabledBATE, saved.Band1Enabled, saved.Band1Value, saved.Band1Percent, saved.Band1Window, saved.Band2Enabled, saved.Band2Value });
        }

        /// <summary>
        /// A GBP stock and a EUR one on the same ladder: each gets it at its own scale.
        /// </summary>
        [Fact]
        public void AGbpAndAnotherStockSharingATickSizeEachGetItAtTheirOwnScale()
        {
            string pence = NewSymbol(), euro = NewSymbol();
            int id = Random.Shared.Next(1, int.MaxValue - 2);
            var linq = new LiquidViewLinqDataContext();
            // One ladder is shared by the GBP stock's XLON listing and the EUR stock's BATE
            // listing.
            int ladder = AddTick(linq, "S" + pence, true, 0m, 0.0001m, 10m, 0.0005m);
            AddStock(linq, id, pence, "GBX", "FTSE100");
            AddStock(linq, id + 1, euro, "EUR", "AEX");
            AddListing(linq, id, id, pence, "XLON", ladder);
            AddListing(linq, id + 1, id + 1, euro, "BATE", ladder);
            AddSettings(linq, id + 1);

            var stocks = new ConcurrentDictionary<string, StockSecurity>();
            // The interface itself is not kept; only the stocks it fills are checked.
            new LiquidViewDataInterface(stocks);
            // The GBP listing gets the scaled ladder (0.01 below 1000, 0.05 from 1000), while the
            // EUR listing keeps 0.0001 below 10 and 0.0005 from 10, so scaling one stock leaves
            // the shared ladder unchanged for the other.
            Assert.Equal(new[] { 0.01m, 0.05m, 0.0001m, 0.0005m }, new[] { stocks[pence].Listings[ExchangeMIC.XLON].TickSize.GetTickSize(999m),
                stocks[pence].Listings[ExchangeMIC.XLON].TickSize.GetTickSize(1000m), stocks[euro].Listings[ExchangeMIC.BATE].TickSize.GetTickSize(9m), stocks[euro].Listings[ExchangeMIC.BATE].TickSize.GetTickSize(10m) });
        }
    }
}
