/*
 * Keeps prototype fraction components in one static dictionary keyed by database id, each
 * component built from two stocks. AddOrUpdate registers both symbols through the data source and
 * creates a component for a new id; for an id already stored it returns the stored component
 * unchanged. Remove and RemoveAll unsubscribe a component's two securities from last prices before
 * dropping it. The dictionary is static, so every instance shares it. RemoveAll on one instance
 * therefore unsubscribes all components through that instance's market feed, whichever instance
 * created them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Toolbox.Collections;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.FractionPrototype
{
    public class FractionManagement
    {

        // Other Static Members
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region Private fields
        private IMarketFeedAdaptor _marketFeed;
        #endregion

        public FractionManagement(IMarketFeedAdaptor marketFeed, IFractionData data)
        {
            _marketFeed = marketFeed;
            Data = data;
        }

        #region Properities
        public bool IsLoaded { get; private set; }
        public bool IsStarted { get; private set; }

        /// <summary>
        /// The static constructor fills the shared dictionary before any instance or static member
        /// is first used.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
        static FractionManagement()
        {
            Strategies = new ConcurrentObservableDictionary<Guid, FractionComponent>();
        }

        

        public static ConcurrentObservableDictionary<Guid, FractionComponent> Strategies { get; set; }

        public IFractionData Data { get; private set; }
        #endregion

        #region Public Methods
        public FractionComponent AddOrUpdate(Guid id, string symbolA, string symbolB)
        {
            if (Strategies == null)
            {
                Strategies = new ConcurrentObservableDictionary<Guid, FractionComponent>();
            }

            Log.Info("Creating FractionComponent with {0} and {1}", symbolA, symbolB);
            return Strategies.AddOrUpdate(id, key =>
            {
                // Both symbols are added to the data source before construction, and the component
                // receives the market feed itself.
                return new FractionComponent(id, this, _marketFeed, Data.AddStock(symbolA), Data.AddStock(symbolB));
            }, (key, innerStrategy) =>
            {
                // This branch is empty, so an existing component keeps its stocks even when
                // different symbols are passed.
                if (id == innerStrategy.DatabaseId)
                {

                }
                return innerStrategy;
            });
        }

        public void Remove(FractionComponent strategy)
        {
            // Unsubscribes the component from both its primary security and its pair, then removes
            // it by DatabaseId.
            _marketFeed.UnsubscribeLast(strategy.Security, strategy);
            _marketFeed.UnsubscribeLast(strategy.SecurityPair, strategy);
            Strategies.TryRemove(strategy.DatabaseId);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void RemoveAll()
        {
            foreach (var pair in Strategies)
            {
                _marketFeed.UnsubscribeLast(pair.Value.Security, pair.Value);
                _marketFeed.UnsubscribeLast(pair.Value.SecurityPair, pair.Value);
            }
            Strategies.Clear();
        }

        #endregion

    }
}
