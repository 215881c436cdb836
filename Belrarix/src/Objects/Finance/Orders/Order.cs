/*
 * Holds one order's terms and the fill state reported for it, and hands out client order ids. Ids
 * come from a process-wide counter behind a prefix fixed at the class's first use. Account,
 * listing, side, type and duration stay as constructed; price, quantities, state, times and ids
 * can be updated.
 */
using System;
using System.Threading;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Objects.Finance.Orders
{
    /// <summary>
    /// An order on one listing and the state the trading feed reports for it. Setting a new
    /// OrderIdClient, as cancels and replaces do, keeps the one it supersedes in
    /// OrderIdClientPrevious.
    /// </summary>
    public class Order
    {
        /// <summary>
        /// Where two spellings are in use they are the same value.
        /// </summary>
        public enum Status
        {
            Unknown,
            PendingNew,
            New,
            Accepted,
            Updated,
            FilledPartial,
            Filled,
            PendingReplace,
            Replaced,
            Restated,
            PendingCancel,
            Canceled,
            /// <summary>
            /// An alias: Cancelled and Canceled are one value and compare equal, so a switch can
            /// list only one of them.
            /// </summary>
            Cancelled = Canceled,
            Expired,
            Stopped,
            Rejected,
            Error
        }

        public enum OrderType { Limit, Market, MarketableLimit, Pegged }

        public enum TimeInForce
        {
            Day,
            DAY = Day,
            DayExtended,
            ImmediateOrCancel,
            IOC = ImmediateOrCancel
        }

        /// <summary>
        /// Shared by all orders and advanced with Interlocked, so ids stay distinct across threads.
        /// </summary>
        private static long _clientOrderIdCounter;
        /// <summary>
        /// Fixed at the class's first use. Example: first used at 09:15:02, ids run "091502-1",
        /// "091502-2" and so on.
        /// </summary>
        private static readonly string _clientOrderIdPrefix = DateTime.Now.ToString("HHmmss") + "-";

        private string _orderIdClient;

        public Order(string account, StockListing listing, bool isBuy, decimal price, uint quantity, OrderType type, TimeInForce timeInForce)
        {
            Account = account;
            Listing = listing;
            IsBuy = isBuy;
            Price = price;
            Quantity = quantity;
            // A new order has nothing filled yet.
            QuantityRemaining = quantity;
            Type = type;
            Duration = timeInForce;
            State = Status.PendingNew;
            TimeCreated = DateTime.Now;
            TimeUpdated = TimeCreated;
            // Written to the field, not the property, so OrderIdClientPrevious stays null until a
            // later id is assigned.
            _orderIdClient = GenerateClientOrderId();
        }

        public string Account { get; private set; }

        public StockListing Listing { get; private set; }

        public bool IsBuy { get; private set; }

        public OrderType Type { get; private set; }

        public TimeInForce Duration { get; private set; }

        public decimal Price { get; set; }

        public decimal PriceAverage { get; set; }

        public uint Quantity { get; set; }

        public uint QuantityFilled { get; set; }

        public uint QuantityRemaining { get; set; }

        public Status State { get; set; }

        public string Text { get; set; }

        public DateTime TimeCreated { get; private set; }

        public DateTime TimeUpdated { get; set; }

        public string OrderIdClient
        {
            get { return _orderIdClient; }
            set { OrderIdClientPrevious = _orderIdClient; _orderIdClient = value; }
        }

        public string OrderIdClientPrevious { get; private set; }

        public string OrderIdExchange { get; set; }

        public string OrderIdHost { get; set; }

        /// <summary>
        /// A client order id not used before in this process.
        /// </summary>
        public string GenerateClientOrderId()
        {
            // Only returns a new id; the caller has to assign it to OrderIdClient.
            return _clientOrderIdPrefix + Interlocked.Increment(ref _clientOrderIdCounter);
        }

        public override string ToString()
        {
            return String.Format("{0} {1} {2} {3}@{4} {5} {6} filled {7}@{8}", OrderIdClient, Account, Listing, IsBuy ? "Buy" : "Sell",
                Quantity, Price, State, QuantityFilled, PriceAverage);
        }
    }
}
