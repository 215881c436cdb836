/*
 * Replays a gzip-compressed, newline-delimited Bats PITCH file as a market feed. ProcessFile
 * decompresses the file, splits it into lines and enqueues each line on a BatsPitchClient, which
 * is built with this adaptor as its message handler and hands messages back to ProcessMessage.
 * Subscribe calls register per-stock bid, ask, last and phase callbacks, count them per stock, and
 * put the stock's StockWatch into a symbol map; only symbols in that map get order books and
 * trades applied. ProcessMessage updates those books and sends the results to the callbacks. A
 * finished file ends with a synthetic close price for each stock that has last subscribers.
 */
using Belrarix.Feeds.Finance.Bats.PitchClient;
using Belrarix.Feeds.Finance.Bats.PitchClient.Messages;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Prices;
using Belrarix.Toolbox.Collections;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;

namespace Belrarix.Feeds.Finance.Bats.Adaptors
{
    /// <summary>
    /// Serves both as the feed adaptor that callers subscribe to and as the handler the pitch
    /// client calls with messages. The two roles meet in the symbol and order-reference maps:
    /// subscriptions fill them and ProcessMessage reads them.
    /// </summary>
    public class PitchFileMarketFeedAdaptor : IMarketFeedAdaptor, IBatsMessageHandler
    {
        #region Fields

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Bytes requested from the decompressed stream per read. A line may straddle two reads, so
        /// ProcessFile carries partial text over to the next block.
        /// </summary>
        private const int BUFFERSIZE = 1024;
        /// <summary>
        /// Line separator of the file. Each run of text before it becomes one client message, and a
        /// carriage return just before it stays at the end of that message.
        /// </summary>
        private const char TERMINATOR = '\n';
        /// <summary>
        /// Back-pressure limit. While the client holds more than this many queued messages,
        /// ProcessFile sleeps instead of reading. The queue can still pass the limit by the lines
        /// found in one 1024-byte block.
        /// </summary>
        private const int MAX_QUEUE = 1000;
        /// <summary>
        /// Created once in the constructor and disposed by Stop. Start does not replace it.
        /// </summary>
        private BatsPitchClient _batsPitchClient;
        /// <summary>
        /// Set for the length of one ProcessFile call, so a call made while another is running
        /// returns at once without reading anything.
        /// </summary>
        private bool _isProcessingFile;

        // Map OrderReference -> Book
        private ConcurrentDictionary<string, StockWatch> _mapDepthOrderRef = new ConcurrentDictionary<string, StockWatch>();
        // Map Symbol -> Book
        private ConcurrentDictionary<string, StockWatch> _mapDepthSymbol = new ConcurrentDictionary<string, StockWatch>();
        // Map IStock -> Instances Count; subscribes and unsubscribes hold its lock, so each
        // callback added or removed moves the count once.
        private ConcurrentDictionary<IStock, int> _mapSecuritiesCount = new ConcurrentDictionary<IStock, int>();

        // Market Events
        private ConcurrentDictionary<IStock, List<IMarketUpdateAsk>> _mapAskRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateAsk>>();
        /// <summary>
        /// Per-stock callback lists, one map per kind of update. A list is created by the first
        /// subscribe or unsubscribe for a stock and is never removed from its map in this class,
        /// only emptied.
        /// </summary>
        private ConcurrentDictionary<IStock, List<IMarketUpdateBid>> _mapBidRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateBid>>();
        /// <summary>
        /// The keys of this map are also the stocks that SendClosePrices considers at the end of a
        /// file.
        /// </summary>
        private ConcurrentDictionary<IStock, List<IMarketUpdateLast>> _mapLastRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateLast>>();
        /// <summary>
        /// Phase callbacks are stored and counted, but ProcessMessage sends them nothing.
        /// InitialiseStocks sets the phase on the stock objects directly.
        /// </summary>
        private ConcurrentDictionary<IStock, List<IMarketUpdatePhase>> _mapPhaseRequests = new ConcurrentDictionary<IStock, List<IMarketUpdatePhase>>();

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PitchFileMarketFeedAdaptor()
        {
            // Passing this makes the adaptor the client's handler, so the client's results come
            // back through ProcessMessage and MessageFailure.
            _batsPitchClient = new BatsPitchClient(this);
            _isProcessingFile = false;
        }


        #endregion
        #region Properties

        #region IMarketFeedAdaptor

