/*
 * Checks the quote recorder's database writer end to end against a live database, using the
 * connection string from the tests' config. Quotes are queued on one BelrarixDataInterface, and a
 * background writer flushes them in bulk, raising OnBulkWriteStatistic after each write. The first
 * test waits on that event and lets Dispose flush the rest. It then reads the rows back through
 * the LINQ to SQL context and has a second interface list the stocks. The second test points the
 * writer at a database that does not exist. It waits for the failure and shutdown events and
 * checks that later quotes are dropped.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using Belrarix.Data.Finance.BelrarixData;
using Belrarix.Objects.Finance.Assets.Stock;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// The quote recorder's database writer, on the PostgreSQL that .ci/test starts.
    /// </summary>
    public class BelrarixDataInterfaceTests
    {
        private static readonly string Connection = ConfigurationManager.ConnectionStrings["Belrarix.Properties.Settings.BelrarixConnectionString"].ConnectionString;
        private static readonly DateTime Time = new DateTime(2024, 5, 17, 14, 30, 15, 250);

        private static string NewSymbol()
        {
            // "T" plus 12 hex digits gives a 13-character symbol that is new on each run, so rows
            // left by earlier runs never match the symbol filters below.
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static void Queue(BelrarixDataInterface db, string symbol, int count, double price = 101.25)
        {
            for (int i = 0; i < count; i++)
            {
                // The volume 300 + i gives each row in a call its own last volume; every other
                // field is fixed.
                db.QueueQuoteUpdate(Time, symbol, "Trading", price, 300 + i, true, 101.5, 1200, false, 102.75, 900, true);
            }
        }

        [Fact]
        public void QueuedQuotesAreBulkWrittenWithTheirValuesAndTheirSymbolsComeBack()
        {
            string symbol = NewSymbol();
            var written = new BlockingCollection<int>();
            var db = new BelrarixDataInterface(Connection);
            // Statistics for empty writes (rows 0) are ignored, so each item taken below is one
            // real batch; the blocking collection lets the test thread wait on the writer's
            // thread.
            db.OnBulkWriteStatistic += (rows, time) => { if (rows > 0) written.Add(rows); };

            // Over 200 rows wake the background writer; a price no decimal holds is lost but counted.
            Queue(db, symbol, 201);
            // The NaN price is counted in BulkPriceTotalUpdates (201 + 1 = 202) but never reaches
            // the table, so the first batch holds 201 rows.
            Queue(db, symbol, 1, double.NaN);
            int rows;
            // Waits up to 30 s for the background write.
            Assert.True(written.TryTake(out rows, 30000));
            Assert.Equal(201, rows);
            Assert.Equal(202, db.BulkPriceTotalUpdates);

            // Dispose writes what is left.
            Queue(db, symbol, 2);
            db.Dispose();
            // The timeout is zero because the statistic for the final write must already have been
            // raised by the time Dispose returns.
            Assert.True(written.TryTake(out rows, 0));
            Assert.Equal(2, rows);
            // 201 from the first batch plus 2 from Dispose; the NaN row is not among them.
            Assert.Equal(203, db.BulkPriceBulkRowsWritten);

            var linq = new BelrarixDataContext(Connection);
            List<dravilio_PricesIntraday> stored = linq.dravilio_PricesIntradays.Where(p => p.Symbol == symbol).OrderBy(p => p.PriceId).ToList();
            Assert.Equal(203, stored.Count);
            // Ordered by PriceId, the last row is the second of the two queued before Dispose (i =
            // 1), which is why LastVolume is 301.
            dravilio_PricesIntraday last = stored.Last();
            // Date and time of day are stored in separate columns; the 250 ms survives in
            // UpdateTime.
            Assert.Equal(Time.Date, last.UpdateDate);
            Assert.Equal(Time.TimeOfDay, last.UpdateTime);
            Assert.Equal("Trading", last.Phase);
            Assert.Equal(new[] { 101.25m, 101.5m, 102.75m }, new[] { last.LastPrice, last.BidPrice, last.AskPrice });
            Assert.Equal(new[] { 301L, 1200L, 900L }, new[] { last.LastVolume, last.BidVolume, last.AskVolume });
            Assert.Equal(new[] { true, false, true }, new[] { last.LastUpdated, last.BidHasChanged, last.AskHasChanged });

            List<IStock> stocks;
            var reader = new BelrarixDataInterface(Connection);
            Assert.True(reader.TryGetStocksFromPricesIntraday(out stocks));
            reader.Dispose();
            // Exactly one entry has this symbol, although 203 price rows carry it.
            Assert.Single(stocks, s => s.Symbol == symbol);
        }

        [Fact]
        public void ThreeFailedWritesShutTheWriterDown()
        {
            var failures = new BlockingCollection<string>();
            var shutdown = new ManualResetEventSlim();
            string message = null;
            // This only fails the connection if the configured string contains exactly "Initial
            // Catalog=Belrarix".
            var db = new BelrarixDataInterface(Connection.Replace("Initial Catalog=Belrarix", "Initial Catalog=NoSuchDatabase"));
            db.OnBulkWriteFailure += failures.Add;
            db.OnBulkCopyShutdown += m => { message = m; shutdown.Set(); };

            // The failed rows are kept and retried, so one batch fails three times running.
            Queue(db, NewSymbol(), 201);
            Assert.True(shutdown.Wait(30000));
            // One failure event per attempt, and the shutdown comes after the third.
            Assert.Equal(3, failures.Count);
            Assert.Contains("Fail 2 of 3", message);
            Assert.Equal(0, db.BulkPriceBulkRowsWritten);

            // After the shutdown further quotes are dropped.
            Queue(db, NewSymbol(), 1);
            // Still 201: the quote queued after shutdown is not counted.
            Assert.Equal(201, db.BulkPriceTotalUpdates);
        }
    }
}
