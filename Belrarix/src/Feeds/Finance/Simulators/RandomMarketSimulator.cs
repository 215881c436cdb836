using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Toolbox.Collections;
using System.Threading;

namespace Belrarix.Feeds.Finance.Simulators
{
    /// <summary>
    /// Keeps one subscription count per stock, shared by bid, ask, last and phase. A callback that
    /// subscribes to both bid and ask on one stock adds 2 to that stock's count.
    /// </summary>
    public class RandomMarketSimulator : IMarketFeedAdaptor
    {
        /// <summary>
        /// Stock to number of distinct (kind, callback) pairs registered. The count rises only when
        /// a callback is added to a list, and falls only when one is removed from a list.
        /// Subscribes and unsubscribes hold its lock, so two at once cannot count one callback
        /// twice.
        /// </summary>
        private ConcurrentDictionary<IStock, int> _mapSecuritiesCount = new ConcurrentDictionary<IStock, int>();
        /// <summary>
        /// Each of these four maps holds a separate callback list per stock. A callback appears in
        /// a given list at most once, because the subscribe methods check Contains before adding.
        /// </summary>
        private ConcurrentDictionary<IStock, List<IMarketUpdateAsk>> _mapAskRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateAsk>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdateBid>> _mapBidRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateBid>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdateLast>> _mapLastRequests = new ConcurrentDictionary<IStock, List<IMarketUpdateLast>>();
        private ConcurrentDictionary<IStock, List<IMarketUpdatePhase>> _mapPhaseRequests = new ConcurrentDictionary<IStock, List<IMarketUpdatePhase>>();

        /// Simulator Price Decimal Progression
        private static readonly decimal DEFAULT_TICK = 0.05m;
        /// Milliseconds between price updates
        private const int PERIOD = 1000;

        private Timer _timer;
        private Random _random;

        /// <summary>
        /// Adaptor Name
        /// </summary>
        public string FeedName
        {
            get { return "MarketSimulator"; }
        }

        /// <summary>
        /// Signal Adaptor Has Been Started
        /// </summary>
        public bool IsStarted { get; set; }

        /// <summary>
        /// Signal When Adaptor Security Count Changes
        /// </summary>
        public event Action<IStock, long> OnSubscriptionAdded;

        /// <summary>
        /// Signal when adaptor security count changes
        /// </summary>
        public event Action<IStock, long> OnSubscriptionRemoved;

        /// <summary>
        /// Signal if the adaptor has been shutdown
        /// </summary>
        public event Action OnMarketFeedShutdown;

        /// <summary>
        /// Start Simulator
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            // The single-argument Timer constructor creates a timer that does not fire until
            // Change is called on it.
            _timer = new Timer(new TimerCallback(SendPrice));
            // InitialisePrices needs this generator, so it must not be called before Start.
            _random = new Random();
            IsStarted = true;
            _timer.Change(0, PERIOD);

            // Start returns true on every call.
            return true;
        }

        /// <summary>
        /// Stop Simulation
        /// </summary>
        public void Stop()
        {
            IsStarted = false;
            // Waits for a SendPrice already running, so no price is sent once Stop returns.
            using (var stopped = new ManualResetEvent(false))
            {
                if (_timer.Dispose(stopped))
                {
                    stopped.WaitOne();
                }
            }
        }

        /// <summary>
        /// Send Price Update
        /// </summary>
        /// <param name="state"></param>
        private void SendPrice(object state)
        {
            foreach (var stock in _mapSecuritiesCount.Where(pair => pair.Value > 0).Select(pair => pair.Key))
            {
                // A stock without a price yet, or too low to move down, starts from a new one.
                if ((decimal)stock.Prices.Last.Price <= DEFAULT_TICK)
                {
                    InitialisePrices(stock);
                }
                // The last price moves one tick up or down; bid and ask sit one tick either side.
                var last = (decimal)stock.Prices.Last.Price + (_random.Next(2) == 0 ? -DEFAULT_TICK : DEFAULT_TICK);
                var now = DateTime.Now;
                stock.Prices.Last.Update((double)last, stock.Prices.Last.Volume, now);
                stock.Prices.Bid.Update((double)(last - DEFAULT_TICK), stock.Prices.Bid.Volume, now);
                stock.Prices.Ask.Update((double)(last + DEFAULT_TICK), stock.Prices.Ask.Volume, now);

                List<IMarketUpdateBid> bids;
                if (_mapBidRequests.TryGetValue(stock, out bids))
                {
                    bids.Snapshot().ForEach(callback => callback.OnPriceBid(stock, stock.Prices.Bid));
                }
                List<IMarketUpdateAsk> asks;
                if (_mapAskRequests.TryGetValue(stock, out asks))
                {
                    asks.Snapshot().ForEach(callback => callback.OnPriceAsk(stock, stock.Prices.Ask));
                }
                List<IMarketUpdateLast> lasts;
                if (_mapLastRequests.TryGetValue(stock, out lasts))
                {
                    lasts.Snapshot().ForEach(callback => callback.OnPriceLast(stock, stock.Prices.Last));
                }
            }
        }

