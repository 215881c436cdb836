using System;
using System.Collections;
using System.Linq;
using System.Resources;
using Belrarix.Apps.Finance.SterlingTrader;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Interop.SterlingTrader;
using Belrarix.Structure.Finance.Strategies.FractionPrototype;
using DravilioLite;
using Xunit;

namespace Belrarix.Tests
{
    /// <summary>
    /// DravilioLite's loader on the terminal's stand-in, as its menu items call it.
    /// </summary>
    [Collection("Sterling Trader terminal")]
    public class DravilioLoaderTests
    {
        [Fact]
        public void SimulationConnectsOnceAndAddsFractionPairs()
        {
            var loader = new DravilioLoader("demo_user");

            Assert.True(loader.Connect_SterlingSimulation());
            var quoteAdaptor = Assert.IsType<QuoteAdaptor>(loader.MarketFeed);
            Assert.True(quoteAdaptor.IsStarted);
            Assert.True(Assert.IsType<TradingSimulator>(loader.TradingFeed).IsStarted);
            // FractionManagement.Strategies is read through the type, so it can hold pairs from
            // other loaders; matching on Manager picks out this loader's pair.
            Assert.Contains(FractionManagement.Strategies.Values, pair => pair.Manager == loader.Fraction && pair.SymbolA == "XTA.LN" && pair.SymbolB == "RIO.LN");

            Guid id = Guid.NewGuid();
            FractionComponent added = loader.Fraction.AddOrUpdate(id, "VOD.LN", "BP.LN");
            // AddOrUpdate returns the same component it stores under the given id.
            Assert.Same(added, FractionManagement.Strategies.Single(pair => pair.Key == id).Value);
            Assert.Equal("VOD.LN/BP.LN", added.SymbolA + "/" + added.SymbolB);

            var fraction = loader.Fraction;
            // Returns false when already connected, and neither the feed nor the fraction manager
            // is replaced.
            Assert.False(loader.Connect_SterlingSimulation());
            Assert.Same(quoteAdaptor, loader.MarketFeed);
            Assert.Same(fraction, loader.Fraction);
            // Stops the feed so it does not keep running into later tests on the terminal.
            loader.MarketFeed.Stop();
        }

        [Fact]
        public void SterlingConnectsBothAdaptorsThroughTheWrapper()
        {
            var loader = new DravilioLoader("demo_user");

            Assert.True(loader.Connect_Sterling());
            // Assert.Same proves the loader uses the wrapper's managers rather than new adaptors.
            Assert.Same(SterlingWrapper.QuoteManager, Assert.IsType<QuoteAdaptor>(loader.MarketFeed));
            Assert.Same(SterlingWrapper.OrderManager, Assert.IsType<OrderAdaptor>(loader.TradingFeed));
            Assert.True(loader.MarketFeed.IsStarted && loader.TradingFeed.IsStarted);
            Assert.True(loader.IsSterlingTraderToggleOn);
            loader.MarketFeed.Stop();
            loader.TradingFeed.Stop();
        }

        /// <summary>
        /// App.xaml's StartupUri, MainWindow.xaml, is looked up from the application's root.
        /// </summary>
        [Fact]
        public void StartupWindowIsCompiledWhereStartupUriPoints()
        {
            // WPF compiles XAML into BAML inside the "<assembly>.g.resources" resource; using var
            // disposes the reader at the end of the method.
            using var reader = new ResourceReader(typeof(DravilioLoader).Assembly.GetManifestResourceStream("DravilioLite.g.resources"));
            // Resource keys are the lower-cased relative path, hence "mainwindow.baml".
            Assert.Contains("mainwindow.baml", reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
        }
    }
}