        /// <summary>
        /// OnSubscriptionAdded
        /// </summary>
        public event Action<IStock, long> OnSubscriptionAdded;
        /// <summary>
        /// OnSubscriptionRemoved
        /// </summary>
        public event Action<IStock, long> OnSubscriptionRemoved;
        /// <summary>
        /// OnMarketFeedShutdown
        /// </summary>
        public event Action OnMarketFeedShutdown;

        /// <summary>
        /// FeedName
        /// </summary>
        public string FeedName { get { return "Bats PITCH File Adaptor"; } }

        /// <summary>
        /// Read by ProcessFile on every loop pass. Clearing it through Stop or the setter ends both
        /// the read loop and the final drain wait.
        /// </summary>
        bool _isStarted = false;
        /// <summary>
        /// IsStarted
        /// </summary>
        public bool IsStarted { get { return _isStarted; } set { _isStarted = value; } }

        #endregion

        #endregion


        #region Events

        #endregion
        #region Event Handlers

        #endregion
        #region Methods

        #region Private Methods

        #endregion
        #region Public Methods

        #region IMarketFeedAdaptor

        /// <summary>
        /// Start
        /// </summary>
        public bool Start()
        {
            // Only raises the flag that ProcessFile checks. A file processed before Start reads no
            // lines, because the loop condition fails at once, but it still resets the stocks and
            // sends close prices.
            IsStarted = true;
            return true;
        }

        /// <summary>
        /// Stop
        /// </summary>
        public void Stop()
        {
            IsStarted = false;
            // The read loop and the drain wait in ProcessFile see the cleared flag on their next
            // pass and stop.
            _batsPitchClient.Dispose();
        }

        #region FileSimulator

        /// <summary>
        /// ProcessFile
        /// </summary>
        public void ProcessFile(FileInfo file)
        {
            // A second caller arriving while a file is in progress skips all the work, including
            // the reset and the close prices.
            if (!_isProcessingFile)
            {
                _isProcessingFile = true;
                try
                {
                    // Stocks are reset before any line is read, so prices left from a previous
                    // file are not the starting values for this replay.
                    InitialiseStocks();

                    // Read from file and send it to the client.
                    byte[] buffer = new byte[BUFFERSIZE];
                    // Each block is decoded on its own. This matches the byte count because ASCII
                    // maps one byte to one character.
                    ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                    // Holds decoded text not yet ended by a terminator, carried across reads.
                    string input = string.Empty;

                    // The file is always read as gzip, so an uncompressed file makes the
                    // decompression read throw.
                    using (FileStream stream = file.OpenRead())
                    using (GZipStream decompressionStream = new GZipStream(stream, CompressionMode.Decompress))
                    {
                        // CanRead stays true while the stream is open. In practice the loop ends
                        // through the zero-byte break below or through IsStarted turning false.
                        while (IsStarted && decompressionStream.CanRead)
                        {
                            // The back-pressure check comes before each read. While the client is
                            // behind, no bytes are read and no lines are added.
                            if (_batsPitchClient.Count > MAX_QUEUE)
                            {
                                Thread.Sleep(100);
                            }
                            else
                            {
                                // Read may return fewer than BUFFERSIZE bytes even in mid-file, so
                                // only numBytes are decoded.
                                int numBytes = decompressionStream.Read(buffer, 0, BUFFERSIZE);
                                if (numBytes > 0)
                                {
                                    input += encoding.GetString(buffer, 0, numBytes);

                                    // Scan for terminating chars.
                                    int termPos = input.IndexOf(TERMINATOR);

                                    // Splits every complete line in the buffered text into one
                                    // client message; an empty line is one too, and fails to parse.
                                    while (termPos >= 0)
                                    {
                                        // For example, with input "A1\nB2\nC" the loop enqueues
                                        // "A1" and then "B2", and leaves "C" in input to be joined
                                        // with the next block.
                                        _batsPitchClient.EnqueueMessage(input.Substring(0, termPos));
                                        // Removing termPos + 1 characters also drops the
                                        // terminator, so the next IndexOf finds the following
                                        // line.
                                        input = input.Remove(0, termPos + 1);
                                        termPos = input.IndexOf(TERMINATOR);
                                    }
                                }
                                else
                                {
                                    // A zero-byte read means the decompressed stream is finished;
                                    // text left after the last terminator is the last message.
                                    if (input.Length > 0)
                                    {
                                        // When the file ends with a terminator, input is empty
                                        // here and nothing extra is sent.
                                        _batsPitchClient.EnqueueMessage(input);
                                    }
                                    // This break is the normal exit from the read loop when the
                                    // file is read to its end.
                                    break;
                                }
                            }
                        }
                    }
                    // The close waits until the client has handled every line, unless Stop ends it.
                    while (IsStarted && _batsPitchClient.Count > 0)
                    {
                        // Polls every 10 ms. This relies on the client consuming its queue while
                        // this thread sleeps, since nothing here lowers Count.
                        Thread.Sleep(10);
                    }
                    // Close prices are sent whether the drain finished or Stop cut it short.
                    SendClosePrices();
                }
                finally
                {
                    // Reset in finally, so an exception from reading or enqueueing does not block
                    // later ProcessFile calls.
                    _isProcessingFile = false;
                }
            }
        }

