/*
 * Groups the smart stoploss orders of one stock listing with their callbacks and feeds them market
 * ticks. Adding the first order subscribes this object to the manager's bid, ask and last feeds.
 * The subscriptions are dropped once an order completion leaves the set empty. Every tick and
 * phase change takes _lock and hands the matching profit-active orders to PLINQ, which calls their
 * handlers in parallel, while fills and completions go to the callback registered with the order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Prices;
using Belrarix.Structure.Finance.Strategies.SpikeArb;


namespace Belrarix.Structure.Finance.Strategies.SmartStoploss
{
    #region SmartStoplossStock

    public class SmartStoplossStock : IMarketUpdateBid, IMarketUpdateAsk, IMarketUpdateLast
    {
        #region Stock

        private StockListing _Stock;

        #endregion

        #region Manager

        private SmartStoplossManagement _Manager;

        #endregion

        /// <summary>
        /// Guards Orders and the subscribe and unsubscribe calls, so a change in the count and the
        /// matching subscription change happen together.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Orders are looked up by their equality, and each order maps to the single callback given
        /// when it was first added.
        /// </summary>
        private Dictionary<SmartStoplossOrder, ISmartStoplossCallback> Orders = new Dictionary<SmartStoplossOrder, ISmartStoplossCallback>();

        public SmartStoplossStock(SmartStoplossManagement manager, StockListing stock)
        {
            Manager = manager;
            Stock = stock;
        }

        public StockListing Stock { get { return _Stock; } set { _Stock = value; } }

        public SmartStoplossManagement Manager { get { return _Manager; } set { _Manager = value; } }

        public void AddOrder(SmartStoplossOrder order, ISmartStoplossCallback callback)
        {
            lock (_lock)
            {
                // Subscribing only when the set goes from empty to one order keeps a single
                // subscription per feed, however many orders are added.
                if (Orders.Count == 0)
                {
                    Manager.MarketFeed.SubscribeBid(Stock.Security, this);
                    Manager.MarketFeed.SubscribeAsk(Stock.Security, this);
                    Manager.MarketFeed.SubscribeLast(Stock.Security, this);
                    Orders.Add(order, callback);
                }
                else if (!Orders.ContainsKey(order))
                {
                    Orders.Add(order, callback);
                }
            }
        }

        public void CompletedOrder(SmartStoplossOrder order)
        {
            lock (_lock)
            {
                ISmartStoplossCallback callback;
                if (Orders.TryGetValue(order, out callback))
                {
                    // The callback runs while _lock is held and before the order is removed, so it
                    // still sees the order in the set.
                    callback.OnSmartStoplossComplete(order);
                    Orders.Remove(order);
                }

                // This check runs even when the order was not found, so a call on an already empty
                // set unsubscribes again.
                if (Orders.Count == 0)
                {
                    Manager.MarketFeed.UnsubscribeBid(Stock.Security, this);
                    Manager.MarketFeed.UnsubscribeAsk(Stock.Security, this);
                    Manager.MarketFeed.UnsubscribeLast(Stock.Security, this);
                }
            }
        }

        public void OrderFill(SmartStoplossOrder order)
        {
            lock (_lock)
            {
                
                ISmartStoplossCallback callback;
                // A fill does not remove the order, which keeps receiving ticks until
                // CompletedOrder is called.
                if (Orders.TryGetValue(order, out callback))
                {
                    callback.OnSmartStoplossFill(order);
                }
            }
        }

        
        /// <summary>
        /// Bid ticks go only to active buy orders. If another thread holds _lock, the tick waits
        /// for it. PLINQ may run each order's handler on other threads in parallel while the
        /// calling thread holds the lock.
        /// </summary>
        public void OnPriceBid(IStock stock, PriceVolume bid)
        {
            if (Monitor.TryEnter(_lock, Timeout.Infinite))
            {
                try
                {
                    // The lock is held until ForAll returns, so AddOrder and CompletedOrder on
                    // other threads wait until every handler has finished.
                    Orders.Keys.AsParallel().Where(order => order.IsProfitActive && order.IsBuy).ForAll(order => order.OnPriceBid(bid));
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Failed to aquire lock");
            }
        }
        /// <summary>
        /// Ask ticks go only to active sell orders. A contended tick waits, as with bids.
        /// </summary>
        public void OnPriceAsk(IStock stock, PriceVolume ask)
        {
            if (Monitor.TryEnter(_lock, Timeout.Infinite))
            {
                try
                {
                    Orders.Keys.AsParallel().Where(order => order.IsProfitActive && !order.IsBuy).ForAll(order => order.OnPriceAsk(ask));
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Failed to aquire lock");
            }
        }

        public void OnPriceLast(IStock stock, PriceVolume last)
        {
            if (Monitor.TryEnter(_lock, Timeout.Infinite))
            {
                try
                {
                    // Unlike bid and ask ticks, last-trade ticks go to every profit-active order,
                    // whatever its side.
                    Orders.Keys.AsParallel().Where(order => order.IsProfitActive).ForAll(order => order.OnPriceLast(last));
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Failed to aquire lock");
            }
        }


        /// <summary>
        /// Phase changes reach every active order. The change waits if _lock is contended.
        /// </summary>
        public void OnPhaseChange()
        {
            if (Monitor.TryEnter(_lock, Timeout.Infinite))
            {
                try
                {
                    Orders.Keys.AsParallel().Where(order => order.IsProfitActive).ForAll(order => order.OnPhaseChange());
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("Failed to aquire lock");
            }
        }

    }
    #endregion
}
