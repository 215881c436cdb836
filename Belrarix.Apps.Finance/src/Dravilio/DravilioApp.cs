using Belrarix.Apps.Finance.Dravilio;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Structure.Finance.Strategies;
using Belrarix.Structure.Finance.Strategies.Dastan;
using Belrarix.Structure.Finance.Strategies.Moss;
using Belrarix.Structure.Finance.Strategies.PriceMatrix;
using Belrarix.Structure.Finance.Strategies.SmartStoploss;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Belrarix.Structure.Finance.Strategies.Terrapin;
using Belrarix.Toolbox.Collections;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Data;

namespace Belrarix.Apps.Finance.Dravilio
{
    /// <summary>
    /// Strategy Dravilio
    /// </summary>
    public class DravilioApp
    {
        // Stock Security data

        private static ConcurrentDictionary<string, StockSecurity> _stockData = new ConcurrentDictionary<string, StockSecurity>();

        /// <summary>
        /// Stock Security data
        /// </summary>
        public static ConcurrentDictionary<string, StockSecurity> Stocks
        {
            get { return _stockData; }
            private set { _stockData = value; }
        }

        // Belrarix Strategies - Price Matrix
        /// <summary>
        /// Strategy Price Matrix
        /// </summary>
        private static ConcurrentObservableDictionary<IStock, PriceMatrixView> _viewPriceMatrix = new ConcurrentObservableDictionary<IStock, PriceMatrixView>();

        /// <summary>
        /// Strategy Price Matrix
        /// </summary>
        public static ConcurrentObservableDictionary<IStock, PriceMatrixView> ViewPriceMatrix
        {
            get { return _viewPriceMatrix; }
            private set { _viewPriceMatrix = value; }
        }

        // Belrarix Strategies - Spike Arb
        /// <summary>
        /// Strategy SpikeArb : Stock settings (string => SpikeArbStockView).
        /// </summary>
        private static ConcurrentObservableDictionary<string, SpikeArbStockView> _viewSpikeArbSettings = new ConcurrentObservableDictionary<string, SpikeArbStockView>();

        /// <summary>
        /// Strategy SpikeArb : Stock settings (string => SpikeArbStockView).
        /// </summary>
        public static ConcurrentObservableDictionary<string, SpikeArbStockView> ViewSpikeArbSettings
        {
            get { return _viewSpikeArbSettings; }
            private set { _viewSpikeArbSettings = value; }
        }

        /// <summary>
        /// Strategy SpikeArb : Executions (SpikeArbFill => SpikeArbFill).
        /// </summary>
        private static ListCollectionView _viewSpikeArbExecutions = new ListCollectionView(new ConcurrentObservableCollection<SpikeArbFill>());

        /// <summary>
        /// Strategy SpikeArb : Executions (SpikeArbFill => SpikeArbFill).
        /// </summary>
        public static ListCollectionView ViewSpikeArbExecutions
        {
            get { return _viewSpikeArbExecutions; }
            private set { _viewSpikeArbExecutions = value; }
        }

        // Belrarix Strategies - Terrapin
        /// <summary>
        /// Strategy Terrapin : Stocks (BasketStock => TerrapinStock).
        /// </summary>
        private static ConcurrentObservableDictionary<Guid, TerrapinStock> _viewTerrapinStocks = new ConcurrentObservableDictionary<Guid, TerrapinStock>();

        /// <summary>
        /// Strategy Terrapin : Stocks (BasketStock => TerrapinStock).
        /// </summary>
        public static ConcurrentObservableDictionary<Guid, TerrapinStock> ViewTerrapinStocks
        {
            get { return _viewTerrapinStocks; }
            private set { _viewTerrapinStocks = value; }
        }

        /// <summary>
        /// Strategy Terrapin : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        private static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> _viewTerrapinUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();

        /// <summary>
        /// Strategy Terrapin : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        public static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> ViewTerrapinUnitSummary
        {
            get { return _viewTerrapinUnitSummary; }
            private set { _viewTerrapinUnitSummary = value; }
        }

        private static ListCollectionView _viewTerrapinUnits = new ListCollectionView(new ConcurrentObservableCollection<TerrapinUnit>());