        /// <summary>
        /// SendClosePrices
        /// </summary>
        private void SendClosePrices()
        {
            // The cut-off time of day, named EOD, is also used as the synthetic close timestamp.
            TimeSpan EOD = new TimeSpan(16, 29, 59);
            // Only stocks with a list in the last map are considered. Of those, only stocks whose
            // last timestamp has a time of day before 16:29:59 are kept, so a last stamped
            // 16:29:59 or later is skipped.
            foreach (var stock in _mapLastRequests.Keys.Where(a => a.Prices.Last.TimeStamp.TimeOfDay < EOD))
            {
                List<IMarketUpdateLast> callbacks;
                // The lookup is repeated because Where yields only keys. Entries are never removed
                // from this map here, so a list is found, though it may be empty.
                if (_mapLastRequests.TryGetValue(stock, out callbacks))
                {
                    var last = stock.Prices.Last;
                    // For example, a last stamped 15:42:10 on some day becomes that same day at
                    // 16:29:59; its price and volume are left as they were.
                    last.TimeStamp = last.TimeStamp.Date + EOD;
                    // Listeners get the value read from stock.Prices.Last, with its timestamp set
                    // as above.
                    callbacks.Snapshot().ForEach(callback => callback.OnPriceLast(stock, last));
                }
            }
        }

        /// <summary>
        /// InitialiseStocks
        /// </summary>
        private void InitialiseStocks()
        {
            // Resets each StockWatch reachable by symbol, which means each stock that has been
            // subscribed or unsubscribed at least once.
            _mapDepthSymbol.Values.ToList().ForEach(stockWatch =>
            {
                stockWatch.Bid.Price = 0;
                stockWatch.Bid.Volume = 0;
                stockWatch.Ask.Price = 0;
                stockWatch.Ask.Volume = 0;
                stockWatch.Last.Price = 0;
                stockWatch.Last.Volume = 0;
                stockWatch.OHLC.Open = 0;
                stockWatch.OHLC.Close = 0;
                stockWatch.OHLC.High = 0;
                stockWatch.OHLC.Low = 0;
                stockWatch.OHLC.Volume = 0;
                // Only prices, volumes, OHLC fields and VWAP are zeroed here. Timestamps, Depth
                // and the order-reference map are left as they are.
                stockWatch.VWAP = 0;
            });
            // Every counted stock is set to the open phase before the replay, including stocks
            // whose count has dropped to zero, because count entries are never removed.
            _mapSecuritiesCount.Keys.ToList().ForEach(stock => stock.Phase = Phase.Open);
        }
        #endregion
        #region IBatsMessageHandler

