/*
 * Exercises SpikeArbManagement with its own SmartStoplossManagement on the same price and trading
 * feeds, under scripted and simulated trading. Helpers build a security listed on chosen venues,
 * add or update a stock where only the venue and main-collar switches vary, and render orders as
 * text. That lets tests compare what was sent and cancelled as strings. The tests follow the
 * collar as the touch moves, through auction phases and venue switches, through fills that hand
 * the position to stoplosses, and through a bid that races a band change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// GBX stocks (prices in pence, values in pounds) with a 0.01 tick. The main collar is 10000 at
    /// 1% with a 0.1% window; the other three are off.
    /// </summary>
    public class SpikeArbTests
    {
        private static StockSecurity NewSecurity(string symbol, params ExchangeMIC[] exchanges)
        {
            var security = new StockSecurity(symbol, MarketMIC.XLON);
            foreach (ExchangeMIC exchange in exchanges)
                security.Listings[exchange] = new StockListing(security, exchange, TickStatic.Default(), 1);
            return security;
        }

        private static SpikeArbManagement NewManager(PushMarketFeed feed, ITradingFeedAdaptor trading)
        {
            return new SpikeArbManagement(feed, trading, new SmartStoplossManagement(feed, trading));
        }

        private static SpikeArbStock Add(SpikeArbManagement manager, StockSecurity security, bool chix, bool bats, bool main)
        {
            // Every call passes the same id and security, so calling it again for a security
            // updates that stock instead of adding another.
            return manager.AddOrUpdate(7, security, true, isEnabledChix: chix, isEnabledBats: bats, mainEnabled: main, mainBandValue: 10000, mainBandPercent: 1m,
                mainBandWindow: .1m, upperEnabled: false, upperBandValue: 10000, upperBandPercent: 2m, upperBandWindow: .2m, lowerEnabled: false,
                lowerBandValue: 10000, lowerBandPercent: 3m, lowerBandWindow: .4m, lowerPlusEnabled: false, lowerPlusBandValue: 10000,
                lowerPlusBandPercent: 4m, lowerPlusBandWindow: .5m);
        }

        private static string Describe(Order order)
        {
            // Renders, for example, "XLON Limit Buy 10101@99". The price format drops trailing
            // zeros, so 99.00 prints as 99 while 102.01 stays.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}@{4:0.##}", order.Listing.Exchange, order.Type,
                order.IsBuy ? "Buy" : "Sell", order.Quantity, order.Price);
        }

        private static string[] Sent(ScriptedTradingFeed trading, int count)
        {
            // Takes the next count orders in the order they were sent, which is XLON before CHIX
            // in these tests.
            return Enumerable.Range(0, count).Select(i => Describe(trading.Next().Item1)).ToArray();
        }

        private static string[] Cancelled(ScriptedTradingFeed trading)
        {
            Order order;
            var cancels = new List<string>();
            while (trading.Cancels.TryDequeue(out order)) cancels.Add(Describe(order));
            // Drains every queued cancel and sorts them, so assertions do not depend on the order
            // of cancelling.
            return cancels.OrderBy(c => c).ToArray();
        }

        [Fact]
        public void CollarOrdersFollowTheTouchAndStopWhenDisabledOrInAuction()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            SpikeArbManagement manager = NewManager(feed, trading);
            StockSecurity security = NewSecurity("BARC.LN", ExchangeMIC.XLON, ExchangeMIC.CHIX, ExchangeMIC.BATE);
            SpikeArbStock stock = Add(manager, security, true, false, true);

            feed.Bid(security, 100);
            feed.Ask(security, 101);
            // A bid of 100 quotes a buy 1% under, at 99, for floor(10000 / 0.99) = 10101 shares.
            // BATE is listed but switched off, so only XLON and CHIX quote.
            Assert.Equal(new[] { "XLON Limit Buy 10101@99", "CHIX Limit Buy 10101@99" }, Sent(trading, 2));
            // The ask of 101 adds sells 1% over, at 102.01, for floor(10000 / 1.0201) = 9802.
            Assert.Equal(new[] { "XLON Limit Sell 9802@102.01", "CHIX Limit Sell 9802@102.01" }, Sent(trading, 2));

            // A move of 0.05 on 100 is 0.05%, inside the 0.1% window, so the buys stay. A bid of
            // 102 is outside the window, so both buys are cancelled and re-quoted at 100.98 for
            // floor(10000 / 1.0098) = 9902.
            feed.Bid(security, 100.05);
            Assert.True(trading.IsIdle);
            feed.Bid(security, 102);
            Assert.Equal(new[] { "CHIX Limit Buy 10101@99", "XLON Limit Buy 10101@99" }, Cancelled(trading));
            Assert.Equal(new[] { "XLON Limit Buy 9902@100.98", "CHIX Limit Buy 9902@100.98" }, Sent(trading, 2));

            security.Phase = Phase.OpeningAuction;
            stock.OnPhaseChange(security);
            // The auction cancels all four resting orders: the buys and sells on both venues.
            Assert.Equal(4, Cancelled(trading).Length);
            Assert.True(manager.ViewSettings.Values.Single().IsAuction);
            feed.Bid(security, 90);
            Assert.True(trading.IsIdle);
            security.Phase = Phase.Open;
            stock.OnPhaseChange(security);
            // Back in Open, the next bid re-quotes the buys. No ask has come since, so no sells
            // are re-sent, and switching the collar off below cancels just these two buys.
            feed.Bid(security, 102);
            Assert.Equal(new[] { "XLON Limit Buy 9902@100.98", "CHIX Limit Buy 9902@100.98" }, Sent(trading, 2));

            // The same symbol with the main collar off is an update: it cancels the resting buys
            // and stops quoting.
            Add(manager, security, true, false, false);
            Assert.Equal(new[] { "CHIX Limit Buy 9902@100.98", "XLON Limit Buy 9902@100.98" }, Cancelled(trading));
            feed.Bid(security, 90);
            Assert.True(trading.IsIdle);
        }

        [Fact]
        public void FilledEntryExitsThroughASmartStoploss()
        {
            var feed = new PushMarketFeed();
            SpikeArbManagement manager = NewManager(feed, new TradingSimulator());
            StockSecurity security = NewSecurity("LLOY.LN", ExchangeMIC.XLON, ExchangeMIC.CHIX, ExchangeMIC.BATE);
            Add(manager, security, false, false, true);
            SpikeArbStockView view = manager.ViewSettings.Values.Single();

            // The buy at 99 fills at once; its stoploss (target the touch, 100; stop 98) then
            // holds the stock's prices in this feed, and the next bid of 100 exits.
            feed.Bid(security, 100);
            // 10101 is the whole buy at 99 for 10000, filled at once by the simulator.
            Assert.True(SpinWait.SpinUntil(() => view.Position == 10101, 5000));
            feed.Bid(security, 100);
            Assert.True(SpinWait.SpinUntil(() => view.Position == 0, 5000));
        }

        /// <summary>
        /// Only venues the stock is listed on and switched on quote; a venue switched off cancels
        /// there alone, and switched on again re-prices every venue from the next price. A bid of
        /// 0 is no price. The manager keeps one stock per symbol; StopStrategy cancels every
        /// resting entry and RemoveAll drops the stocks and their subscriptions.
        /// </summary>
        [Fact]
        public void VenueSwitchesAndManagerRules()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            SpikeArbManagement manager = NewManager(feed, trading);
            StockSecurity security = NewSecurity("VOD.LN", ExchangeMIC.XLON, ExchangeMIC.CHIX);
            SpikeArbStock stock = Add(manager, security, true, true, true);

            feed.Bid(security, 0);
            Assert.True(trading.IsIdle);
            feed.Bid(security, 100);
            // Bats is switched on, but VOD has no BATE listing, so only XLON and CHIX quote.
            Assert.Equal(new[] { "XLON Limit Buy 10101@99", "CHIX Limit Buy 10101@99" }, Sent(trading, 2));
            Assert.True(trading.IsIdle);

            stock.ListingChix.IsEnabled = false;
            Assert.Equal(new[] { "CHIX Limit Buy 10101@99" }, Cancelled(trading));
            // With CHIX off and the price unchanged, XLON keeps its order and nothing is sent.
            feed.Bid(security, 100);
            Assert.True(trading.IsIdle);
            stock.ListingChix.IsEnabled = true;
            // After CHIX is back on, this same bid cancels XLON's resting buy and sends buys on
            // both venues.
            feed.Bid(security, 100);
            Assert.Equal(new[] { "XLON Limit Buy 10101@99" }, Cancelled(trading));
            Assert.Equal(new[] { "XLON Limit Buy 10101@99", "CHIX Limit Buy 10101@99" }, Sent(trading, 2));

            // AZN has no listings, so it is stored but never quotes. StopStrategy then has only
            // VOD's two buys to cancel.
            Add(manager, NewSecurity("AZN.LN"), true, true, true);
            Assert.Equal(2, manager.Strategies.Count);
            Assert.Equal(new[] { "AZN.LN", "VOD.LN" }, manager.ViewSettings.Values.Select(v => v.Symbol).OrderBy(s => s));
            manager.StopStrategy();
            Assert.Equal(2, Cancelled(trading).Length);
            manager.RemoveAll();
            Assert.True(feed.Bids.IsEmpty && feed.Asks.IsEmpty);
            Assert.Empty(manager.Strategies);
            Assert.Empty(manager.ViewSettings.Values);
        }

        /// <summary>
        /// A sell at 101 off an ask of 100 with exits of 50 and 100: each filled part gets its own
        /// buy-back stoploss (target 100.5, stop 102), the position follows, and a filled entry
        /// frees the collar to quote again.
        /// </summary>
        [Fact]
        public void EachFilledPartExitsAtTheExitPercentages()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            SpikeArbManagement manager = NewManager(feed, trading);
            StockSecurity security = NewSecurity("HSBA.LN", ExchangeMIC.XLON);
            SpikeArbStock stock = Add(manager, security, false, false, true);
            stock.Exits = new SpikeArbStock.ExitPercentages(50, 100);
            SpikeArbStockView view = manager.ViewSettings.Values.Single();

            feed.Ask(security, 100);
            Tuple<Order, IOrderEvent> entry = trading.Next();
            // An ask of 100 quotes a sell 1% over, at 101, for floor(10000 / 1.01) = 9900.
            Assert.Equal("XLON Limit Sell 9900@101", Describe(entry.Item1));
            entry.Item1.PriceAverage = 101;
            entry.Item1.QuantityFilled = 4000;
            entry.Item2.OrderUpdate(entry.Item1, Order.Status.FilledPartial);
            // The position goes negative by the quantity filled so far on the sell.
            Assert.Equal(-4000, view.Position);
            entry.Item1.QuantityFilled = 9900;
            entry.Item2.OrderUpdate(entry.Item1, Order.Status.Filled);
            Assert.Equal(-9900, view.Position);
            // The ask is passed to the stock directly, not through the feed. With the entry
            // filled, a fresh ask of 100 re-quotes the same sell at 101.
            stock.OnPriceAsk(security, new Objects.Finance.Prices.PriceVolume(Objects.Finance.Prices.PriceVolume.PriceType.Ask, 100, 100));
            Assert.Equal("XLON Limit Sell 9900@101", Describe(trading.Next().Item1));

            feed.Ask(security, 100.6);
            // An ask of 100.6 is above the 100.5 target, so no buy-back goes out.
            Assert.True(trading.IsIdle);
            feed.Ask(security, 100.5);
            Tuple<Order, IOrderEvent>[] exits = { trading.Next(), trading.Next() };
            // There is one market buy-back per filled part: 4000 from the partial report and the
            // remaining 5900 from the full fill. They are sorted because the two may arrive in
            // either order.
            Assert.Equal(new[] { "XLON Market Buy 4000@100.5", "XLON Market Buy 5900@100.5" }, exits.Select(e => Describe(e.Item1)).OrderBy(d => d));
            foreach (Tuple<Order, IOrderEvent> exit in exits)
            {
                exit.Item1.QuantityFilled = exit.Item1.Quantity;
                exit.Item2.OrderUpdate(exit.Item1, Order.Status.Filled);
            }
            // Filling both buy-backs brings the -9900 position back to 0.
            Assert.Equal(0, view.Position);
        }

        /// <summary>
        /// A bid that comes while a new band cancels the collar's orders places none, so a collar
        /// switched off leaves nothing resting.
        /// </summary>
        [Fact]
        public void ABidDuringABandChangePlacesNothing()
        {
            var feed = new PushMarketFeed();
            var trading = new ScriptedTradingFeed();
            SpikeArbManagement manager = NewManager(feed, trading);
            StockSecurity security = NewSecurity("RIO.LN", ExchangeMIC.XLON);
            Add(manager, security, false, false, true);
            feed.Bid(security, 100);
            Assert.Equal(new[] { "XLON Limit Buy 10101@99" }, Sent(trading, 1));

            Thread bid = null;
            // The hook clears itself first, so only the first cancel starts the competing bid of
            // 102. Otherwise that bid would re-quote at 100.98.
            trading.OnCancel = order => { trading.OnCancel = null; bid = Waiting.Contend(() => feed.Bid(security, 102)); };
            Add(manager, security, false, false, false);
            bid.Join();
            // Only the original buy was cancelled and nothing was sent, so the racing bid placed
            // no order.
            Assert.Equal(new[] { "XLON Limit Buy 10101@99" }, Cancelled(trading));
            Assert.True(trading.IsIdle);
        }
    }
}