        /// <summary>
        /// Initialise Price
        /// </summary>
        /// <param name="stock"></param>
        private void InitialisePrices(IStock stock)
        {
            //Initialise prices:
            var initial = _random.Next(100, 1000000) / 100.0;
            // Next(100, 1000000) yields 100..999999 cents, so the price runs from 1.00 to 9999.99.
            // For example, 123456 gives 1234.56.
            stock.Prices.Last.Price = initial;
        }

        /// <summary>
        /// Subscribe bid
        /// </summary>
        public void SubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapBidRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate(IStock security)
            {
                //Update the count, should only be: '1':
                _mapSecuritiesCount.AddOrUpdate(stock, 
                    delegate(IStock symbol)
                    {
                        // This is the first subscription of any kind for this stock.
                        return 1;
                    },
                    delegate(IStock symbol, int count)
                    {
                        // The stock already has other kinds of subscription, so that shared count
                        // goes up by one.
                        return count + 1;
                    });

                //Create the list
                return new List<IMarketUpdateBid>() { callback };
            },

            //If it exists:
            delegate (IStock key, List<IMarketUpdateBid> list)
            {
                // Re-subscribing the same callback leaves both the list and the count unchanged.
                lock (list) if (!list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate (IStock symbol)
                    {
                        return 1;
                    },
                    delegate (IStock symbol, int count)
                    {
                        return count + 1;
                    });

                    // The list is changed in place inside the update delegate, and that same list
                    // instance is returned as the stored value.
                    list.Add(callback);
                }
                // Returning the same list keeps the map entry pointing at the one list that holds
                // every callback.
                return list;
            });
        }

        /// <summary>
        /// Subscribe Ask
        /// </summary>
        public void SubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapAskRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate(IStock security)
            {
                //Update the count, should only be: '1':
                _mapSecuritiesCount.AddOrUpdate(stock, 
                    delegate(IStock symbol)
                    {
                        return 1;
                    },
                    delegate(IStock symbol, int count)
                    {
                        return count + 1;
                    });

                //Return the list
                return new List<IMarketUpdateAsk>() { callback };
            },

            //If it exists:
            delegate (IStock key, List<IMarketUpdateAsk> list)
            {
                // Same duplicate guard as the bid path. Only new callbacks raise the count.
                lock (list) if (!list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate (IStock symbol)
                    {
                        return 1;
                    },
                    delegate (IStock symbol, int count)
                    {
                        return count + 1;
                    });

                    // This adds to the list already stored for the stock.
                    list.Add(callback);
                }
                return list;
            });
        }

        /// <summary>
        /// Subscribe Last Price 
        /// </summary>
        public void SubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapLastRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate(IStock security)
            {         
                //Update the count, should only be: '1':
                _mapSecuritiesCount.AddOrUpdate(stock, 
                    delegate(IStock symbol)
                    {
                        return 1;
                    },
                    delegate(IStock symbol, int count)
                    {
                        return count + 1;
                    });

                //Return the updated list:
                return new List<IMarketUpdateLast>() { callback };
            },

            //If it exists:
            delegate (IStock key, List<IMarketUpdateLast> list)
            {
                // A callback already in the list does not add to the count again.
                lock (list) if (!list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate (IStock symbol)
                    {
                        return 1;
                    },
                    delegate (IStock symbol, int count)
                    {
                        return count + 1;
                    });

                    // This adds to the list already stored for the stock.
                    list.Add(callback);
                }
                return list;
            });
        }

        /// <summary>
        /// Subscribe Phase
        /// </summary>
        public void SubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapPhaseRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate(IStock security)
            {
                //Update the count, should only be: '1':
                _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate(IStock symbol)
                    {
                        return 1;
                    },
                    delegate(IStock symbol, int count)
                    {
                        return count + 1;
                    });

                //Return the update list:
                return new List<IMarketUpdatePhase>() { callback };
            },

            //If it exists:
            delegate (IStock key, List<IMarketUpdatePhase> list)
            {
                // A duplicate phase callback changes nothing.
                lock (list) if (!list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate (IStock symbol)
                    {
                        return 1;
                    },
                    delegate (IStock symbol, int count)
                    {
                        return count + 1;
                    });

                    // This adds to the list already stored for the stock.
                    list.Add(callback);
                }
                return list;
            });

        }

        /// <summary>
        /// Unsubscribe Bid
        /// </summary>
        public void UnsubscribeBid(IStock stock, IMarketUpdateBid callback)
        {
            // Unsubscribing from a stock that has no bid list still creates an empty list for it.
            // After that the stock is present in the map.
            lock (_mapSecuritiesCount) _mapBidRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate (IStock security)
            {
                //Update the count:
                _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate(IStock symbol)
                    {
                        // A stock never counted before gets a count of 0 rather than a negative
                        // value.
                        return 0;
                    },
                    delegate(IStock symbol, int count)
                    {
                        // An existing count from other subscription kinds is left as it is,
                        // because nothing was removed.
                        return count;
                    });

                //Return an empty list
                return new List<IMarketUpdateBid>();
            },

            //If it does already exist:
            delegate (IStock security, List<IMarketUpdateBid> list)
            {
                // The count is decremented only when the callback was really registered, so
                // unknown callbacks cannot push it down.
                lock (list) if (list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                        delegate(IStock symbol)
                        {
                            return 0;
                        },
                        delegate(IStock symbol, int count)
                        {
                            // One fewer subscription. The stock's entry stays in the count map
                            // even when this reaches 0.
                            return count = count - 1;
                        });

                    // The list stays in the map after it becomes empty, so later subscriptions
                    // reuse it.
                    list.Remove(callback);
                }

                return list;
            });
        }

        /// <summary>
        /// Unsubscribe Ask
        /// </summary>
        public void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback)
        {
            // As with bid, an unknown stock gets an empty ask list and a count of at least 0.
            lock (_mapSecuritiesCount) _mapAskRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate (IStock security)
            {
                _mapSecuritiesCount.AddOrUpdate(stock, 
                    delegate(IStock symbol)
                    {
                        // A stock never counted before starts at 0 here.
                        return 0;
                    },
                    delegate(IStock symbol, int count)
                    {
                        // Nothing was removed, so any existing count is kept.
                        return count;
                    });
               
                //Return an empty list
                return new List<IMarketUpdateAsk>();
            },

            //If it does already exist:
            delegate (IStock security, List<IMarketUpdateAsk> list)
            {
                // The count is decremented only for a callback that is actually in the list.
                lock (list) if (list.Contains(callback))
                {
                    _mapSecuritiesCount.AddOrUpdate(stock,
                        delegate(IStock symbol)
                        {
                            return 0;
                        },
                        delegate(IStock symbol, int count)
                        {
                            // The shared count drops by one when a callback is removed.
                            return count = count - 1;
                        });

                    // The emptied list is kept for reuse.
                    list.Remove(callback);
                }

                return list;
            });
        }

        /// <summary>
        /// Unsubscribe Last
        /// </summary>
        public void UnsubscribeLast(IStock stock, IMarketUpdateLast callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapLastRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate(IStock security)
            {
                _mapSecuritiesCount.AddOrUpdate(stock,
                        delegate(IStock symbol)
                        {
                            // A stock seen for the first time is recorded with a count of 0.
                            return 0;
                        },
                        delegate(IStock symbol, int count)
                        {
                            // The existing count is unchanged because no callback was removed.
                            return count;
                        });

                //We don't have to remove anything:
                return new List<IMarketUpdateLast>();
            },

                //If it does exist:
            delegate (IStock security, List<IMarketUpdateLast> list)
            {
                // The count is decremented only when this callback was registered for
                // last-price updates.
                lock (list) if (list.Contains(callback))
                {
                    //Update the count:
                    _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate (IStock symbol)
                    {
                        return 0;
                    },
                    delegate (IStock symbol, int count)
                    {
                        // This removes one subscription from the count shared across all
                        // kinds.
                        return count = count - 1;
                    });

                    // The list entry remains even after it becomes empty.
                    list.Remove(callback);
                }

                return list;
            });
        }

        /// <summary>
        /// Unsubscribe Phase
        /// </summary>
        public void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback)
        {
            //Add or update the lists:
            lock (_mapSecuritiesCount) _mapPhaseRequests.AddOrUpdate(stock,

            //If it does not exist:
            delegate (IStock security)
            {
                // Unsubscribing from an unknown stock records a count of 0 and an empty phase
                // list.
                _mapSecuritiesCount.AddOrUpdate(stock,
                    delegate(IStock symbol)
                    {
                        return 0;
                    },
                    delegate(IStock symbol, int count)
                    {
                        // Other subscriptions keep their existing count.
                        return count;
                    });

                //Return empty lsit
                return new List<IMarketUpdatePhase>();
            },

            //If it does already exist:
            delegate (IStock security, List<IMarketUpdatePhase> list)
            {
                // The count changes only when the phase callback is actually present in the list.
                lock (list) if (list.Contains(callback))
                {
                    //Update the count
                    _mapSecuritiesCount.AddOrUpdate(stock, 
                        delegate(IStock symbol)
                        {
                            return 0;
                        },
                        delegate(IStock symbol, int count)
                        {
                            // The shared count drops by one when this callback is removed.
                            return count = count - 1;
                        });

                    // The emptied list stays stored for this stock.
                    list.Remove(callback);
                }

                // The same list instance stays in the map.
                return list;

            });
        }

    }
}