        /// <summary>
        /// Strategy Terrapin : Units (TerrapinUnit => TerrapinUnit).
        /// </summary>
        public static ListCollectionView ViewTerrapinUnits
        {
            get { return _viewTerrapinUnits; }
            private set { _viewTerrapinUnits = value; }
        }

        // Belrarix Strategies - Long only MOSS
        /// <summary>
        /// Strategy Moss : Stocks (BasketStock => MossStock).
        /// </summary>
        private static ConcurrentObservableDictionary<Guid, MossStock> _viewMossStocks = new ConcurrentObservableDictionary<Guid, MossStock>();

        /// <summary>
        /// Strategy Moss : Stocks (BasketStock => MossStock).
        /// </summary>
        public static ConcurrentObservableDictionary<Guid, MossStock> ViewMossStocks
        {
            get { return _viewMossStocks; }
            private set { _viewMossStocks = value; }
        }

        /// <summary>
        /// Strategy Moss : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        private static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> _viewMossUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();

        /// <summary>
        /// Strategy Moss : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        public static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> ViewMossUnitSummary
        {
            get { return _viewMossUnitSummary; }
            private set { _viewMossUnitSummary = value; }
        }

        private static ListCollectionView _viewMossUnits = new ListCollectionView(new ConcurrentObservableCollection<MossUnit>());

        /// <summary>
        /// Strategy Moss : Units (MossUnit => MossUnit).
        /// </summary>
        public static ListCollectionView ViewMossUnits
        {
            get { return _viewMossUnits; }
            private set { _viewMossUnits = value; }
        }

        // Belrarix Strategies - Long only DASTAN
        /// <summary>
        /// Strategy Dastan : Stocks (BasketStock => DastanStock).
        /// </summary>
        private static ConcurrentObservableDictionary<Guid, DastanStock> _viewDastanStocks = new ConcurrentObservableDictionary<Guid, DastanStock>();

        /// <summary>
        /// Strategy Dastan : Stocks (BasketStock => DastanStock).
        /// </summary>
        public static ConcurrentObservableDictionary<Guid, DastanStock> ViewDastanStocks
        {
            get { return _viewDastanStocks; }
            private set { _viewDastanStocks = value; }
        }

        /// <summary>
        /// Strategy Dastan : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        private static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> _viewDastanUnitSummary = new ConcurrentObservableDictionary<Strategy, StrategyUnitSummary>();

        /// <summary>
        /// Strategy Dastan : Units summary (Strategy => StrategyUnitSummary).
        /// </summary>
        public static ConcurrentObservableDictionary<Strategy, StrategyUnitSummary> ViewDastanUnitSummary
        {
            get { return _viewDastanUnitSummary; }
            private set { _viewDastanUnitSummary = value; }
        }

        private static ListCollectionView _viewDastanUnits = new ListCollectionView(new ConcurrentObservableCollection<DastanUnit>());

        /// <summary>
        /// Strategy Dastan : Units (DastanUnit => DastanUnit).
        /// </summary>
        public static ListCollectionView ViewDastanUnits
        {
            get { return _viewDastanUnits; }
            private set { _viewDastanUnits = value; }
        }

        /// <summary>
        /// Value indicating wether the application state was loaded successfully.
        /// </summary>
        private bool _isLoaded = false;

        /// <summary>
        /// Value indicating wether the application state was loaded successfully.
        /// </summary>
        public bool IsLoaded
        {
            get { return _isLoaded; }
            private set { _isLoaded = value; }
        }

        /// <summary>
        /// Value indicating wether the application tick and trade handling started successfully.
        /// </summary>
        private bool _isStarted = false;

        /// <summary>
        /// Value indicating wether the application tick and trade handling started successfully.
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            private set { _isStarted = value; }
        }

        /// <summary>
        /// Data feed handler : market data
        /// </summary>
        IMarketFeedAdaptor _marketFeed;

        /// <summary>
        /// Data feed handler : market data
        /// </summary>
        public IMarketFeedAdaptor MarketFeed
        {
            get { return _marketFeed; }
            private set { _marketFeed = value; }
        }

