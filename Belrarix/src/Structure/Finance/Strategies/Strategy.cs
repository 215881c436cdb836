/*
 * Base for trading strategies. It holds a primary stock security, or a primary and a paired one,
 * and gives each instance a sequential id shared across the whole process. Derived strategies
 * reach the securities through the protected fields or the read-only properties.
 */
using System.Threading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Feeds.Finance.MarketData;
using NLog;

namespace Belrarix.Structure.Finance.Strategies
{
    public class Strategy
    {
        private static int _strategyIdCounter;
        protected readonly int _strategyId;
        protected readonly string _strategyIdString;
        protected StockSecurity _primarySecurity;
        protected StockSecurity _securityPair;

        public Strategy(StockSecurity security)
        {
            _primarySecurity = security;
            // Interlocked.Increment keeps ids distinct when strategies are built on several
            // threads at once. The first instance gets 1, the next 2, and the text form becomes
            // StrategyId(1), StrategyId(2).
            _strategyId = Interlocked.Increment(ref _strategyIdCounter);
            _strategyIdString = "StrategyId(" + _strategyId + ")";
        }

        public Strategy(StockSecurity securityA, StockSecurity securityB)
        {
            _primarySecurity = securityA;
            _securityPair = securityB;
            _strategyId = Interlocked.Increment(ref _strategyIdCounter);
            _strategyIdString = "StrategyId(" + _strategyId + ")";
        }

        public StockSecurity Security { get { return _primarySecurity; } }

        public StockSecurity SecurityPair { get { return _securityPair; } }

        public string Id
        {
            get { return _strategyIdString; }
        }

        public int StrategyId { get { return _strategyId; } }
    }
}