        /// <summary>
        /// ProcessMessage
        /// </summary>
        public void ProcessMessage(IMessage message)
        {
            // Messages are dispatched by runtime type. Any type other than these four is ignored.
            if (message is OrderAdd)
            {
                var orderAdd = (OrderAdd)message;
                StockWatch stockWatch;
                // Adds are applied only for symbols in the symbol map. Orders on other symbols
                // never get an order-reference entry, so their later executions and cancels are
                // dropped too.
                if (_mapDepthSymbol.TryGetValue(orderAdd.Symbol, out stockWatch))
                {
                    // The reference is recorded before the depth call, whatever that call returns,
                    // so later executions and cancels can find this book. TryAdd keeps an existing
                    // entry with the same reference.
                    _mapDepthOrderRef.TryAdd(orderAdd.OrderReference, stockWatch);
                    PriceVolume best;
                    // When the depth call returns true, best is sent to the bid or ask listeners
                    // of the book's stock, chosen by its Type. When it returns false, nothing is
                    // published.
                    if (stockWatch.Depth.OrderAdd(orderAdd.OrderReference, orderAdd.IsBuy, orderAdd.Price, orderAdd.Shares, orderAdd.TimeStamp, out best))
                    {
                        // Any Type other than Bid goes to ask listeners.
                        if (best.Type == PriceVolume.PriceType.Bid)
                        {
                            List<IMarketUpdateBid> callbacks;
                            if (_mapBidRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceBid(stockWatch.Stock, best));
                            }
                        }
                        else
                        {
                            List<IMarketUpdateAsk> callbacks;
                            if (_mapAskRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceAsk(stockWatch.Stock, best));
                            }
                        }
                    }
                }
            }
            else if (message is OrderExecution)
            {
                var orderExecution = (OrderExecution)message;
                StockWatch stockWatch;
                // Executions are matched to a book only through the reference that OrderAdd
                // stored, never by symbol.
                if (_mapDepthOrderRef.TryGetValue(orderExecution.OrderReference, out stockWatch))
                {
                    PriceVolume best;
                    PriceVolume last;
                    bool orderEnded;
                    // Best and last are reported independently: best only when the call returns
                    // true, and last whenever the call leaves it non-null.
                    if (stockWatch.Depth.OrderExecution(orderExecution.OrderReference, orderExecution.ExecutedShares, orderExecution.TimeStamp, out last, out best, out orderEnded))
                    {
                        if (best.Type == PriceVolume.PriceType.Bid)
                        {
                            List<IMarketUpdateBid> callbacks;
                            if (_mapBidRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceBid(stockWatch.Stock, best));
                            }
                        }
                        else
                        {
                            List<IMarketUpdateAsk> callbacks;
                            if (_mapAskRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceAsk(stockWatch.Stock, best));
                            }
                        }
                    }

                    // Last listeners therefore hear about executions through Depth, as well as
                    // Trade messages handled below.
                    if (last != null)
                    {
                        List<IMarketUpdateLast> callbacks;
                        if (_mapLastRequests.TryGetValue(stockWatch.Stock, out callbacks))
                        {
                            callbacks.Snapshot().ForEach(callback => callback.OnPriceLast(stockWatch.Stock, last));
                        }
                    }

