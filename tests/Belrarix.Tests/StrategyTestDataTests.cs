/*
 * Loads strategies from the test-data classes into the strategy managers, checks the settings they
 * get, then saves and removes them. Constructing a test-data object fills the stock dictionary
 * passed to it with StockSecurity entries keyed by symbol, and the tests read those entries back.
 * Two tests also push a bid through PushMarketFeed and take SpikeArb's orders from
 * ScriptedTradingFeed, to see which listing each order goes to.
 */
using System.Collections.Concurrent;
using System.Linq;
using Belrarix.Data.Finance;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Structure.Finance.Strategies.Dastan;
using Belrarix.Structure.Finance.Strategies.Moss;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Belrarix.Structure.Finance.Strategies.Terrapin;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// The test-data handlers through the calls of DravilioApp's Load, Save and Unload methods, on
    /// managers built as its constructor builds them (without its WPF views).
    /// </summary>
    public class StrategyTestDataTests
    {
        /// <summary>
        /// SpikeArbManagement gets its own SmartStoplossManagement on the same two feeds.
        /// </summary>
        private static SpikeArbManagement NewSpikeArb(IMarketFeedAdaptor market, ITradingFeedAdaptor trading)
        {
            return new SpikeArbManagement(market, trading, new SmartStoplossManagement(market, trading));
        }

        /// <summary>
        /// Returns twelve settings in a fixed order, so a whole SpikeArbStock is checked against
        /// one array. object[] elements compare by Equals, so each expected value must match the
        /// property's type as well as its value; 10000.0 and 1.0 are doubles.
        /// </summary>
        private static object[] Settings(SpikeArbStock arb)
        {
            return new object[] { arb.ListingPrimary.IsEnabled, arb.ListingChix.IsEnabled, arb.ListingBats.IsEnabled, arb.Collar1.IsEnabled, arb.Collar1.Value,
                arb.Collar1.Percentage, arb.Collar1.Window, arb.Collar2.IsEnabled, arb.Collar3.IsEnabled, arb.Collar4.IsEnabled, arb.Collar4.Percentage, arb.Collar4.Window };
        }

        /// <summary>
        /// Each SpikeArb venue quotes on a listing of its own: the primary on the one under TRAD.
        /// </summary>
        [Fact]
        public void BatsReplayTestDataLoadsSavesAndUnloadsItsFourStrategies()
        {
            var market = new RandomMarketSimulator();
            var trading = new TradingSimulator();
            var stocks = new ConcurrentDictionary<string, StockSecurity>();
            var data = new BatsReplayTestData(stocks);
            SpikeArbManagement spikeArb = NewSpikeArb(market, trading);
            var terrapin = new TerrapinManagement(market, trading);
            var moss = new MossManagement(market, trading);
            var dastan = new DastanManagement(market, trading);

            // && stops at the first load that fails. Moss alone takes an account, "LQA001".
            Assert.True(data.TryLoadStrategySpikeArb(spikeArb) && data.TryLoadStrategyTerrapin(terrapin)
                && data.TryLoadStrategyMoss("LQA001", moss) && data.TryLoadStrategyDastan(dastan));
            // The keys are sorted because the dictionary's key order is not fixed.
            Assert.Equal(new[] { "BARCl", "CPWl", "HSBAl", "LLOYl", "VODl" }, spikeArb.Strategies.Keys.OrderBy(k => k));
            SpikeArbStock lloy = spikeArb.Strategies["LLOYl"];
            // Ids are numbered from 0: LLOYl gets 0 and VODl gets 1.
            Assert.Equal(new object[] { 0, 1 }, new object[] { lloy.Id, spikeArb.Strategies["VODl"].Id });
            Assert.Equal(new object[] { true, true, true, false, 10000.0, 1.0, 0.1, false, false, false, 4.0, 0.5 }, Settings(lloy));
            var listings = stocks["LLOYl"].Listings;
            Assert.Equal(new[] { listings[ExchangeMIC.TRAD], listings[ExchangeMIC.CHIX], listings[ExchangeMIC.BATE] },
                new[] { lloy.ListingPrimary.Listing, lloy.ListingChix.Listing, lloy.ListingBats.Listing });

            TerrapinStock isys = terrapin.Strategies.Values.Single();
            DastanStock isysDastan = dastan.Strategies.Values.Single();
            MossStock vod = moss.Strategies.Values.Single();
            // Terrapin and Dastan load the same ISYSl settings with account LQD014. Moss loads
            // VODl with the account passed to it.
            Assert.Equal(new object[] { "ISYSl", "LQD014", 1000, 2, 2, 2, 2, true },
                new object[] { isys.Security.Symbol, isys.Account, isys.UnitValue, isys.EntryBars, isys.ExitBars, isys.FastEMA, isys.SlowSMA, isys.IsEnabled });
            Assert.Equal(new object[] { "ISYSl", "LQD014", 1000, 2, 2, 2, 2, true },
                new object[] { isysDastan.Security.Symbol, isysDastan.Account, isysDastan.UnitValue, isysDastan.EntryBars, isysDastan.ExitBars, isysDastan.FastEMA, isysDastan.SlowSMA, isysDastan.IsEnabled });
            Assert.Equal(new object[] { "VODl", "LQA001", 1000, 70, 30, 5, 14, 1.5 },
                new object[] { vod.Security.Symbol, vod.Account, vod.UnitValue, vod.RSITop, vod.RSIBottom, vod.RSIRetrace, vod.BollyPeriod, vod.BollySTDEV });

            Assert.True(data.TrySaveStrategySpikeArb(spikeArb) && data.TrySaveStrategyTerrapin(terrapin)
                && data.TrySaveStrategyMoss("LQA001", moss) && data.TrySaveStrategyDastan(dastan));
            // SpikeArb is stopped before its strategies are removed. After that, all four managers
            // must be empty.
            spikeArb.StopStrategy();
            spikeArb.RemoveAll();
            terrapin.RemoveAll();
            moss.RemoveAll();
            dastan.RemoveAll();
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { spikeArb.Strategies.Count, terrapin.Strategies.Values.Count, moss.Strategies.Values.Count, dastan.Strategies.Values.Count });
        }

        /// <summary>
        /// With only its Chi-X and BATS venues on, LLOYl quotes on the listings of those exchanges.
        /// </summary>
        [Fact]
        public void BatsReplayTestDataQuotesOnChixAndBatsAsThoseExchanges()
        {
            var market = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            var stocks = new ConcurrentDictionary<string, StockSecurity>();
            // Built only to fill stocks with its securities and listings; the object itself is not
            // kept.
            new BatsReplayTestData(stocks);
            SpikeArbManagement spikeArb = NewSpikeArb(market, trading);

            // The arguments follow the order of Settings: primary off, Chi-X and BATS on, then
            // Collar1 on with 10000, 1 and 0.1, and the other collars off with zeros.
            spikeArb.AddOrUpdate(0, stocks["LLOYl"], false, true, true, true, 10000, 1m, .1m, false, 0, 0, 0, false, 0, 0, 0, false, 0, 0, 0);
            // A bid of 100 on LLOYl makes SpikeArb send two orders, taken as Item1 of each
            // scripted entry.
            market.Bid(stocks["LLOYl"], 100);
            Order first = trading.Next().Item1, second = trading.Next().Item1;
            // Both sides are sorted because the two venues' orders may come in either order.
            Assert.Equal(new[] { ExchangeMIC.CHIX, ExchangeMIC.BATE }.OrderBy(e => e), new[] { first.Listing.Exchange, second.Listing.Exchange }.OrderBy(e => e));
        }

        /// <summary>
        /// Terrapin and Dastan take ENRC.LN, left disabled.
        /// </summary>
        [Fact]
        public void SterlingTestDataLoadsTerrapinAndDastanAndSaves()
        {
            var market = new RandomMarketSimulator();
            var trading = new TradingSimulator();
            // A fresh dictionary; the test reads the stocks back through data.Stocks.
            var data = new SterlingTestData(new ConcurrentDictionary<string, StockSecurity>());
            var terrapin = new TerrapinManagement(market, trading);
            var dastan = new DastanManagement(market, trading);

            Assert.True(data.TryLoadStrategyTerrapin(terrapin) && data.TryLoadStrategyDastan(dastan));
            TerrapinStock enrc = terrapin.Strategies.Values.Single();
            DastanStock enrcDastan = dastan.Strategies.Values.Single();
            // Both strategies get the same ENRC.LN security and account LQA001, Terrapin has a
            // unit value of 1000, and both are disabled.
            Assert.Equal(new object[] { data.Stocks["ENRC.LN"], "LQA001", 1000, false, data.Stocks["ENRC.LN"], "LQA001", false },
                new object[] { enrc.Security, enrc.Account, enrc.UnitValue, enrc.IsEnabled, enrcDastan.Security, enrcDastan.Account, enrcDastan.IsEnabled });
            Assert.True(data.TrySaveStrategyTerrapin(terrapin) && data.TrySaveStrategyDastan(dastan));
        }

        /// <summary>
        /// Stock "C" is listed only after it is added to SpikeArb; once a collar is on, it quotes
        /// on its first listing by priority, AMS.
        /// </summary>
        [Fact]
        public void SterlingSpikeTestDataLoadsStockCWhichQuotesOnTheListingsAddedAfterIt()
        {
            var market = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            var stocks = new ConcurrentDictionary<string, StockSecurity>();
            var data = new SterlingSpikeTestData(stocks);
            SpikeArbManagement spikeArb = NewSpikeArb(market, trading);

            // Loading adds stock C as the only SpikeArb strategy, with the same Settings as LLOYl
            // in the Bats replay data.
            Assert.True(data.TryLoadStrategySpikeArb(spikeArb));
            SpikeArbStock c = spikeArb.Strategies.Values.Single();
            Assert.Same(stocks["C"], c.Stock);
            Assert.Equal(new object[] { true, true, true, false, 10000.0, 1.0, 0.1, false, false, false, 4.0, 0.5 }, Settings(c));
            Assert.True(data.TrySaveStrategySpikeArb(spikeArb));

            // Primary venue on, Chi-X and BATS off, and Collar1 on with 10000, 1 and 0.1.
            spikeArb.AddOrUpdate(0, c.Stock, true, false, false, true, 10000, 1m, .1m, false, 0, 0, 0, false, 0, 0, 0, false, 0, 0, 0);
            market.Bid(c.Stock, 100);
            Order order = trading.Next().Item1;
            // After a bid of 100, the order is a buy of 101 at 99 on the AMS listing, the same
            // instance that the dictionary's stock C holds.
            Assert.Same(stocks["C"].Listings[ExchangeMIC.AMS], order.Listing);
            Assert.Equal(new object[] { true, 99m, 101u }, new object[] { order.IsBuy, order.Price, order.Quantity });
        }
    }
}
