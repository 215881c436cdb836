/*
 * Gives the spike arbitrage strategy one hard-coded stock and setting through the ISpikeArbData
 * interface instead of reading them from storage. The caller passes in the shared stock
 * dictionary. TryLoadStrategySpikeArb makes sure a stock keyed "C" exists in it, then registers a
 * setting for that stock with the given SpikeArbManagement, then adds three listings to every
 * stock in the dictionary. Saving stores nothing and reports success.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using NLog;

namespace Belrarix.Data.Finance
{
    // currently only handles one stock and three listings
    public class SterlingSpikeTestData : Belrarix.Structure.Finance.Strategies.SpikeArb.ISpikeArbData
    {
        // member variables
        ConcurrentDictionary<string, StockSecurity> _stocks;

        // properties
        public IDictionary<string, StockSecurity> Stocks { get { return _stocks; } }

        /// <summary>
        /// A fixed label, the same for every instance.
        /// </summary>
        public string FeedName { get { return "SterlingTestData"; } }

        // constructor
        public SterlingSpikeTestData(ConcurrentDictionary<string, StockSecurity> stocks)
        {
            // The dictionary is kept by reference, so a stock added during loading shows up in the
            // caller's dictionary too.
            _stocks = stocks;
        }

        // ISpikeArbData
        public bool TryLoadStrategySpikeArb(Belrarix.Structure.Finance.Strategies.SpikeArb.SpikeArbManagement spikeArb)
        {
            // create a generic stock
            StockSecurity stock = _stocks.AddOrUpdate("C", (inSymbol) =>
            {
                // Reached only when no entry for "C" exists yet.
                StockSecurity inStock = new StockSecurity("C", MarketMIC.Nasdaq);
                inStock.Currency = Currency.USD;
                inStock.Index = "DJI";
                inStock.Sector = "Technology";
                inStock.IndustryGroup = "Computers";
                inStock.Industry = "Hardware";
                inStock.ISIN = "123456789012";
                return inStock;
            }, (inSymbol, inStock) =>
            {
                // When "C" already exists, the stored stock is returned unchanged, so its earlier
                // properties are kept.
                stock = inStock;
                return inStock;
            }); 

            // add a strategy setting
            spikeArb.AddOrUpdate(0, stock, true, isEnabledChix: true, isEnabledBats: true, mainEnabled: false, mainBandValue: 10000, mainBandPercent: 1m, mainBandWindow: .1m, upperEnabled: false, upperBandValue: 10000, upperBandPercent: 2m, upperBandWindow: .2m, lowerEnabled:false, lowerBandValue: 10000, lowerBandPercent: 3m, lowerBandWindow: .4m, lowerPlusEnabled: false, lowerPlusBandValue: 10000, lowerPlusBandPercent:4m, lowerPlusBandWindow: .5m);

            // create some listings "by hand"
            foreach (StockSecurity inStock in Stocks.Values)
            {
                // TryAdd leaves an existing listing for that exchange in place, so repeated loads
                // neither replace nor duplicate listings.
                inStock.Listings.TryAdd(ExchangeMIC.Nasdaq, new StockListing(inStock, ExchangeMIC.Nasdaq, TickStatic.Default(), 3));
                inStock.Listings.TryAdd(ExchangeMIC.AMS, new StockListing(inStock, ExchangeMIC.AMS, TickStatic.Default(), 1));
                inStock.Listings.TryAdd(ExchangeMIC.ASX, new StockListing(inStock, ExchangeMIC.ASX, TickStatic.Default(), 2));
            }
            // The results of spikeArb.AddOrUpdate and of each TryAdd are not checked, so the
            // method returns true whatever they did.
            return true;
        }

        public bool TrySaveStrategySpikeArb(Belrarix.Structure.Finance.Strategies.SpikeArb.SpikeArbManagement spikeArb)
        {
            // Nothing is written anywhere; the call only reports success.
            return true;
        }
    }
}