                    // Once Depth reports the order ended, its reference is removed. A later
                    // message with the same reference then finds no book and is ignored.
                    if (orderEnded)
                    {
                        _mapDepthOrderRef.TryRemove(orderExecution.OrderReference, out stockWatch);
                    }
                }
            }
            else if (message is OrderCancel)
            {
                var orderCancel = (OrderCancel)message;
                StockWatch stockWatch;
                // Cancels follow the execution path, but they produce no last price.
                if (_mapDepthOrderRef.TryGetValue(orderCancel.OrderReference, out stockWatch))
                {
                    PriceVolume best;
                    bool orderEnded;
                    if (stockWatch.Depth.OrderCancel(orderCancel.OrderReference, orderCancel.CanceledShares, orderCancel.TimeStamp, out best, out orderEnded))
                    {
                        if (best.Type == PriceVolume.PriceType.Bid)
                        {
                            List<IMarketUpdateBid> callbacks;
                            if (_mapBidRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceBid(stockWatch.Stock, best));
                            }
                        }
                        else
                        {
                            List<IMarketUpdateAsk> callbacks;
                            if (_mapAskRequests.TryGetValue(stockWatch.Stock, out callbacks))
                            {
                                callbacks.Snapshot().ForEach(callback => callback.OnPriceAsk(stockWatch.Stock, best));
                            }
                        }
                    }

                    if (orderEnded)
                    {
                        _mapDepthOrderRef.TryRemove(orderCancel.OrderReference, out stockWatch);
                    }
                }
            }
            else if (message is Trade)
            {
                var trade = (Trade)message;
                StockWatch stockWatch;
                // Trades are matched by symbol and bypass Depth, overwriting the book's Last
                // directly before it is published.
                if (_mapDepthSymbol.TryGetValue(trade.Symbol, out stockWatch))
                {
                    stockWatch.Last.Price = trade.Price;
                    stockWatch.Last.Volume = trade.Shares;
                    stockWatch.Last.TimeStamp = trade.TimeStamp;

                    List<IMarketUpdateLast> callbacks;
                    if (_mapLastRequests.TryGetValue(stockWatch.Stock, out callbacks))
                    {
                        callbacks.Snapshot().ForEach(callback => callback.OnPriceLast(stockWatch.Stock, stockWatch.Last));
                    }
                }
            }
        }

        /// <summary>
        /// MessageFailure
        /// </summary>
        public void MessageFailure(IMessage message)
        {
            // Only logs the message. No book, count or subscription state changes here.
            Log.Error("MessageFailure {0}", message);
        }

        /// <summary>
        /// SubscribeBid
        /// </summary>
        public void SubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            // Stays 0 when the same callback is already in the list, so OnSubscriptionAdded then
            // reports 0 rather than the stock's count.
            int requestCount = 0;
            // The list change, the nested count update and the symbol registration all run under
            // the count map's lock. For example, a first bid subscribe on a stock makes its count
            // 1. A later last subscribe with another callback on the same stock makes it 2,
            // because the count spans all four kinds.
            lock (_mapSecuritiesCount) _mapBidRequests.AddOrUpdate(stock,
                        security =>
                        {
                            requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    // The first callback of any kind for a stock registers its
                                    // symbol, with the stock's Prices as the book that
                                    // ProcessMessage will update.
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 1;
                                },
                                (key, count) => count + 1
                            );
                            return new List<IMarketUpdateBid>() { callback };
                        },
                        (security, list) =>
                        {
                            // A callback already present is not added again and does not move the
                            // count.
                            lock (list) if (!list.Contains(callback))
                            {
                                requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                    key =>
                                    {
                                        _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                        return 1;
                                    },
                                    (key, count) => count + 1);
                                list.Add(callback);
                            }
                            return list;
                        });

            // Raised after the lock is released, with the count captured inside it.
            if (OnSubscriptionAdded != null)
            {
                OnSubscriptionAdded(stock, requestCount);
            }
        }

        /// <summary>
        /// SubscribeAsk
        /// </summary>
        public void SubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            // Same steps as SubscribeBid, applied to the ask list. The count it reports is shared
            // with the other three kinds.
            int requestCount = 0;
            lock (_mapSecuritiesCount) _mapAskRequests.AddOrUpdate(stock,
                        security =>
                        {
                            requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 1;
                                },
                                (key, count) => count + 1
                            );
                            return new List<IMarketUpdateAsk>() { callback };
                        },
                        (security, list) =>
                        {
                            lock (list) if (!list.Contains(callback))
                            {
                                requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                    key =>
                                    {
                                        _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                        return 1;
                                    },
                                    (key, count) => count + 1);
                                list.Add(callback);
                            }
                            return list;
                        });

            if (OnSubscriptionAdded != null)
            {
                OnSubscriptionAdded(stock, requestCount);
            }
        }

        /// <summary>
        /// SubscribeLast
        /// </summary>
        public void SubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            // Same steps as SubscribeBid, applied to the last list. Stocks entered here also
            // become candidates for SendClosePrices.
            int requestCount = 0;
            lock (_mapSecuritiesCount) _mapLastRequests.AddOrUpdate(stock,
                        security =>
                        {
                            requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 1;
                                },
                                (key, count) => count + 1
                            );
                            return new List<IMarketUpdateLast>() { callback };
                        },
                        (security, list) =>
                        {
                            lock (list) if (!list.Contains(callback))
                            {
                                requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                    key =>
                                    {
                                        _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                        return 1;
                                    },
                                    (key, count) => count + 1);
                                list.Add(callback);
                            }
                            return list;
                        });

            if (OnSubscriptionAdded != null)
            {
                OnSubscriptionAdded(stock, requestCount);
            }
        }

        /// <summary>
        /// SubscribePhase
        /// </summary>
        public void SubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            // Same steps as SubscribeBid, applied to the phase list. Phase callbacks still raise
            // the stock's count and register its book.
            int requestCount = 0;
            lock (_mapSecuritiesCount) _mapPhaseRequests.AddOrUpdate(stock,
                        security =>
                        {
                            requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 1;
                                },
                                (key, count) => count + 1
                            );
                            return new List<IMarketUpdatePhase>() { callback };
                        },
                        (security, list) =>
                        {
                            lock (list) if (!list.Contains(callback))
                            {
                                requestCount = _mapSecuritiesCount.AddOrUpdate(security,
                                    key =>
                                    {
                                        _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                        return 1;
                                    },
                                    (key, count) => count + 1);
                                list.Add(callback);
                            }
                            return list;
                        });

            if (OnSubscriptionAdded != null)
            {
                OnSubscriptionAdded(stock, requestCount);
            }
        }

        /// <summary>
        /// UnsubscribeBid
        /// </summary>
        public void UnsubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            // Runs under the same lock as subscribe. With no list for the stock yet, it stores an
            // empty list, makes sure a count entry exists (0 if new, otherwise unchanged) and
            // registers the symbol, so the stock's book is tracked from then on. No event is
            // raised in that case.
            lock (_mapSecuritiesCount) _mapBidRequests.AddOrUpdate(stock,
                    security =>
                    {
                        _mapSecuritiesCount.AddOrUpdate(security,
                            key =>
                            {
                                _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                return 0;
                            },
                            (key, count) => { return count; }
                        );
                        return new List<IMarketUpdateBid>();
                    },
                    (security, list) =>
                    {
                        // Only a callback present in the list lowers the count. An unknown
                        // callback leaves all state and events as they were.
                        lock (list) if (list.Contains(callback))
                        {
                            _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 0;
                                },
                                (key, count) =>
                                {
                                    // For example, a stock with one bid and one last callback has
                                    // count 2. Removing the bid callback makes it 1 and raises
                                    // OnSubscriptionRemoved with 1. At 0, the count entry and the
                                    // symbol's book stay in their maps.
                                    count--;
                                    // Raised inside the count update, so handlers run while the
                                    // count map's lock is held.
                                    if (OnSubscriptionRemoved != null)
                                    {
                                        OnSubscriptionRemoved(key, count);
                                    }
                                    return count;
                                });
                            // The callback leaves the list after the count has changed, and both
                            // steps happen under the lock.
                            list.Remove(callback);
                        }
                        return list;
                    });
        }

        /// <summary>
        /// UnsubscribeAsk
        /// </summary>
        public void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            // Same rules as UnsubscribeBid, applied to the ask list. The count lowered here is
            // shared with the other kinds.
            lock (_mapSecuritiesCount) _mapAskRequests.AddOrUpdate(stock,
                    security =>
                    {
                        _mapSecuritiesCount.AddOrUpdate(security,
                            key =>
                            {
                                _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                return 0;
                            },
                            (key, count) => { return count; }
                        );
                        return new List<IMarketUpdateAsk>();
                    },
                    (security, list) =>
                    {
                        lock (list) if (list.Contains(callback))
                        {
                            _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 0;
                                },
                                (key, count) =>
                                {
                                    count--;
                                    if (OnSubscriptionRemoved != null)
                                    {
                                        OnSubscriptionRemoved(key, count);
                                    }
                                    return count;
                                });
                            list.Remove(callback);
                        }
                        return list;
                    });
        }

        /// <summary>
        /// UnsubscribeLast
        /// </summary>
        public void UnsubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            // Same rules as UnsubscribeBid, for the last list.
            lock (_mapSecuritiesCount) _mapLastRequests.AddOrUpdate(stock,
                    security =>
                    {
                        _mapSecuritiesCount.AddOrUpdate(security,
                            key =>
                            {
                                _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                return 0;
                            },
                            (key, count) => { return count; }
                        );
                        return new List<IMarketUpdateLast>();
                    },
                    (security, list) =>
                    {
                        lock (list) if (list.Contains(callback))
                        {
                            _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 0;
                                },
                                (key, count) =>
                                {
                                    count--;
                                    if (OnSubscriptionRemoved != null)
                                    {
                                        OnSubscriptionRemoved(key, count);
                                    }
                                    return count;
                                });
                            list.Remove(callback);
                        }
                        return list;
                    });
        }

        /// <summary>
        /// UnsubscribePhase
        /// </summary>
        public void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            // Same rules as UnsubscribeBid, applied to the phase list. Removing a phase callback
            // lowers the shared count and raises the same event.
            lock (_mapSecuritiesCount) _mapPhaseRequests.AddOrUpdate(stock,
                    security =>
                    {
                        _mapSecuritiesCount.AddOrUpdate(security,
                            key =>
                            {
                                _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                return 0;
                            },
                            (key, count) => { return count; }
                        );
                        return new List<IMarketUpdatePhase>();
                    },
                    (security, list) =>
                    {
                        lock (list) if (list.Contains(callback))
                        {
                            _mapSecuritiesCount.AddOrUpdate(security,
                                key =>
                                {
                                    _mapDepthSymbol.TryAdd(key.Symbol, key.Prices);
                                    return 0;
                                },
                                (key, count) =>
                                {
                                    count--;
                                    if (OnSubscriptionRemoved != null)
                                    {
                                        OnSubscriptionRemoved(key, count);
                                    }
                                    return count;
                                });
                            list.Remove(callback);
                        }
                        return list;
                    });
        }

        #endregion

        #endregion
        #endregion
        #endregion
    }
}
