/*
 * Starts the quote recorder program on a quote file written at module load. It checks what the
 * recorder prints and which quotes reach the intraday price table. Symbols carry a per-run suffix,
 * so rows from earlier runs cannot match. Only symbols seeded into the table count as stored, and
 * a quote for a symbol that is not stored is neither counted nor written. A second test turns the
 * terminal API off and checks that the program's start fails.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Belrarix.Apps.Finance.SterlingQuoteRecorder;
using Belrarix.Data.Finance.BelrarixData;
using SterlingLib;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// The quote recorder as its program starts it, on the terminal's stand-in and the PostgreSQL
    /// that .ci/test starts.
    /// </summary>
    [Collection("Sterling Trader terminal")]
    public class SterlingQuoteRecorderTests
    {
        private const string QuoteFile = "SterlingQuoteRecorderTests.quotes.txt";
        /// <summary>
        /// Ten hex characters of a new Guid, fixed for the process, which give symbols unique to
        /// this run.
        /// </summary>
        private static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 10);
        private static readonly string[] Symbols = { "QA" + Run, "QB" + Run, "QC" + Run };

        /// <summary>
        /// The stand-in reads the quote file its setting names once, at the process's first
        /// registration, which another test class may make; so both are in place at load.
        /// </summary>
        [ModuleInitializer]
        internal static void WriteQuoteFile()
        {
            // Each line gives the symbol, then bid and ask price and volume, each after an
            // exchange field, then last price and volume, with "- -" meaning no last.
            File.WriteAllLines(Path.Combine(AppContext.BaseDirectory, QuoteFile), new[]
            {
                Symbols[0] + " LSE 10.00 100 LSE 10.10 200 10.05 50",
                Symbols[2] + " LSE 30.00 100 LSE 30.10 100 30.05 10",
                Symbols[1] + " LSE 20.00 300 LSE 20.20 400 - -",
                Symbols[0] + " LSE 10.01 150 LSE 10.11 250 10.06 60",
            });
            ConfigurationManager.AppSettings["SterlingTrader.QuoteFile"] = QuoteFile;
        }

        private static string[] Recorded(BelrarixDataContext linq, string symbol)
        {
            // The first row of a stored symbol is the one that put it in the table.
            return linq.dravilio_PricesIntradays.Where(p => p.Symbol == symbol).OrderBy(p => p.PriceId).ToList().Skip(symbol == Symbols[2] ? 0 : 1)
                .Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1} {2:0.00} {3} {4:0.00} {5}", p.LastPrice, p.LastVolume, p.BidPrice, p.BidVolume, p.AskPrice, p.AskVolume)).ToArray();
        }

        [Fact]
        public void RecordsOneRowPerQuoteOfTheStoredSymbolsAndReportsTotalsAndWrites()
        {
            string connection = ConfigurationManager.ConnectionStrings["Belrarix.Properties.Settings.BelrarixConnectionString"].ConnectionString;
            var seed = new BelrarixDataInterface(connection);
            // Seeding QA and QB puts them in the table, which makes them stored symbols; QC is
            // left out.
            seed.QueueQuoteUpdate(DateTime.Now, Symbols[0], "Trading", 1, 1, true, 1, 1, true, 1, 1, true);
            seed.QueueQuoteUpdate(DateTime.Now, Symbols[1], "Trading", 1, 1, true, 1, 1, true, 1, 1, true);
            seed.Dispose();

            var printed = new StringWriter();
            var counted = new ManualResetEventSlim();
            // The writer is wrapped so that every write goes through one lock, whichever thread
            // the recorder prints from.
            using (SterlingQuoteRecorder recorder = Program.Start(TextWriter.Synchronized(printed)))
            {
                // Three updates means QA's two quotes plus QB's one. QC's quote is for a symbol
                // that is not stored.
                recorder.PropertyChanged += (sender, e) => { if (e.PropertyName == "TotalUpdates" && recorder.TotalUpdates == 3) counted.Set(); };
                Assert.True(counted.Wait(15000));
                recorder.Dispose();
            }

            string lines = printed.ToString();
            Assert.Contains("TotalUpdates: 3" + Environment.NewLine, lines);
            Assert.Contains("UpdatesCollected: 3 updates collected in ", lines);
            Assert.Contains("UpdatesWritten: 3 updates written in ", lines);

            var linq = new BelrarixDataContext(connection);
            Assert.Equal(new[] { "10.05 50 10.00 100 10.10 200", "10.06 60 10.01 150 10.11 250" }, Recorded(linq, Symbols[0]));
            // QB's "- -" last is recorded as price 0.00 and volume 0.
            Assert.Equal(new[] { "0.00 0 20.00 300 20.20 400" }, Recorded(linq, Symbols[1]));
            Assert.Empty(Recorded(linq, Symbols[2]));
        }

        [Fact]
        public void RecorderWhoseFeedNeverStartsTellsTheProgram()
        {
            // The terminal setting is static, so it is restored in finally. The collection keeps
            // these tests from running in parallel with others that share it.
            SterlingTerminal.ApiEnabled = false;
            try
            {
                Assert.Throws<InvalidOperationException>(() => Program.Start(TextWriter.Null));
            }
            finally
            {
                SterlingTerminal.ApiEnabled = true;
            }
        }
    }
}
