using System;
using System.Collections.Concurrent;
using Belrarix.Data.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Structure.Finance.Strategies.FractionPrototype;
using Xunit;

namespace Belrarix.Tests
{
    public class FractionPairTests
    {
        /// <summary>
        /// Sets the close and the touch, as the quote feed does before it sends the last price.
        /// </summary>
        private static void Quote(PushMarketFeed feed, StockSecurity stock, double close, double bid, double ask)
        {
            stock.Prices.OHLC.Close = close;
            stock.Prices.Bid.Update(bid, 100);
            stock.Prices.Ask.Update(ask, 100);
            feed.Last(stock, bid);
        }

        /// <summary>
        /// Mid 100 against a close of 125 moves (125 - 100) / 125 = 0.2; mid 60 against 80 moves
        /// 0.25, a difference of -0.05; after SymbolB turns to BP.LN, mid 45 against 50 moves 0.1.
        /// </summary>
        [Fact]
        public void FractionPairPublishesMidsMovesAndDifferenceAndSymbolBMovesThePairLegOnly()
        {
            var feed = new PushMarketFeed();
            var data = new SterlingTestData(new ConcurrentDictionary<string, StockSecurity>());
            FractionComponent pair = new FractionManagement(feed, data).AddOrUpdate(Guid.NewGuid(), "XTA.LN", "RIO.LN");
            StockSecurity xta = data.Stocks["XTA.LN"];
            StockSecurity rio = data.Stocks["RIO.LN"];

            Quote(feed, xta, 125, 99, 101);
            Assert.Equal(new[] { 100, 0.2, 0.2 }, new[] { pair.MidA, pair.MoveA, pair.Difference });
            Quote(feed, rio, 80, 59, 61);
            Assert.Equal(new[] { 60, 0.25, -0.05 }, new[] { pair.MidB, pair.MoveB, Math.Round(pair.Difference, 9) });

            pair.SymbolB = "BP.LN";
            StockSecurity bp = data.Stocks["BP.LN"];
            Assert.Same(xta, pair.Security);
            Assert.Same(bp, pair.SecurityPair);
            Assert.False(feed.Lasts.ContainsKey(rio));
            Assert.Same(pair, feed.Lasts[xta]);
            Quote(feed, bp, 50, 44, 46);
            Assert.Equal(new[] { 45, 0.1, 0.1 }, new[] { pair.MidB, pair.MoveB, Math.Round(pair.Difference, 9) });
        }
    }
}
