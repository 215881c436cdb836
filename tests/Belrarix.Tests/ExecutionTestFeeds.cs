using System;
using System.Collections.Concurrent;
using System.Threading;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Orders;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Tests
{
    /// <summary>
    /// A trading feed that answers nothing itself: the test takes each order sent and drives its
    /// updates. While Refuse holds a message, submissions are refused with it, and cancels while
    /// RefuseCancel does; OnCancel runs on each cancel before it is answered.
    /// </summary>
    public class ScriptedTradingFeed : ITradingFeedAdaptor
    {
        private readonly BlockingCollection<Tuple<Order, IOrderEvent>> _sent = new BlockingCollection<Tuple<Order, IOrderEvent>>();
        public readonly ConcurrentQueue<Order> Cancels = new ConcurrentQueue<Order>();
        public string Refuse;
        public string RefuseCancel;
        public Action<Order> OnCancel;

        public event Action OnTradingFeedShutdown;
        public string FeedName { get { return "ScriptedTradingFeed"; } }
        public bool IsStarted { get { return true; } }
        public bool Start() { return true; }
        public void Stop() { }

        public bool TrySubmitOrder(Order order, IOrderEvent callback, out string message)
        {
            _sent.Add(Tuple.Create(order, callback));
            message = Refuse ?? "PendingNew";
            return Refuse == null;
        }

        public bool TrySubmitOrder(Order order, IOrderEvent callback, Destinations dest, out string message)
        {
            return TrySubmitOrder(order, callback, out message);
        }

        public bool TryReplaceOrder(Order order, out string message, decimal newPrice = 0, uint newQuantity = 0)
        {
            message = "NotSupported";
            return false;
        }

        public bool TryCancelOrder(Order order, out string message)
        {
            if (OnCancel != null) OnCancel(order);
            if (RefuseCancel == null) Cancels.Enqueue(order);
            message = RefuseCancel ?? "PendingCancel";
            return RefuseCancel == null;
        }

        public bool TryGetOrder(string clientOrderId, out Order order)
        {
            order = null;
            return false;
        }

        /// <summary>
        /// The next order sent (refused ones too), waiting up to 5 s.
        /// </summary>
        public Tuple<Order, IOrderEvent> Next()
        {
            return _sent.Wait("no order sent");
        }

        public bool IsIdle { get { return _sent.Count == 0; } }
    }

    public static class Waiting
    {
        /// <summary>
        /// The next item, waiting up to 5 s.
        /// </summary>
        public static T Wait<T>(this BlockingCollection<T> items, string timeout)
        {
            T item;
            if (!items.TryTake(out item, TimeSpan.FromSeconds(5))) throw new TimeoutException(timeout);
            return item;
        }

        /// <summary>
        /// Runs the action on a new thread and returns once it has ended or is waiting, e.g. on a
        /// lock the caller holds, for up to 5 s. The caller joins the thread returned.
        /// </summary>
        public static Thread Contend(Action action)
        {
            var thread = new Thread(() => action());
            thread.Start();
            SpinWait.SpinUntil(() => (thread.ThreadState & (ThreadState.WaitSleepJoin | ThreadState.Stopped)) != 0, 5000);
            return thread;
        }
    }

    /// <summary>
    /// A market feed whose prices the test sends, to the one callback of each kind a stock has.
    /// </summary>
    public class PushMarketFeed : IMarketFeedAdaptor
    {
        public readonly ConcurrentDictionary<IStock, IMarketUpdateBid> Bids = new ConcurrentDictionary<IStock, IMarketUpdateBid>();
        public readonly ConcurrentDictionary<IStock, IMarketUpdateAsk> Asks = new ConcurrentDictionary<IStock, IMarketUpdateAsk>();
        public readonly ConcurrentDictionary<IStock, IMarketUpdateLast> Lasts = new ConcurrentDictionary<IStock, IMarketUpdateLast>();

        public event Action<IStock, long> OnSubscriptionAdded;
        public event Action<IStock, long> OnSubscriptionRemoved;
        public event Action OnMarketFeedShutdown;
        public string FeedName { get { return "PushMarketFeed"; } }
        public bool IsStarted { get { return true; } }
        public bool Start() { return true; }
        public void Stop() { }
        public void SubscribeBid(IStock stock, IMarketUpdateBid callback) { Bids[stock] = callback; }
        public void SubscribeAsk(IStock stock, IMarketUpdateAsk callback) { Asks[stock] = callback; }
        public void SubscribeLast(IStock stock, IMarketUpdateLast callback) { Lasts[stock] = callback; }
        public void SubscribePhase(IStock stock, IMarketUpdatePhase callback) { }
        public void UnsubscribeBid(IStock stock, IMarketUpdateBid callback) { Bids.TryRemove(stock, out callback); }
        public void UnsubscribeAsk(IStock stock, IMarketUpdateAsk callback) { Asks.TryRemove(stock, out callback); }
        public void UnsubscribeLast(IStock stock, IMarketUpdateLast callback) { Lasts.TryRemove(stock, out callback); }
        public void UnsubscribePhase(IStock stock, IMarketUpdatePhase callback) { }

        public void Bid(IStock stock, double price) { Bids[stock].OnPriceBid(stock, new PriceVolume(PriceVolume.PriceType.Bid, price, 100)); }
        public void Ask(IStock stock, double price) { Asks[stock].OnPriceAsk(stock, new PriceVolume(PriceVolume.PriceType.Ask, price, 100)); }
        public void Last(IStock stock, double price) { Lasts[stock].OnPriceLast(stock, new PriceVolume(PriceVolume.PriceType.Last, price, 100)); }
    }
}
