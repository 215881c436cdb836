/*
 * Checks the LiquidView tick writer against a live database. QueueBulkInsertLastPrice feeds the
 * PricesIntradayTrades table and QueueQuoteUpdate feeds PricesIntradayQuotes, and both are written
 * by a background writer. Each test uses a fresh symbol and reads its rows back through
 * LiquidTickDataTEST01DataContext. The first test queues enough rows to wake the writer and polls
 * the tables until they appear. The second relies on Dispose to flush a short queue. The third
 * queues from four threads at once and checks that no row is lost or repeated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrarix.Data.Finance.LiquidTickData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Prices;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// The tick writer of the LiquidView database, on the PostgreSQL that .ci/test starts; its
    /// settings come from the tests' config.
    /// </summary>
    public class LiquidTickDataInterfaceTests
    {
        [Fact]
        public void QueuedLastsAndQuotesLandInTheirTablesAndTheTradedSymbolsComeBack()
        {
            var time = new DateTime(2024, 5, 17, 9, 15, 0, 500);
            // "L" plus 12 hex digits keeps this run's rows apart from any others.
            var stock = new StockSecurity("L" + Guid.NewGuid().ToString("N").Substring(0, 12), MarketMIC.XLON);
            var ticks = new LiquidTickDataInterface();

            // Over 50 queued rows wake the writer.
            for (int i = 0; i < 51; i++)
            {
                // Volumes 100 to 150 are distinct, so a single row can be picked out by its volume
                // later.
                ticks.QueueBulkInsertLastPrice(stock, new PriceVolume(PriceVolume.PriceType.Last, 250.5, (ulong)(100 + i), time));
                ticks.QueueQuoteUpdate(time, stock.Symbol, "Trading", 250.5, 100 + i, true, 250.25, 700, false, 250.75, 800, true);
            }

            var linq = new LiquidTickDataTEST01DataContext();
            var watch = Stopwatch.StartNew();
            // No event reports the writes, so the tables are polled every 200 ms for up to 30 s
            // until both hold 51 rows; on a timeout the counts asserted below fail.
            while ((linq.PricesIntradayTrades.Count(t => t.Symbol == stock.Symbol) < 51 || linq.PricesIntradayQuotes.Count(q => q.Symbol == stock.Symbol) < 51) && watch.ElapsedMilliseconds < 30000)
            {
                Thread.Sleep(200);
            }

            List<PricesIntradayTrade> trades = linq.PricesIntradayTrades.Where(t => t.Symbol == stock.Symbol).ToList();
            Assert.Equal(51, trades.Count);
            // Volume 150 is i = 50, the last row queued.
            PricesIntradayTrade trade = trades.Single(t => t.LastVolume == 150);
            // The trade's Phase comes from the stock's own Phase; this call passes no phase text.
            Assert.Equal(new object[] { time.Date, time.TimeOfDay, 250.5m, stock.Phase.ToString() }, new object[] { trade.UpdateDate, trade.UpdateTime, trade.LastPrice, trade.Phase });

            List<PricesIntradayQuote> quotes = linq.PricesIntradayQuotes.Where(q => q.Symbol == stock.Symbol).ToList();
            Assert.Equal(51, quotes.Count);
            PricesIntradayQuote quote = quotes.Single(q => q.LastVolume == 150);
            // Every argument of QueueQuoteUpdate lands in its own column, with prices as decimals
            // and volumes as longs.
            Assert.Equal(new object[] { time.Date, time.TimeOfDay, "Trading", 250.5m, true, 250.25m, 700L, false, 250.75m, 800L, true },
                new object[] { quote.UpdateDate, quote.UpdateTime, quote.Phase, quote.LastPrice, quote.LastUpdated, quote.BidPrice, quote.BidVolume, quote.BidUpdated, quote.AskPrice, quote.AskVolume, quote.AskUpdated });

            List<IStock> stocks;
            // TryGetStocks is called before Dispose and returns one entry for the symbol.
            Assert.True(ticks.TryGetStocks(out stocks));
            ticks.Dispose();
            Assert.Single(stocks, s => s.Symbol == stock.Symbol);
        }

        /// <summary>
        /// Fewer rows than wake the writer: Dispose writes them before it returns.
        /// </summary>
        [Fact]
        public void DisposeWritesTheRowsStillQueued()
        {
            var time = new DateTime(2024, 5, 17, 9, 15, 0, 500);
            var stock = new StockSecurity("L" + Guid.NewGuid().ToString("N").Substring(0, 12), MarketMIC.XLON);
            var ticks = new LiquidTickDataInterface();
            // One row per table is below the wake-up count, so nothing is written until Dispose.
            ticks.QueueBulkInsertLastPrice(stock, new PriceVolume(PriceVolume.PriceType.Last, 250.5, 100, time));
            ticks.QueueQuoteUpdate(time, stock.Symbol, "Trading", 250.5, 100, true, 250.25, 700, false, 250.75, 800, true);
            ticks.Dispose();

            var linq = new LiquidTickDataTEST01DataContext();
            // Both counts are read straight after Dispose, with no polling.
            Assert.Equal(new[] { 1, 1 }, new[] { linq.PricesIntradayTrades.Count(t => t.Symbol == stock.Symbol), linq.PricesIntradayQuotes.Count(q => q.Symbol == stock.Symbol) });
        }

        /// <summary>
        /// Lasts queued from several threads at once each land once, with their own volumes.
        /// </summary>
        [Fact]
        public void LastsQueuedFromSeveralThreadsEachLandOnce()
        {
            var time = new DateTime(2024, 5, 17, 9, 15, 0, 500);
            var stock = new StockSecurity("L" + Guid.NewGuid().ToString("N").Substring(0, 12), MarketMIC.XLON);
            var ticks = new LiquidTickDataInterface();
            // 4 threads × 5000 rows = 20000 last prices.
            const int threads = 4, rows = 5000;
            Task.WaitAll(Enumerable.Range(0, threads).Select(t => Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < rows; i++)
                {
                    // The volume t * rows + i is unique across threads; for example, thread 1 at i
                    // = 0 gives 5000. Together the volumes cover 0 to 19999 once each.
                    ticks.QueueBulkInsertLastPrice(stock, new PriceVolume(PriceVolume.PriceType.Last, 250.5, (ulong)(t * rows + i), time));
                    // The 1 ms pause every 50 rows gives the writer time to run while other
                    // threads are still queueing.
                    if (i % 50 == 0) Thread.Sleep(1);
                }
            }, TaskCreationOptions.LongRunning)).ToArray());
            // Runs only after all producers have finished, so Dispose flushes whatever the writer
            // has not yet taken.
            ticks.Dispose();

            var linq = new LiquidTickDataTEST01DataContext();
            List<long> volumes = linq.PricesIntradayTrades.Where(t => t.Symbol == stock.Symbol).Select(t => t.LastVolume).ToList();
            // The sorted volumes must equal 0 to 19999 exactly, so a lost row or a duplicate fails
            // the assertion.
            Assert.Equal(Enumerable.Range(0, threads * rows).Select(v => (long)v), volumes.OrderBy(v => v));
        }
    }
}
