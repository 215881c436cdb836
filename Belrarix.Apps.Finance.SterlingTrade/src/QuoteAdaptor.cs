/*
 * Bridges Sterling quote events to code that subscribes to single stocks. Subscribe and
 * Unsubscribe calls keep callback lists per stock and one request count per symbol, and the first
 * request for a symbol registers it with the base quote manager while the adaptor is started.
 * Incoming snapshots and updates are matched by symbol against stored securities. Snapshots only
 * refresh the security's prices, while updates also infer an auction or trading phase, call the
 * phase, ask, bid and last callbacks, and raise a raw update event. Subscriptions made before
 * Start are only stored, and Start registers each stored symbol that is still requested. Bid, ask,
 * last and phase callbacks share one counter per symbol, raw subscriptions keep their own count
 * per stock, and a symbol is deregistered only when neither kind still needs it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Belrarix.Toolbox.Collections;
using Belrarix.Toolbox.Diagnostics;
using Belrarix.Feeds;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Interop.SterlingTrader;

using NLog;

namespace Belrarix.Apps.Finance.SterlingTrader
{
    /// <summary>
    /// Overrides the base shutdown, snapshot and update hooks and Start and Stop, and drives the
    /// base RegisterQuote and DeRegisterQuote by symbol.
    /// </summary>
    public class QuoteAdaptor : QuoteManagement, IMarketFeedAdaptor
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region IMarketFeedAdaptor

        /// <summary>
        /// Raised after each callback or raw subscribe with the stock and a count: for callbacks it
        /// is the count shared by all callback kinds on the symbol, and for raw subscriptions it is
        /// the stock's own raw count. A callback that was already listed reports 0.
        /// </summary>
        public event Action<IStock, long> OnSubscriptionAdded;

        /// <summary>
        /// Raised with the count after it is decremented. It is not raised when the callback was
        /// not listed or the stock was unknown. For callback kinds it fires inside the update
        /// delegate, while the count map and the list are locked.
        /// </summary>
        public event Action<IStock, long> OnSubscriptionRemoved;

        public event Action OnMarketFeedShutdown;

        /// <summary>
        /// Arguments in order: timestamp, symbol, phase name, then price, size and present flag for
        /// last, then for bid, then for ask. Only PostProcessQuoteUpdate raises it.
        /// </summary>
        public event Action<DateTime, string, string, double, int, bool, double, int, bool, double, int, bool> OnRawQuoteUpdate;

        #endregion

        /// <summary>
        /// Counter for one symbol, shared by that symbol's bid, ask, last and phase subscriptions.
        /// Increment and Decrement return the new value, which callers compare with 1 and 0.
        /// </summary>
        private class RequestCounter
        {
            private long _count = 0L;
            public long Count
            {
                get
                {
                    return this._count;
                }
            }

            public long Increment()
            {
                return System.Threading.Interlocked.Increment(ref this._count);
            }

            public long Decrement()
            {
                return System.Threading.Interlocked.Decrement(ref this._count);
            }
        }

        /// <summary>
        /// Security per symbol whose Prices the quote handlers write. Subscribes fill it, and
        /// unsubscribes of unknown stocks fill it too. Nothing in this class removes entries.
        /// </summary>
        private ConcurrentDictionary<string, StockSecurity> _mapSecurities = new ConcurrentDictionary<string, StockSecurity>();
        /// <summary>
        /// Count of bid, ask, last and phase callbacks together per symbol. A counter at zero stays
        /// in the map after the last unsubscribe.
        /// </summary>
        private ConcurrentDictionary<string, RequestCounter> _mapSecuritiesCount = new ConcurrentDictionary<string, RequestCounter>();

        /// <summary>
        /// Callback lists keyed by the subscribed stock. Subscribes and unsubscribes lock a list
        /// while changing it. The quote handler looks lists up using the stored security as the
        /// key.
        /// </summary>
        private ConcurrentDictionary<IStock, List<IMarketUpdateAsk>> _mapAskRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateAsk>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdateBid>> _mapBidRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateBid>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdateLast>> _mapLastRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateLast>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdatePhase>> _mapPhaseRequests = new ConcurrentDictionary<IStock, List<IMarketUpdatePhase>>();
        /// <summary>
        /// Raw subscription count per stock object rather than per symbol, which is why
        /// IsRawRequested scans every entry.
        /// </summary>
        private ConcurrentDictionary<IStock, int> _mapRawRequests = new ConcurrentDictionary<IStock, int>();

        /// <summary>
        /// Counts stored securities, which stay after their subscriptions end, so this number does
        /// not fall when requests are removed.
        /// </summary>
        public int NumberOfSecurityRequests
        {
            get
            {
                return this._mapSecurities.Count;
            }
        }

        #region Event Handling

        public override void PostProcessSterlingShutdown()
        {
            // Forwards the base shutdown hook to OnMarketFeedShutdown handlers, if there are any.
            if (OnMarketFeedShutdown != null)
            {
                OnMarketFeedShutdown();
            }
        }

        public override void PostProcessQuoteSnapshot(ref SterlingLib.structSTIQuoteSnap stiQuoteSnap)
        {
            StockSecurity security;

            // One timestamp covers every price written from this snapshot.
            var timestamp = DateTime.Now;

            // Symbols with no stored security are logged and dropped. A snapshot never calls
            // callbacks, changes the phase or raises the raw event.
            if (this._mapSecurities.TryGetValue(stiQuoteSnap.bstrSymbol, out security))
            {
                double dataUpdate;
                ulong sizeUpdate;

                // Each field group is applied only when its present flag equals 1. A group whose
                // flag is not 1 leaves the stored value as it was.
                if (stiQuoteSnap.bAskPrice == 1)
                {
                    dataUpdate = stiQuoteSnap.fAskPrice;
                    sizeUpdate = (ulong)stiQuoteSnap.nAskSize;

                    security.Prices.Ask.Update(dataUpdate, sizeUpdate, timestamp);
                }

                if (stiQuoteSnap.bBidPrice == 1)
                {
                    dataUpdate = stiQuoteSnap.fBidPrice;
                    sizeUpdate = (ulong)stiQuoteSnap.nBidSize;

                    security.Prices.Bid.Update(dataUpdate, sizeUpdate, timestamp);
                }

                if (stiQuoteSnap.bLastPrice == 1)
                {
                    dataUpdate = stiQuoteSnap.fLastPrice;
                    sizeUpdate = (ulong)stiQuoteSnap.nLastSize;

                    // Unlike ask and bid, the last trade is written field by field rather than
                    // through Update. The same flag also governs cumulative volume and VWAP.
                    security.Prices.Last.Price = dataUpdate;
                    security.Prices.Last.Volume = sizeUpdate;

                    security.Prices.OHLC.Volume = (ulong)stiQuoteSnap.nCumVolume;
                    security.Prices.VWAP = stiQuoteSnap.fVwap;
                }

                if (stiQuoteSnap.bHighPrice == 1)
                {
                    security.Prices.OHLC.High = stiQuoteSnap.fHighPrice;
                }

                if (stiQuoteSnap.bLowPrice == 1)
                {
                    security.Prices.OHLC.Low = stiQuoteSnap.fLowPrice;
                }

                // The open flag governs both the open and the close price.
                if (stiQuoteSnap.bOpenPrice == 1)
                {
                    security.Prices.OHLC.Close = stiQuoteSnap.fClosePrice;
                    security.Prices.OHLC.Open = stiQuoteSnap.fOpenPrice;
                }
            }
            else
            {
                Log.Warn("No request mapped to symbol " + stiQuoteSnap.bstrSymbol);
            }
        }

        public override void PostProcessQuoteUpdate(ref SterlingLib.structSTIQuoteUpdate stiQuoteUpdate)
        {
            // A non-null halt/resume status is only logged and does not set the phase.
            if (stiQuoteUpdate.bstrHaltResumeStatus != null)
            {
                Log.Warn("bstrHaltResumeStatus = " + stiQuoteUpdate.bstrHaltResumeStatus);
            }

            // One timestamp is shared by every PriceVolume, every stored price and the raw event
            // from this update.
            var timestamp = DateTimePrecise.Now;

            // Set when an ask, bid or last price is applied, and the raw event is raised only
            // then.
            bool update = false;

            StockSecurity security;

            if (_mapSecurities.TryGetValue(stiQuoteUpdate.bstrSymbol, out security))
            {

                // The phase is judged only when both sides are flagged. An update carrying one
                // side alone changes neither the phase nor the stored ask and bid.
                if (stiQuoteUpdate.bAskPrice == 1
                        && stiQuoteUpdate.bBidPrice == 1)
                {
                    // A locked or crossed quote from one exchange is taken as an auction, for
                    // example bid 10.05 and ask 10.00 from the same exchange. Then ask and bid are
                    // neither forwarded nor stored, while the last-trade handling below still
                    // runs. Bid 10.00 under ask 10.05, or quotes from two exchanges, count as
                    // trading.
                    if (stiQuoteUpdate.bstrBidExch == stiQuoteUpdate.bstrAskExch
                        && stiQuoteUpdate.fBidPrice >= stiQuoteUpdate.fAskPrice)
                    {
                        // Phase callbacks fire only when the phase changes, not on each quote.
                        if (security.Phase != Phase.Auction)
                        {
                            Log.Debug("Auction phase detected in {0} with {1}<->{2}", stiQuoteUpdate.bstrSymbol,
                                stiQuoteUpdate.fBidPrice, stiQuoteUpdate.fAskPrice);

                            security.Phase = Phase.Auction;

                            // AddOrUpdate reaches the list. With no list for the security an empty
                            // one is added and nobody is called. Otherwise each phase callback
                            // receives the security.
                            _mapPhaseRequests.AddOrUpdate(security, new List<IMarketUpdatePhase>(), (key, list) => 
                            { 
                                list.Snapshot().ForEach(callback => callback.OnPhaseChange(security)); 
                                return list; 
                            });
                        }
                    }
                    else
                    {
                        if (security.Phase != Phase.Trading)
                        {
                            Log.Debug("Trading phase detected in {0} with {1}<->{2}", stiQuoteUpdate.bstrSymbol,
                                stiQuoteUpdate.fBidPrice, stiQuoteUpdate.fAskPrice);

                            security.Phase = Phase.Trading;

                            _mapPhaseRequests.AddOrUpdate(security, new List<IMarketUpdatePhase>(), (key, list) =>
                            {
                                list.Snapshot().ForEach(callback => callback.OnPhaseChange(security));
                                return list;
                            });
                        }

                        PriceVolume ask = null, bid = null;

                        // A zero price or a zero size counts as no quote on that side and is
                        // skipped.
                        if (stiQuoteUpdate.fAskPrice != 0 && stiQuoteUpdate.nAskSize != 0)
                        {
                            update = true;

                            ask = new PriceVolume(PriceVolume.PriceType.Ask, stiQuoteUpdate.fAskPrice, 
                                (ulong)stiQuoteUpdate.nAskSize, timestamp);

                            // Ask callbacks run before the stored ask is updated, so a callback
                            // that reads security.Prices.Ask still sees the previous value.
                            _mapAskRequests.AddOrUpdate(security, new List<IMarketUpdateAsk>(), (key, list) => 
                            { 
                                list.Snapshot().ForEach(callback => callback.OnPriceAsk(key, ask)); 
                                return list; 
                            });

                            security.Prices.Ask.Update(stiQuoteUpdate.fAskPrice, ask.Volume, timestamp);
                        }

                        if (stiQuoteUpdate.fBidPrice != 0 && stiQuoteUpdate.nBidSize != 0)
                        {
                            update = true;

                            bid = new PriceVolume(PriceVolume.PriceType.Bid, stiQuoteUpdate.fBidPrice, 
                                (ulong)stiQuoteUpdate.nBidSize, timestamp);

                            // Same order as the ask: bid callbacks first, then the stored bid.
                            _mapBidRequests.AddOrUpdate(security, new List<IMarketUpdateBid>(), (key, list) => 
                            { 
                                list.Snapshot().ForEach(callback => callback.OnPriceBid(key, bid)); 
                                return list; 
                            });

                            security.Prices.Bid.Update(stiQuoteUpdate.fBidPrice, bid.Volume, timestamp);
                        }
                    }
                }

                PriceVolume last = null; 

                // The last trade is handled whatever the phase. It needs its flag plus a nonzero
                // price and size, and it feeds OHLC, Last and VWAP.
                if (stiQuoteUpdate.bLastPrice == 1 && stiQuoteUpdate.fLastPrice != 0 && stiQuoteUpdate.nLastSize != 0)
                {
                    update = true;

                    last = new PriceVolume(PriceVolume.PriceType.Last, stiQuoteUpdate.fLastPrice,
                        (ulong)stiQuoteUpdate.nLastSize, timestamp);

                    _mapLastRequests.AddOrUpdate(security, new List<IMarketUpdateLast>(), (key, list) => 
                    { 
                        list.Snapshot().ForEach(callback => callback.OnPriceLast(key, last)); 
                        return list; 
                    });

                    // OHLC and Last get the same price, volume and timestamp, after the callbacks
                    // have run.
                    security.Prices.OHLC.Update(stiQuoteUpdate.fLastPrice, last.Volume, timestamp);
                    security.Prices.Last.Update(stiQuoteUpdate.fLastPrice, last.Volume, timestamp);
                    security.Prices.VWAP = stiQuoteUpdate.fVwap;
                }

                // The raw event carries the unfiltered fields and their flags, so values skipped
                // above, such as a zero ask size, still appear. The phase passed is the one after
                // any change made above.
                if (OnRawQuoteUpdate != null && update)
                {
                    OnRawQuoteUpdate(timestamp, stiQuoteUpdate.bstrSymbol, security.Phase.ToString(),
                        stiQuoteUpdate.fLastPrice, stiQuoteUpdate.nLastSize, stiQuoteUpdate.bLastPrice == 1,
                        stiQuoteUpdate.fBidPrice, stiQuoteUpdate.nBidSize, stiQuoteUpdate.bBidPrice == 1,
                        stiQuoteUpdate.fAskPrice, stiQuoteUpdate.nAskSize, stiQuoteUpdate.bAskPrice == 1);
                }
            }
            else
            {
                Log.Warn("No request mapped to symbol " + stiQuoteUpdate.bstrSymbol);
            }
        }

        #endregion

        #region IMarketFeedAdaptor

        public string FeedName { get; private set; }
        /// <summary>
        /// Set only by a successful Start and cleared by Stop. Subscribes and unsubscribes check it
        /// to decide whether to register or deregister at once.
        /// </summary>
        public bool IsStarted { get; private set; }

        #endregion

        public QuoteAdaptor(string feedName)
            : base()
        {
            // The adaptor begins stopped, so subscriptions made before Start are only stored.
            this.FeedName = feedName;
            this.IsStarted = false;
        }

        #region IMarketFeedAdaptor

        /// <summary>
        /// Registers every stored symbol with a positive count or a raw subscription, since
        /// Subscribe calls made before start only stored them. Any exception returns false and
        /// leaves IsStarted false.
        /// </summary>
        public override bool Start()
        {
            // A call while already started skips registration and returns true.
            if (!this.IsStarted)
            {
                try
                {
                    // When the base start returns false, nothing is registered and false is
                    // returned.
                    if (base.Start())
                    {
                        // Stored securities are keyed by symbol, so each symbol is registered at
                        // most once here even when several stock objects share it.
                        foreach (var security in this._mapSecurities)
                        {
                            if (this.IsRequested(security.Key) || this.IsRawRequested(security.Key))
                            {
                                RegisterQuote(security.Value);
                            }
                        }

                        // Set only after the loop finishes. An exception from a registration
                        // reaches the catch with IsStarted still false.
                        this.IsStarted = true;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return this.IsStarted;
        }

        public override void Stop()
        {
            if (this.IsStarted)
            {
                // Cleared before base.Stop, so any unsubscribe that checks IsStarted from then on
                // skips deregistration.
                this.IsStarted = false;

                base.Stop();
            }
        }

        public void SubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            // Stays 0 when the callback was already listed, so the added event then reports 0 and
            // nothing is registered.
            var requestCount = 0L;

            // The counter is bumped inside the list delegates. Subscribes and unsubscribes hold
            // the count map's lock, so two of them at once cannot count one callback twice.
            lock (this._mapSecuritiesCount) this._mapBidRequests.AddOrUpdate(stock, key => 
            { 
                // First callback for this stock. The symbol counter is created at 1, or
                // incremented when another callback kind or another stock with this symbol already
                // counted it.
                requestCount = 
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol => 
                    { 
                        var counter = new RequestCounter(); 
                        counter.Increment(); 
                        return counter; 
                    }, 
                    (symbol, value) => 
                    { 
                        value.Increment(); 
                        return value; 
                    }).Count;

                return new List<IMarketUpdateBid>() { callback }; 
            }, 
            (key, list) => 
            { 
                // The same callback added twice is listed and counted once.
                lock (list) if (!list.Contains(callback)) 
                { 
                    list.Add(callback);

                    requestCount = 
                        this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol => 
                        { 
                            var counter = new RequestCounter(); 
                            counter.Increment(); 
                            return counter; 
                        }, 
                        (symbol, value) => 
                        { 
                            value.Increment(); 
                            return value; 
                        }).Count;
                }

                return list; 
            });

            // Raised after the locks are released, once the list and the counter have changed.
            if (this.OnSubscriptionAdded != null)
            {
                this.OnSubscriptionAdded(stock, requestCount);
            }

            // Only the symbol's first callback of any kind registers it. For example, a bid
            // callback makes the count 1 and registers, and a later ask callback on the same
            // symbol makes it 2 and does not register.
            if (requestCount == 1)
            {
                if (this.IsStarted) RegisterQuote(stock);

                // Only StockSecurity and StockListing are stored, a listing through its Security.
                // Other IStock kinds are counted but not stored, and RegisterQuote does nothing
                // for them.
                if (!_mapSecurities.ContainsKey(stock.Symbol))
                {
                    if (stock is StockSecurity)
                        _mapSecurities.TryAdd(stock.Symbol, (StockSecurity)stock);
                    else if (stock is StockListing)
                        _mapSecurities.TryAdd(stock.Symbol, ((StockListing)stock).Security);
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeBid for ask callbacks and shares its symbol counter, so mixing kinds on
        /// one symbol still registers it once.
        /// </summary>
        public void SubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            var requestCount = 0L;

            lock (this._mapSecuritiesCount) this._mapAskRequests.AddOrUpdate(stock, key => 
            {
                requestCount =
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol => 
                    { 
                        var counter = new RequestCounter();
                        counter.Increment();
                        return counter; 
                    }, 
                    (symbol, value) =>
                    {
                        value.Increment();
                        return value; 
                    }).Count;

                return new List<IMarketUpdateAsk>() { callback };

            },
            (key, list) =>
            {
                lock (list) if (!list.Contains(callback))
                {
                    list.Add(callback);

                    requestCount =
                        this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                        {
                            var counter = new RequestCounter();
                            counter.Increment();
                            return counter;
                        },
                        (symbol, value) =>
                        {
                            value.Increment();
                            return value;
                        }).Count;
                }

                return list;

            });

            if (this.OnSubscriptionAdded != null)
            {
                this.OnSubscriptionAdded(stock, requestCount);
            }

            if (requestCount == 1)
            {
                if (this.IsStarted) RegisterQuote(stock);

                if (!_mapSecurities.ContainsKey(stock.Symbol))
                {
                    if (stock is StockSecurity)
                        _mapSecurities.TryAdd(stock.Symbol, (StockSecurity)stock);
                    else if (stock is StockListing)
                        _mapSecurities.TryAdd(stock.Symbol, ((StockListing)stock).Security);
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeBid for last-trade callbacks, which the update handler calls in either
        /// phase.
        /// </summary>
        public void SubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            var requestCount = 0L;

            lock (this._mapSecuritiesCount) this._mapLastRequests.AddOrUpdate(stock, key =>
            {
                requestCount =
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        var counter = new RequestCounter();
                        counter.Increment();
                        return counter;
                    },
                    (symbol, value) =>
                    {
                        value.Increment();
                        return value;
                    }).Count;

                return new List<IMarketUpdateLast>() { callback };
            },
            (key, list) =>
            {
                lock (list) if (!list.Contains(callback))
                {
                    list.Add(callback);

                    requestCount =
                        this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                        {
                            var counter = new RequestCounter();
                            counter.Increment();
                            return counter;
                        },
                        (symbol, value) =>
                        {
                            value.Increment();
                            return value;
                        }).Count;
                }
                
                return list;
            });

            if (this.OnSubscriptionAdded != null)
            {
                this.OnSubscriptionAdded(stock, requestCount);
            }

            if (requestCount == 1)
            {
                if (this.IsStarted) RegisterQuote(stock);

                if (!_mapSecurities.ContainsKey(stock.Symbol))
                {
                    if (stock is StockSecurity)
                        _mapSecurities.TryAdd(stock.Symbol, (StockSecurity)stock);
                    else if (stock is StockListing)
                        _mapSecurities.TryAdd(stock.Symbol, ((StockListing)stock).Security);
                }
            }
        }

        /// <summary>
        /// Mirrors SubscribeBid for phase callbacks, which are called only when the update handler
        /// detects a change between auction and trading.
        /// </summary>
        public void SubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            var requestCount = 0L;

            lock (this._mapSecuritiesCount) this._mapPhaseRequests.AddOrUpdate(stock, key =>
            {
                requestCount =
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        var counter = new RequestCounter();
                        counter.Increment();
                        return counter;
                    },
                    (symbol, value) =>
                    {
                        value.Increment();
                        return value;
                    }).Count;

                return new List<IMarketUpdatePhase>() { callback };
            },
            (key, list) =>
            {
                lock (list) if (!list.Contains(callback))
                {
                    list.Add(callback);

                    requestCount =
                        this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                        {
                            var counter = new RequestCounter();
                            counter.Increment();
                            return counter;
                        },
                        (symbol, value) =>
                        {
                            value.Increment();
                            return value;
                        }).Count;
                }

                return list;
            });

            if (this.OnSubscriptionAdded != null)
            {
                this.OnSubscriptionAdded(stock, requestCount);
            }

            if (requestCount == 1)
            {
                if (this.IsStarted) RegisterQuote(stock);

                if (!_mapSecurities.ContainsKey(stock.Symbol))
                {
                    if (stock is StockSecurity)
                        _mapSecurities.TryAdd(stock.Symbol, (StockSecurity)stock);
                    else if (stock is StockListing)
                        _mapSecurities.TryAdd(stock.Symbol, ((StockListing)stock).Security);
                }
            }
        }

        /// <summary>
        /// Removes the callback if present and decrements the symbol count. Reaching zero
        /// deregisters while started, unless a raw subscription still needs the symbol, and the
        /// security stays stored. Unsubscribing an unknown stock creates an empty list and a zero
        /// counter, and stores the security.
        /// </summary>
        public void UnsubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            lock (this._mapSecuritiesCount) this._mapBidRequests.AddOrUpdate(stock, key =>
            {
                // Reached only when no list exists for this stock. The counter is kept as it is or
                // created at zero, and nothing is decremented or raised.
                this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                {
                    if (key is StockSecurity)
                        _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                    else if (key is StockListing)
                        _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                    return new RequestCounter();
                },
                (symbol, value) =>
                {
                   return value;
                });

                return new List<IMarketUpdateBid>();
            },
            (key, list) =>
            {
                // A callback that is not listed changes nothing and raises no event.
                lock (list) if (list.Contains(callback))
                {
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        if (key is StockSecurity)
                            _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                        else if (key is StockListing)
                            _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                        return new RequestCounter();
                    },
                    (symbol, value) =>
                    {
                        // The decrement runs inside the update delegate, so deregistration and the
                        // removed event happen while the count map and the list are still locked.
                        // OnSubscriptionRemoved handlers run under those locks.
                        var requestCount = value.Decrement();
                        // Zero means no bid, ask, last or phase callback remains for the symbol.
                        // For example, one bid and one ask give 2, and removing the bid leaves 1
                        // and keeps the quote registered.
                        if (requestCount == 0 && this.IsStarted)
                        {
                            DeRegisterQuote(key, false);
                        }

                        if (this.OnSubscriptionRemoved != null)
                            this.OnSubscriptionRemoved(key, requestCount);

                        return value;
                    });

                    // The callback leaves the list after the counter update, still under the list
                    // lock.
                    list.Remove(callback);
                }
                
                return list;
            });
        }

        /// <summary>
        /// Mirrors UnsubscribeBid for ask callbacks and decrements the same shared symbol counter.
        /// </summary>
        public void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            lock (this._mapSecuritiesCount) this._mapAskRequests.AddOrUpdate(stock, key =>
            {
                this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                {
                    if (key is StockSecurity)
                        _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                    else if (key is StockListing)
                        _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                    return new RequestCounter();
                },
                (symbol, value) =>
                {
                    return value;
                });

                return new List<IMarketUpdateAsk>();
            },
            (key, list) =>
            {
                lock (list) if (list.Contains(callback))
                {
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        if (key is StockSecurity)
                            _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                        else if (key is StockListing)
                            _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                        return new RequestCounter();
                    },
                    (symbol, value) =>
                    {
                        var requestCount = value.Decrement();
                        if (requestCount == 0 && this.IsStarted)
                        {
                            DeRegisterQuote(key, false);
                        }

                        if (this.OnSubscriptionRemoved != null)
                            this.OnSubscriptionRemoved(key, requestCount);

                        return value;
                    });

                    list.Remove(callback);
                }

                return list;
            });
        }

        /// <summary>
        /// Mirrors UnsubscribeBid for last-trade callbacks.
        /// </summary>
        public void UnsubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            lock (this._mapSecuritiesCount) this._mapLastRequests.AddOrUpdate(stock, key =>
            {
                this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                {
                    if (key is StockSecurity)
                        _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                    else if (key is StockListing)
                        _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                    return new RequestCounter();
                },
                (symbol, value) =>
                {
                    return value;
                });

                return new List<IMarketUpdateLast>();
            },
            (key, list) =>
            {
                lock (list) if (list.Contains(callback))
                {
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        if (key is StockSecurity)
                            _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                        else if (key is StockListing)
                            _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                        return new RequestCounter();
                    },
                    (symbol, value) =>
                    {
                        var requestCount = value.Decrement();
                        if (requestCount == 0 && this.IsStarted)
                        {
                            DeRegisterQuote(key, false);
                        }

                        if (this.OnSubscriptionRemoved != null)
                            this.OnSubscriptionRemoved(key, requestCount);

                        return value;
                    });

                    list.Remove(callback);
                }

                return list;
            });
        }

        /// <summary>
        /// Mirrors UnsubscribeBid for phase callbacks.
        /// </summary>
        public void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            lock (this._mapSecuritiesCount) this._mapPhaseRequests.AddOrUpdate(stock, key =>
            {
                this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                {
                    if (key is StockSecurity)
                        _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                    else if (key is StockListing)
                        _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                    return new RequestCounter();
                },
                (symbol, value) =>
                {
                    return value;
                });

                return new List<IMarketUpdatePhase>();
            },
            (key, list) =>
            {
                lock (list) if (list.Contains(callback))
                {
                    this._mapSecuritiesCount.AddOrUpdate(key.Symbol, symbol =>
                    {
                        if (key is StockSecurity)
                            _mapSecurities.TryAdd(symbol, (StockSecurity)key);
                        else if (key is StockListing)
                            _mapSecurities.TryAdd(symbol, ((StockListing)key).Security);
                        return new RequestCounter();
                    },
                    (symbol, value) =>
                    {
                        var requestCount = value.Decrement();
                        if (requestCount == 0 && this.IsStarted)
                        {
                            DeRegisterQuote(key, false);
                        }

                        if (this.OnSubscriptionRemoved != null)
                            this.OnSubscriptionRemoved(key, requestCount);

                        return value;
                    });

                    list.Remove(callback);
                }

                return list;
            });
        }

        public void SubscribeRawUpdates(IStock stock)
        {
            var requestCount = 0L;

            // Counted per stock object, without the count lock. The update delegate returns the
            // incremented value, so a second raw subscription of the same stock yields 2.
            requestCount = this._mapRawRequests.AddOrUpdate(stock, key => 1, (key, count) => count = count + 1);

            if (this.OnSubscriptionAdded != null)
            {
                this.OnSubscriptionAdded(stock, requestCount);
            }

            // First raw subscription of this stock. The security is stored before any
            // registration, and the symbol is registered only while started, otherwise Start
            // registers it later.
            if (requestCount == 1)
            {
                if (!_mapSecurities.ContainsKey(stock.Symbol))
                {
                    if (stock is StockSecurity)
                        _mapSecurities.TryAdd(stock.Symbol, (StockSecurity)stock);
                    else if (stock is StockListing)
                        _mapSecurities.TryAdd(stock.Symbol, ((StockListing)stock).Security);
                }

                if (this.IsStarted) RegisterQuote(stock);
            }
        }

        public void UnsubscribeRawUpdates(IStock stock)
        {
            // An unknown stock is added with count 0 and raises no event. Otherwise the count
            // drops by one, and reaching 0 while started deregisters the symbol unless a callback
            // still needs it.
            this._mapRawRequests.AddOrUpdate(stock, key => 0, (key, count) =>
            {
                if ((count = count - 1) == 0 && this.IsStarted)
                {
                    DeRegisterQuote(key, true);
                }

                // Raised inside the update delegate with the new count.
                if (this.OnSubscriptionRemoved != null)
                    this.OnSubscriptionRemoved(key, count);

                return count;
            });
        }

        /// <summary>
        /// Registers by symbol, passing the same "*" argument for StockSecurity and StockListing
        /// alike. Other IStock kinds are not registered.
        /// </summary>
        private void RegisterQuote(IStock stock)
        {
            if (stock is StockSecurity)
            {
                base.RegisterQuote(stock.Symbol, "*");
            }
            else if (stock is StockListing)
            {
                base.RegisterQuote(stock.Symbol, "*");
            }
        }

        /// <summary>
        /// Deregisters by symbol alone, whatever the stock type, unless the other kind of request
        /// still needs the symbol: a raw subscription when the callback count reached zero, a bid,
        /// ask, last or phase callback when a raw count did (raw).
        /// </summary>
        private void DeRegisterQuote(IStock stock, bool raw)
        {
            if (raw ? !this.IsRequested(stock.Symbol) : !this.IsRawRequested(stock.Symbol))
                base.DeRegisterQuote(stock.Symbol, "*");
        }

        /// <summary>
        /// True only when a stored counter is above zero, so the zero counters left by unsubscribes
        /// read as not requested.
        /// </summary>
        private bool IsRequested(string symbol)
        {
            RequestCounter counter;
            return this._mapSecuritiesCount.TryGetValue(symbol, out counter) && counter.Count > 0;
        }

        /// <summary>
        /// Scans every raw entry because entries are keyed by stock object. Any stock with this
        /// symbol and a positive count makes the symbol requested.
        /// </summary>
        private bool IsRawRequested(string symbol)
        {
            return this._mapRawRequests.Any(request => request.Key.Symbol == symbol && request.Value > 0);
        }

        #endregion
    }
}