        /// <summary>
        /// Data feed handler : trading
        /// </summary>
        ITradingFeedAdaptor _tradingFeed;

        /// <summary>
        /// Data feed handler : trading
        /// </summary>
        public ITradingFeedAdaptor TradingFeed
        {
            get { return _tradingFeed; }
            private set { _tradingFeed = value; }
        }

        /// <summary>
        /// Strategy manager : SpikeArb 
        /// </summary>
        SpikeArbManagement _spikeArbManager;

        /// <summary>
        /// Strategy manager : SpikeArb
        /// </summary>
        public SpikeArbManagement SpikeArbManager
        {
            get { return _spikeArbManager; }
            private set { _spikeArbManager = value; }
        }

        /// <summary>
        /// Strategy manager : Terrapin 
        /// </summary>
        TerrapinManagement _terrapinManager;

        /// <summary>
        /// Strategy manager : Terrapin
        /// </summary>
        public TerrapinManagement TerrapinManager
        {
            get { return _terrapinManager; }
            private set { _terrapinManager = value; }
        }

        /// <summary>
        /// Strategy manager : Moss 
        /// </summary>
        MossManagement _mossManager;

        /// <summary>
        /// Strategy manager : Moss 
        /// </summary>
        public MossManagement MossManager
        {
            get { return _mossManager; }
            private set { _mossManager = value; }
        }

        /// <summary>
        /// Strategy manager : Dastan 
        /// </summary>
        DastanManagement _dastanManager;

        /// <summary>
        /// Strategy manager : Dastan 
        /// </summary>
        public DastanManagement DastanManager
        {
            get { return _dastanManager; }
            private set { _dastanManager = value; }
        }

        /// <summary>
        /// Strategy manager : Smart Stoploss
        /// </summary>
        SmartStoplossManagement _smartStoplossManager;

        /// <summary>
        /// Strategy manager : Smart Stoploss
        /// </summary>
        public SmartStoplossManagement SmartStoplossManager
        {
            get { return _smartStoplossManager; }
            private set { _smartStoplossManager = value; }
        }

        /// <summary>
        /// Strategy : PriceMatrix
        /// </summary>
        PriceMatrix _priceMatrix;

        /// <summary>
        /// Strategy : PriceMatrix
        /// </summary>
        public PriceMatrix PriceMatrix
        {
            get { return _priceMatrix; }
            private set { _priceMatrix = value; }
        }

        /// <summary>
        /// Logger
        /// </summary>
        private readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor.
        /// </summary>
        public DravilioApp(
            ConcurrentDictionary<string, StockSecurity> stocks,
            IMarketFeedAdaptor marketFeed,
            ITradingFeedAdaptor tradingFeed,
            ISpikeArbData spikeArbDataHandler,
            ITerrapinData terrapinDataHandler,
            IMossData mossDataHandler,
            IDastanData dastanDataHandler)
        {
            // Initiating data handler
            _dataSpikeArb = spikeArbDataHandler;
            // The data handlers are stored before any manager exists, so the Load, Save and Unload
            // methods below always have a handler to call once the constructor has returned.
            _dataTerrapin = terrapinDataHandler;
            _dataMoss = mossDataHandler;
            _dataDastan = dastanDataHandler;
            MarketFeed = marketFeed;
            TradingFeed = tradingFeed;
            // Stocks is static, so each new DravilioApp replaces the stock dictionary seen by every
            // instance and by any code reading DravilioApp.Stocks.
            Stocks = stocks;
            // Smart Stoploss Management
            SmartStoplossManager = new SmartStoplossManagement(marketFeed, tradingFeed);
            // SpikeArb Management
            SpikeArbManager = new SpikeArbManagement(marketFeed, tradingFeed, SmartStoplossManager);
            // SpikeArb writes into the static view collections assigned here, so the user
            // interface binds to the same objects the strategy updates. Replacing these
            // assignments with fresh collections would cut the bound views off from live data.
            SpikeArbManager.ViewSettings = ViewSpikeArbSettings;
            SpikeArbManager.ViewExecutions = ViewSpikeArbExecutions;
            // Terrapin Management
            TerrapinManager = new TerrapinManagement(marketFeed, tradingFeed);
            // Terrapin keeps its stocks in the shared static dictionary keyed by Guid, which makes
            // them visible to the user interface as soon as they are added.
            TerrapinManager.Strategies = ViewTerrapinStocks;
            TerrapinManager.ViewUnits = ViewTerrapinUnits;
            TerrapinManager.ViewUnitSummary = ViewTerrapinUnitSummary;
            // Moss Management
            MossManager = new MossManagement(marketFeed, tradingFeed);
            // This follows the same wiring as Terrapin. The stock, unit and summary views are
            // static, so every DravilioApp instance shares them.
            MossManager.Strategies = ViewMossStocks;
            MossManager.ViewUnits = ViewMossUnits;
            MossManager.ViewUnitSummary = ViewMossUnitSummary;
            // Dastan Management
            DastanManager = new DastanManagement(marketFeed, tradingFeed);
            // This follows the same wiring as Terrapin and Moss, with Dastan writing into its own
            // static views.
            DastanManager.Strategies = ViewDastanStocks;
            DastanManager.ViewUnits = ViewDastanUnits;
            DastanManager.ViewUnitSummary = ViewDastanUnitSummary;
            // Price Matrix
            PriceMatrix = new PriceMatrix(marketFeed);
            // The price grid only takes the market feed, so it reads prices and never places
            // orders through the trading feed.
            PriceMatrix.ViewPrices = ViewPriceMatrix;
        }

