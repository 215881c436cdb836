/*
 * Loads stock securities, their exchange listings with tick sizes, and spike-arbitrage strategy
 * settings from LINQ to SQL views into a caller-supplied concurrent dictionary keyed by
 * SterlingTrader symbol, and writes edited strategy bands back. Each constructor binds that
 * dictionary and a LiquidViewLinqDataContext, then runs TryLoadStocks at once, so securities and
 * listings exist before any strategy call. TryLoadStrategySpikeArb reuses those securities when it
 * feeds setting rows into SpikeArbManagement. TrySaveStrategySpikeArb copies values from its
 * strategies onto tracked rows and submits them through the same context. Each Try method catches
 * every exception and returns false.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Structure.Finance.Strategies.SpikeArb;

using Belrarix.Data.Finance.LiquidTickData;

using NLog;


namespace Belrarix.Data.Finance.LiquidView
{
    public class LiquidViewDataInterface : ISpikeArbData
    {
        /// <summary>
        /// The caller's dictionary, kept by reference: the loads add to it in place, and Stocks
        /// hands back the same object.
        /// </summary>
        ConcurrentDictionary<string, StockSecurity> _stocks;
        /// <summary>
        /// One context serves the whole object's lifetime, so rows read by the save method stay
        /// change-tracked here until SubmitChanges.
        /// </summary>
        LiquidViewLinqDataContext _linq;


        /// <summary>
        /// The result of TryLoadStocks is not kept, so after a failure the caller sees only what
        /// was added before the exception.
        /// </summary>
        public LiquidViewDataInterface(ConcurrentDictionary<string, StockSecurity> securities)
        {
            _stocks = securities;
            _linq = new LiquidViewLinqDataContext();

            TryLoadStocks();
        }

        public LiquidViewDataInterface(ConcurrentDictionary<string, StockSecurity> securities, string connection)
        {
            _stocks = securities;
            _linq = new LiquidViewLinqDataContext(connection);

            TryLoadStocks();
        }

        public LiquidViewDataInterface(ConcurrentDictionary<string, StockSecurity> securities, IDbConnection connection)
        {
            _stocks = securities;
            _linq = new LiquidViewLinqDataContext(connection);

            TryLoadStocks();
        }

        /// <summary>
        /// Returns the same dictionary instance typed as IDictionary, so writes through it change
        /// the shared set.
        /// </summary>
        public IDictionary<string, StockSecurity> Stocks
        {
            get { return _stocks; }
        }

        public string FeedName
        {
            get { return "LiquidViewDataInterface"; }
        }

        /// <summary>
        /// Reads only FTSE100 setting rows, and a row whose MarketMIC or Currency text is not an
        /// enum name is skipped. The update delegate returns the existing security unchanged, so a
        /// symbol already present keeps its fields and only a new symbol is built from the row.
        /// </summary>
        public bool TryLoadStrategySpikeArb(SpikeArbManagement spikeArb)
        {
            try
            {
                foreach (ViewStrategySpikeArbSetting arb in _linq.ViewStrategySpikeArbSettings.Where(a => a.IndexId == "FTSE100"))
                {
                    MarketMIC market;
                    Currency currency;

                    if (Enum.TryParse<MarketMIC>(arb.MarketMIC, out market) &&
                        Enum.TryParse<Currency>(arb.Currency, out currency))
                    {
                        // GBX is folded into GBP, as in TryLoadStocks, so both loaders give a
                        // symbol the same currency.
                        if (currency == Currency.GBX) currency = Currency.GBP;

                        StockSecurity security = _stocks.AddOrUpdate(arb.SterlingTrader,
                            inSymbol => new StockSecurity(arb.SterlingTrader, market)
                            {
                                Currency = currency,
                                Index = arb.IndexId,
                                Sector = arb.Sector,
                                IndustryGroup = arb.IndustryGroup,
                                Industry = arb.Industry,
                                ISIN = arb.ISIN,
                            },
                            (inSymbol, inStock) => inStock);

                        // The four band groups go in order 1 to 4, each as enabled, value,
                        // percent, window.
                        spikeArb.AddOrUpdate(arb.StockId, security, arb.IsEnabledPrimary, arb.IsEnabledChix, arb.IsEnabledBATE,
                            arb.Band1Enabled, arb.Band1Value, arb.Band1Percent, arb.Band1Window,
                            arb.Band2Enabled, arb.Band2Value, arb.Band2Percent, arb.Band2Window,
                            arb.Band3Enabled, arb.Band3Value, arb.Band3Percent, arb.Band3Window,
                            arb.Band4Enabled, arb.Band4Value, arb.Band4Percent, arb.Band4Window);
                    }
                }

                // Reached only if every row was processed; any exception, including a database
                // error mid-loop, leads to false with earlier additions kept.
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Updates existing rows only: a strategy whose Id has no matching row is skipped, never
        /// inserted. SingleOrDefault runs one query per strategy and throws if two rows share a
        /// StockId, which ends the method with false before SubmitChanges.
        /// </summary>
        public bool TrySaveStrategySpikeArb(SpikeArbManagement spikeArb)
        {
            try
            {
                foreach (SpikeArbStock arb in spikeArb.Strategies.Values)
                {
                    StrategySettingsSpikeArb settings = _linq.StrategySettingsSpikeArbs.SingleOrDefault(s => s.StockId == arb.Id);

                    if (settings != null)
                    {
                        settings.IsEnabledPrimary = arb.ListingPrimary.IsEnabled;
                        settings.IsEnabledChix = arb.ListingChix.IsEnabled;
                        // ListingBats is written to the BATE column.
                        settings.IsEnabledBATE = arb.ListingBats.IsEnabled;
                        
                        settings.Band1Enabled = arb.Collar1.IsEnabled;
                        // Collar N is written to band N, with Value, Percentage and Window each
                        // converted to decimal.
                        settings.Band1Value = (decimal)arb.Collar1.Value;
                        settings.Band1Percent = (decimal)arb.Collar1.Percentage;
                        settings.Band1Window = (decimal)arb.Collar1.Window;

                        settings.Band2Enabled = arb.Collar2.IsEnabled;
                        settings.Band2Value = (decimal)arb.Collar2.Value;
                        settings.Band2Percent = (decimal)arb.Collar2.Percentage;
                        settings.Band2Window = (decimal)arb.Collar2.Window;

                        settings.Band3Enabled = arb.Collar3.IsEnabled;
                        settings.Band3Value = (decimal)arb.Collar3.Value;
                        settings.Band3Percent = (decimal)arb.Collar3.Percentage;
                        settings.Band3Window = (decimal)arb.Collar3.Window;

                        settings.Band4Enabled = arb.Collar4.IsEnabled;
                        settings.Band4Value = (decimal)arb.Collar4.Value;
                        settings.Band4Percent = (decimal)arb.Collar4.Percentage;
                        settings.Band4Window = (decimal)arb.Collar4.Window;
                    }
                }

                // All edits go in one SubmitChanges. If anything before it throws, the rows
                // already edited stay tracked by _linq and are sent by a later successful submit.
                _linq.SubmitChanges();

                return true;
            }
            catch { }

            return false;
        }


        /// <summary>
        /// Fills the dictionary in two passes, then attaches listings to every security it holds,
        /// including any the caller added beforehand. Because each add is guarded by ContainsKey
        /// and done with TryAdd, an existing symbol is never overwritten: entries already present
        /// win over the first pass, and the first pass wins over the second.
        /// </summary>
        bool TryLoadStocks()
        {
            try
            {
                // Add Stock Securities
                MarketMIC market;
                Currency currency;

                // First pass: FTSE100 and FTSE250 instrument rows; rows without a SterlingTrader
                // symbol cannot be keyed, so the query leaves them out.
                foreach (ViewInstrumentsStock a in _linq.ViewInstrumentsStocks.Where(a => (a.IndexId == "FTSE100" || a.IndexId == "FTSE250") && a.SterlingTrader != null))
                {
                    if (Enum.TryParse<MarketMIC>(a.MarketMIC, out market) && Enum.TryParse<Currency>(a.Currency, out currency))
                    {
                        if (currency == Currency.GBX) currency = Currency.GBP;

                        if (!_stocks.ContainsKey(a.SterlingTrader))
                        {
                            _stocks.TryAdd(a.SterlingTrader, new StockSecurity(a.SterlingTrader, market)
                            {
                                Currency = currency,
                                Index = a.IndexId,
                                Sector = a.IndustrySub,
                                IndustryGroup = a.Industry,
                                Industry = a.IndustryGroup,
                                ISIN = a.ISIN,
                            });
                        }
                    }
                }

                // Second pass: setting rows from any index add symbols the instrument view did not
                // supply.
                foreach (ViewStrategySpikeArbSetting a in _linq.ViewStrategySpikeArbSettings.Where(a => a.SterlingTrader != null))
                {
                    if (Enum.TryParse<MarketMIC>(a.MarketMIC, out market) && Enum.TryParse<Currency>(a.Currency, out currency))
                    {
                        if (currency == Currency.GBX) currency = Currency.GBP;

                        if (!_stocks.ContainsKey(a.SterlingTrader))
                        {
                            _stocks.TryAdd(a.SterlingTrader, new StockSecurity(a.SterlingTrader, market)
                            {
                                Currency = currency,
                                Index = a.IndexId,
                                Sector = a.Sector,
                                IndustryGroup = a.IndustryGroup,
                                Industry = a.Industry,
                                ISIN = a.ISIN,
                            });
                        }
                    }
                }

                // Add Stock Listings
                ExchangeMIC exchange;
                // One tick object per tick-size name and price multiplier, shared by all listings in
                // this load, so a GBP stock and one of another currency each get their own scale.
                Dictionary<string, ITick> tickCache = new Dictionary<string, ITick>();
                ITick tickCacheValue;
                // Left as a query rather than materialised, so each Where below runs its own
                // database query for one symbol.
                var listings = _linq.ViewInstrumentsStocksListings;

                foreach (StockSecurity security in _stocks.Values)
                {
                    foreach (ViewInstrumentsStocksListing query in listings.Where(a => a.SterlingTrader == security.Symbol))
                    {
                        // Keeps only XLON, CHIX and BATE listings; an ExchangeMIC text that is not
                        // an enum name is skipped.
                        if (query != null && Enum.TryParse<ExchangeMIC>(query.ExchangeMIC, out exchange) && (exchange == ExchangeMIC.XLON || exchange == ExchangeMIC.CHIX || exchange == ExchangeMIC.BATE))
                        {
                            int priceMultiplier = 1;
                            // Example: on a GBP stock, tick value 0.5 and lower limit 10 become 50
                            // and 1000; in any other currency they stay 0.5 and 10.
                            if (security.Currency == Currency.GBP) priceMultiplier = 100;
                            // For a tick-size name X on a GBP stock the key is X/100. The key
                            // ignores IsDynamic, so the casts below rely on one name being either
                            // always dynamic or always static.
                            string tickKey = query.TickSize.TickSizeName + "/" + priceMultiplier;

                            // The add delegate runs when the security has no listing for this
                            // exchange. The update delegate runs otherwise, for example for a
                            // second row on the same exchange or a listing set before
                            // construction.
                            security.Listings.AddOrUpdate(exchange,
                                key =>
                                {
                                    if (query.TickSize.IsDynamic)
                                    {
                                        if (!tickCache.TryGetValue(tickKey, out tickCacheValue))
                                        {
                                            // Maps each scaled lower price limit to its scaled
                                            // tick value. ToDictionary throws on two equal limits,
                                            // and .Value throws on a null limit; either ends the
                                            // whole load with false.
                                            tickCacheValue = new TickDynamic(
                                            query.TickSize.TickSizeName,
                                            query.TickSize.TickSizeValues.ToDictionary(
                                                a => a.LowerPriceLimit.Value * priceMultiplier,
                                                b => b.TickValue * priceMultiplier));
                                            tickCache.Add(tickKey, tickCacheValue);
                                        }

                                        return new StockListing(security, exchange, (TickDynamic)tickCacheValue)
                                        {
                                            Bloomberg = query.BloombergListing,
                                            Reuters = query.ReutersListing,
                                        };
                                    }
                                    else
                                    {
                                        if (!tickCache.TryGetValue(tickKey, out tickCacheValue))
                                        {
                                            // A static tick takes the value whose TickSizeId
                                            // matches the listing's; First throws if none matches.
                                            tickCacheValue = new TickStatic(
                                                query.TickSize.TickSizeName,
                                                query.TickSize.TickSizeValues.First(a => a.TickSizeId == query.TickSizeId).TickValue * priceMultiplier);
                                            tickCache.Add(tickKey, tickCacheValue);
                                        }

                                        return new StockListing(security, exchange, (TickStatic)tickCacheValue)
                                        {
                                            Bloomberg = query.BloombergListing,
                                            Reuters = query.ReutersListing,
                                        };
                                    }
                                },
                                (key, value) =>
                                {
                                    // Bloomberg and Reuters codes are refreshed on every update.
                                    value.Bloomberg = query.BloombergListing;
                                    value.Reuters = query.ReutersListing;

                                    // The tick is replaced only when it is missing or its name
                                    // differs; a tick with the same name keeps its existing object
                                    // and scale.
                                    if (value.TickSize == null || value.TickSize.Name != query.TickSize.TickSizeName)
                                    {
                                        if (query.TickSize.IsDynamic)
                                        {
                                            if (!tickCache.TryGetValue(tickKey, out tickCacheValue))
                                            {
                                                tickCacheValue = new TickDynamic(
                                                query.TickSize.TickSizeName,
                                                query.TickSize.TickSizeValues.ToDictionary(
                                                    a => a.LowerPriceLimit.Value * priceMultiplier,
                                                    b => b.TickValue * priceMultiplier));
                                                tickCache.Add(tickKey, tickCacheValue);
                                            }

                                            value.TickSize = (TickDynamic)tickCacheValue;
                                        }
                                        else
                                        {
                                            if (!tickCache.TryGetValue(tickKey, out tickCacheValue))
                                            {
                                                tickCacheValue = new TickStatic(
                                                    query.TickSize.TickSizeName,
                                                    query.TickSize.TickSizeValues.First(a => a.TickSizeId == query.TickSizeId).TickValue * priceMultiplier);
                                                tickCache.Add(tickKey, tickCacheValue);
                                            }

                                            value.TickSize = (TickStatic)tickCacheValue;
                                        }
                                    }

                                    return value;
                                });
                        }
                    }
                }

                // True only when every pass finished; on false, the stocks and listings added
                // before the exception remain.
                return true;
            }
            catch { }

            return false;
        }
    }
}
