/*
 * Wraps a stock listing with an enabled flag and reports every assignment to that flag through
 * OnEnabledChanged.
 */
using System;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Structure.Finance.Strategies.SpikeArb
{
    public class SpikeArbStockListing
    {
        #region Fields
        #region OnEnabledChanged

        public event Action<Boolean> OnEnabledChanged;

        #endregion

        #region IsEnabled

        /// <summary>
        /// The flag starts as false, so a new listing stays disabled until IsEnabled is set.
        /// </summary>
        private bool _isEnabled = false;

        #endregion

        #region Listing

        private StockListing _Listing;

        #endregion
        #endregion

        public SpikeArbStockListing(StockListing listing)
        {
            Listing = listing;
        }

        #region Properties
        public StockListing Listing { get { return _Listing; } private set { _Listing = value; } }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // The event fires on every set, even when the value has not changed, and receives
                // the new value; with no subscribers, nothing is raised.
                _isEnabled = value;
                if (OnEnabledChanged != null) { OnEnabledChanged(value); }
            }
        }
        #endregion
    }
}