        #region Persistent Data

        // SpikeArb

        /// <summary>
        /// Strategy data handler : SpikeArb.
        /// </summary>
        ISpikeArbData _dataSpikeArb;

        /// <summary>
        /// Load strategy SpikeArb settings from persistent data.
        /// </summary>
        /// <returns></returns>
        public bool SpikeArbLoad()
        {
            // A false result is logged and returned, not thrown. Any exception raised inside the
            // data handler propagates to the caller unchanged.
            var success = _dataSpikeArb.TryLoadStrategySpikeArb(SpikeArbManager);
            if (success)
            {
                Log.Debug("Successfully loaded SpikeArbManager settings from " + _dataSpikeArb.FeedName + ", starting SpikeArb");
                return true;
            }
            else
            {
                Log.Error("Failed to load settings from " + _dataSpikeArb.FeedName);
                return false;
            }
        }

        /// <summary>
        /// Unload strategy SpikeArb.
        /// </summary>
        public void SpikeArbUnload()
        {
            Log.Debug("Unloading SpikeArbManager");
            // SpikeArb is stopped before its stocks are removed, so no strategy run acts on stocks
            // that are being cleared. The other Unload methods only call RemoveAll.
            SpikeArbManager.StopStrategy();
            SpikeArbManager.RemoveAll();
        }

