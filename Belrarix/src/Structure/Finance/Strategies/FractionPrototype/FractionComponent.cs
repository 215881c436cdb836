/*
 * Watches the last-price feed for a pair of stocks. On each update it derives three values for the
 * updated stock: its mid from bid and ask, its move as the fractional gap between the close and
 * that mid, and the difference between the two moves. The constructor subscribes both securities.
 * The SymbolA and SymbolB setters swap a security by unsubscribing it, replacing it through the
 * manager's data store and subscribing the replacement. Each derived value is raised through
 * PropertyChanged for display.
 */
using System.ComponentModel;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using NLog;

namespace Belrarix.Structure.Finance.Strategies.FractionPrototype
{
    public class FractionComponent : Strategy, INotifyPropertyChanged, IMarketUpdateLast
    {
        #region Static Constructors & Variables
        private static readonly Logger LOG = LogManager.GetCurrentClassLogger();
        #endregion

        #region Event Declarations
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Private Members
        private FractionManagement _fractionManagement;
        private readonly IMarketFeedAdaptor _marketFeed;
        private double _moveA;
        private double _moveB;
        private double _midA;
        private double _midB;
        private double _diff;
        private readonly System.Guid _databaseId;
        private bool _isLoaded;
        private bool _isStarted;

        #endregion

        #region Constructors

        public FractionComponent(System.Guid databaseId, FractionManagement manager,IMarketFeedAdaptor marketFeed, StockSecurity securityA, StockSecurity securityB) 
            : base (securityA,securityB)
        {
            _databaseId = databaseId;
            // Manager must be set before SymbolA or SymbolB is assigned, because their setters go
            // through Manager.Data.
            Manager = manager;
            _marketFeed = marketFeed;

            //Standard stuff
            _marketFeed.SubscribeLast(securityA, this);
            _marketFeed.SubscribeLast(securityB, this);
            
            LOG.Info("{0}|{1}:{2}|FractionComponent with DatabaseId({3})", _strategyIdString, securityA, securityB, databaseId);
        }
        #endregion

        #region Public Methods

        #endregion

        #region Public Properties

        public FractionManagement Manager
        {
            get { return _fractionManagement; }
            set { _fractionManagement = value; }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            private set { _isLoaded = value; }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            private set { _isStarted = value; }
        }

        public System.Guid DatabaseId
        {
            get { return _databaseId; }
        }

        public string SymbolA
        {
            get
            {
                return Security.Symbol;    
            }
            set
            {
                // The old security is unsubscribed first, because once the base field is replaced
                // it is no longer reachable to unsubscribe. MidA and MoveA keep their old values
                // until the new security sends an update with a different mid.
                _marketFeed.UnsubscribeLast(Security, this);
                _primarySecurity = Manager.Data.AddStock(value);
                _marketFeed.SubscribeLast(Security, this);
                NotifyPropertyChanged("SymbolA");
            }
        }

        public string SymbolB
        {
            get
            {
                return SecurityPair.Symbol;
            }
            set
            {
                _marketFeed.UnsubscribeLast(SecurityPair, this);
                _securityPair = Manager.Data.AddStock(value);
                _marketFeed.SubscribeLast(SecurityPair, this);
                NotifyPropertyChanged("SymbolB");
            }
        }

        public double CloseA
        {
            get
            {
                return Security.Prices.OHLC.Close;
            }
            // The assigned value is ignored. Setting only raises a change, so bindings re-read the
            // close from the security.
            set
            {
                NotifyPropertyChanged("CloseA");
            }
        }

        public double CloseB
        {
            get
            {
                return SecurityPair.Prices.OHLC.Close;
            }
            set
            {
                NotifyPropertyChanged("CloseB");
            }
        }

        public double MidA
        {
            get { return _midA; }
            set
            {
                _midA = value;
                NotifyPropertyChanged("MidA");
            }
        }

        public double MidB
        {
            get { return _midB; }
            set {
                _midB = value;
                NotifyPropertyChanged("MidB");
            }
        }

        public double MoveA
        {
            get { return _moveA; }
            set {
                _moveA = value;
                NotifyPropertyChanged("MoveA");
            }
        }

        public double MoveB
        {
            get { return _moveB; }
            set {
                _moveB = value;
                NotifyPropertyChanged("MoveB");
            }
        }

        public double Difference
        {
            get { return _diff; }
            private set {
                _diff = value;
                NotifyPropertyChanged("Difference");
            }
        }
        #endregion

        #region IMarketUpdateLast Implementation
        /// <summary>
        /// Example: bid 99 and ask 101 give a mid of (101 - 99) / 2 + 99 = 100. With a close of
        /// 102, the move is (102 - 100) / 102 ≈ 0.0196, which is positive while the price sits
        /// below the close. A close of 0 makes the move infinite or NaN under double arithmetic.
        /// </summary>
        void IMarketUpdateLast.OnPriceLast(IStock stock, Objects.Finance.Prices.PriceVolume last)
        {
            double mid;
            if (stock == Security)
            {
                mid = (Security.Prices.Ask.Price - Security.Prices.Bid.Price) / 2 + Security.Prices.Bid.Price; 
                // The derived values change only when the mid moves, so an update that alters only
                // the last trade leaves them as they were. CloseA is still raised either way.
                if (mid != _midA)
                {
                    MidA = mid;
                    MoveA = (Security.Prices.OHLC.Close - mid) / Security.Prices.OHLC.Close;
                    // Uses the other leg's stored move, which stays 0 until that stock has had an
                    // update with a nonzero mid.
                    Difference = _moveA - _moveB;
                }
                NotifyPropertyChanged("CloseA");
            }
            else if (stock == SecurityPair)
            {
                mid = (SecurityPair.Prices.Ask.Price - SecurityPair.Prices.Bid.Price) / 2 + SecurityPair.Prices.Bid.Price;
                if (mid != _midB)
                {
                    MidB = mid;
                    MoveB = (SecurityPair.Prices.OHLC.Close - mid) / SecurityPair.Prices.OHLC.Close;
                    Difference = _moveA - _moveB;
                }
                NotifyPropertyChanged("CloseB");
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Raises the event on whichever thread delivered the price update.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