        /// <summary>
        /// Save strategy SpikeArb settings to persistent data.
        /// </summary>      
        public bool SpikeArbSave()
        {
            // The result of the data handler is passed back as-is. The method adds nothing beyond
            // logging at Debug on success and at Error on failure.
            var success = _dataSpikeArb.TrySaveStrategySpikeArb(SpikeArbManager);
            if (success)
            {
                Log.Debug("Successfully saved SpikeArb settings to " + _dataSpikeArb.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to save SpikeArb settings to " + _dataSpikeArb.FeedName);
                return false;
            }
        }

        // Terrapin

        /// <summary>
        /// Strategy data handler : Terrapin.
        /// </summary>
        ITerrapinData _dataTerrapin;

        /// <summary>
        /// Load strategy Terrapin settings from persistent data.
        /// </summary>
        /// <returns></returns>
        public bool TerrapinLoad()
        {
            // This has the same contract as SpikeArbLoad: false means the handler reported a
            // failure, which is logged at Error level.
            var success = _dataTerrapin.TryLoadStrategyTerrapin(TerrapinManager);
            if (success)
            {
                Log.Debug("Successfully loaded Terrapin settings from " + _dataTerrapin.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to load Terrapin settings from " + _dataTerrapin.FeedName);
                return false;
            }
        }

        /// <summary>
        /// Unload strategy Terrapin.
        /// </summary>
        public void TerrapinUnload()
        {
            Log.Debug("Unloading Terrapin");
            // Terrapin is not stopped before its stocks are removed. Only the stocks held by the
            // manager are cleared.
            TerrapinManager.RemoveAll();
        }

        /// <summary>
        /// Save strategy Terrapin settings to persistent data.
        /// </summary>      
        public bool TerrapinSave()
        {
            // The return value is passed through from the Terrapin data handler.
            var success = _dataTerrapin.TrySaveStrategyTerrapin(TerrapinManager);
            if (success)
            {
                Log.Debug("Successfully saved Terrapin settings to " + _dataTerrapin.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to save Terrapin settings to " + _dataTerrapin.FeedName);
                return false;
            }
        }

        // Dastan

        /// <summary>
        /// Strategy data handler : Dastan.
        /// </summary>
        IDastanData _dataDastan;

        /// <summary>
        /// Load strategy Dastan settings from persistent data.
        /// </summary>
        /// <returns></returns>
        public bool DastanLoad()
        {
            // This has the same contract as the other Load methods: the handler's result is
            // returned and a failure is logged at Error.
            var success = _dataDastan.TryLoadStrategyDastan(DastanManager);
            if (success)
            {
                Log.Debug("Successfully loaded Dastan settings from " + _dataDastan.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to load Dastan settings from " + _dataDastan.FeedName);
                return false;
            }
        }

        /// <summary>
        /// Unload strategy Dastan.
        /// </summary>
        public void DastanUnload()
        {
            Log.Debug("Unloading Dastan");
            // As with Terrapin, Dastan only has its stocks removed, with no stop call first.
            DastanManager.RemoveAll();
        }

        /// <summary>
        /// Save strategy Dastan settings to persistent data.
        /// </summary>      
        public bool DastanSave()
        {
            // The return value is passed through from the Dastan data handler.
            var success = _dataDastan.TrySaveStrategyDastan(DastanManager);
            if (success)
            {
                Log.Debug("Successfully saved Dastan settings to " + _dataDastan.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to save Dastan settings to " + _dataDastan.FeedName);
                return false;
            }
        }

        // Moss

        /// <summary>
        /// Strategy data handler : Moss.
        /// </summary>
        IMossData _dataMoss;

        /// <summary>
        /// Load strategy Moss settings from persistent data.
        /// </summary>
        /// <returns></returns>
        public bool MossLoad(string username)
        {
            // Moss is the only strategy whose settings are loaded and saved per user. The username
            // is handed to the data handler unchanged.
            var success = _dataMoss.TryLoadStrategyMoss(username, MossManager);
            if (success)
            {
                Log.Debug("Successfully loaded Moss settings from " + _dataMoss.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to load Moss settings from " + _dataMoss.FeedName);
                return false;
            }
        }

        /// <summary>
        /// Unload strategy Moss.
        /// </summary>
        public void MossUnload()
        {
            Log.Debug("Unloading Moss");
            // Moss only has its stocks removed, with no stop call first.
            MossManager.RemoveAll();
        }

        /// <summary>
        /// Save strategy Moss settings to persistent data.
        /// </summary>      
        public bool MossSave(string username)
        {
            // The same username that was given to MossLoad has to be passed here to write back to
            // the same user's settings.
            var success = _dataMoss.TrySaveStrategyMoss(username, MossManager);
            if (success)
            {
                Log.Debug("Successfully saved Moss settings to " + _dataMoss.FeedName);
                return true;
            }
            else
            {
                Log.Error("Failed to save Moss settings to " + _dataMoss.FeedName);
                return false;
            }
        }

        #endregion

        #region Strategy

        /// <summary>
        /// Stop lanching strategies and handling stocks.
        /// </summary>
        public void StopStrategy()
        {
            Log.Info("Stopping strategies");
            // This only clears the IsStarted flag and logs the change. No manager's StopStrategy
            // is called here.
            IsStarted = false;
        }

        #endregion
    }
}
