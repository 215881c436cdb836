/*
 * Builds, starts and holds one user's pair of market-data and trading feeds, taken from one of
 * three sources: a PitchFileMarketFeedAdaptor with a TradingSimulator, Sterling quote and order
 * adaptors, or Sterling quotes with a TradingSimulator. Each Connect method holds a lock on the
 * instance while it starts the market side and then the trading side, stopping the first if the
 * second fails. Only after both have started does it publish them through MarketFeed and
 * TradingFeed and set its own toggle. Exit stops whatever pair was published last, and the
 * simulation path also builds a FractionManagement over its quote feed.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Reflection;

using DravilioLite.Properties;

using NLog;
using Belrarix;
using Belrarix.Data;
using Belrarix.Data.Finance;
using Belrarix.Feeds.Finance.Bats.Adaptors;
using Belrarix.Feeds.Finance.MarketData;
using Belrarix.Feeds.Finance.Simulators;
using Belrarix.Feeds.Finance.Trading;
using Belrarix.Structure.Finance.Strategies.FractionPrototype;

using Belrarix.Apps.Finance.SterlingTrader;
using Belrarix.Interop.SterlingTrader;
using Belrarix.Objects.Finance.Assets.Stock;

#endregion

namespace DravilioLite
{
    public class DravilioLoader
    {
        private string _username = null;

        /// <summary>
        /// Each successful connect overwrites this and TradingFeed, so Exit stops only the most
        /// recently published pair.
        /// </summary>
        private IMarketFeedAdaptor _marketFeed = null;

        private ITradingFeedAdaptor _tradingFeed = null;

        /// <summary>
        /// Assigned only by Connect_SterlingSimulation, so it stays null after the other two
        /// connect paths.
        /// </summary>
        private FractionManagement _manageFraction = null;

        private bool _isConnected = false;

        /// <summary>
        /// Each toggle belongs to one Connect method and is set only after both of that method's
        /// feeds have started. Nothing in this class clears them, so a repeat call to the same
        /// method does no work.
        /// </summary>
        private bool _isSterlingTraderToggleOn = false;

        private bool _isBatsReplayToggleOn = false;

        private bool _isSterlingSimulationToggleOn = false;

        /// <summary>
        /// One NLog logger, named after this class and shared by every instance.
        /// </summary>
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Logs a banner with the executing assembly's name and version and stores the user name.
        /// No feed is created until a Connect method is called.
        /// </summary>
        public DravilioLoader(string username)
        {
            Log.Info("...........");
            Log.Info(":::::::::::");
            Log.Info("Dravilio Lite");
            Log.Info(":::::::::::");
            Log.Info("Loading {0}, {1} ", Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version.ToString());
            Log.Info("Kites rise highest against the wind - not with it. Winston Churchill");
            Log.Info("User(" + username + ") logged in");

            Username = username;
        }

        #region Properties

        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public IMarketFeedAdaptor MarketFeed
        {
            get { return _marketFeed; }
            set { _marketFeed = value; }
        }

        public ITradingFeedAdaptor TradingFeed
        {
            get { return _tradingFeed; }
            set { _tradingFeed = value; }
        }

        public FractionManagement Fraction
        {
            get { return _manageFraction; }
            private set { _manageFraction = value; }
        }

        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        public bool IsSterlingTraderToggleOn
        {
            get { return _isSterlingTraderToggleOn; }
            private set { _isSterlingTraderToggleOn = value; }
        }

        public bool IsBatsReplayToggleOn
        {
            get { return _isBatsReplayToggleOn; }
            private set { _isBatsReplayToggleOn = value; }
        }

        public bool IsSterlingSimulationToggleOn
        {
            get { return _isSterlingSimulationToggleOn; }
            private set { _isSterlingSimulationToggleOn = value; }
        }

        /// <summary>
        /// Reads the view through the FractionManagement type itself rather than the Fraction
        /// instance, so it does not need Connect_SterlingSimulation to have run.
        /// </summary>
        public System.Windows.Data.ListCollectionView FractionView
        {
            get { return FractionManagement.Strategies.View; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true both when it connects and when the replay toggle is already on. It returns
        /// false only when a Start call fails, and it leaves the toggle off in that case so a later
        /// call tries again with new adaptors.
        /// </summary>
        internal Boolean Connect_BatsReplay()
        {
            // Holding the lock on the instance stops two concurrent calls from both passing the
            // toggle check and starting two sets of feeds.
            lock (this)
            {
                if (!IsBatsReplayToggleOn)
                {
                    Log.Info("Connecting Bats Replay");
                    var marketData = new PitchFileMarketFeedAdaptor();
                    var tradingSimulator = new TradingSimulator();

                    // MarketFeed and TradingFeed are only assigned after both Start calls succeed.
                    // A failed start leaves the earlier values in place, and stops the market feed
                    // it started, which Exit does not see.
                    if (!marketData.Start())
                        return false;

                    if (!tradingSimulator.Start())
                    {
                        marketData.Stop();
                        return false;
                    }

                    MarketFeed = marketData;
                    TradingFeed = tradingSimulator;

                    var securities = new ConcurrentDictionary<string, StockSecurity>();
                    var testdata = new BatsReplayTestData(securities);

                    IsBatsReplayToggleOn = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false when its toggle is already on, unlike Connect_BatsReplay, so true means
        /// this call started both adaptors. For example, a first successful call returns true and a
        /// second returns false with nothing changed.
        /// </summary>
        public Boolean Connect_Sterling()
        {
            lock (this)
            {
                if (!IsSterlingTraderToggleOn)
                {
                    Log.Info("Connecting Sterling");
                    try
                    {
                        var quoteAdaptor = new QuoteAdaptor("SterlingTrader");
                        var orderAdaptor = new OrderAdaptor("SterlingTrader");

                        // The wrapper's managers are set before either Start runs, so they already
                        // point at these adaptors even when a Start then fails and the method
                        // returns false.
                        SterlingWrapper.QuoteManager = quoteAdaptor;
                        SterlingWrapper.OrderManager = orderAdaptor;

                        // A Start that returns false throws nothing, so it bypasses the catch and
                        // logs no error.
                        if (!quoteAdaptor.Start())
                            return false;

                        if (!orderAdaptor.Start())
                        {
                            quoteAdaptor.Stop();
                            return false;
                        }

                        MarketFeed = quoteAdaptor;
                        TradingFeed = orderAdaptor;

                        var securities = new ConcurrentDictionary<string, StockSecurity>();
                        var testdata = new SterlingTestData(securities);

                        IsSterlingTraderToggleOn = true;

                        return true;
                    }
                    catch (Exception e)
                    {
                        // Any exception is logged and ends in a false return with the flag left off.
                        Log.Error(e, "Connecting Sterling failed");
                        IsSterlingTraderToggleOn = false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the same contract as Connect_Sterling: it returns true only when this call
        /// starts both sides, and false when the toggle is already on, a Start fails or anything
        /// throws. Only QuoteManager is set on the wrapper here, because orders go to a
        /// TradingSimulator.
        /// </summary>
        public Boolean Connect_SterlingSimulation()
        {
            lock (this)
            {
                if (!IsSterlingSimulationToggleOn)
                {
                    Log.Info("Connecting Sterling");
                    try
                    {
                        var quoteAdaptor = new QuoteAdaptor("SterlingTrader");
                        SterlingWrapper.QuoteManager = quoteAdaptor;

                        var tradingSimulator = new TradingSimulator();

                        if (!quoteAdaptor.Start())
                            return false;

                        if (!tradingSimulator.Start())
                        {
                            quoteAdaptor.Stop();
                            return false;
                        }

                        MarketFeed = quoteAdaptor;
                        TradingFeed = tradingSimulator;

                        var securities = new ConcurrentDictionary<string, StockSecurity>();
                        var testdata = new SterlingTestData(securities);

                        // Fraction is built after both feeds have started and uses the same quote
                        // adaptor that is published as MarketFeed. If this constructor or
                        // AddOrUpdate throws, the feeds stay started and published while the
                        // toggle stays off.
                        Fraction = new FractionManagement(quoteAdaptor, testdata);
                        // Registers one entry with the two symbols, keyed by a Guid that is newly
                        // generated on each successful call.
                        Fraction.AddOrUpdate(Guid.NewGuid(), "XTA.LN", "RIO.LN");

                        IsSterlingSimulationToggleOn = true;

                        return true;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Connecting Sterling Simulation failed");
                        IsSterlingSimulationToggleOn = false;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Stops the market feed before the trading feed. The null checks cover the case where no
        /// Connect method has ever succeeded, and the toggles keep their values.
        /// </summary>
        internal void Exit()
        {
            Log.Info("Shutting down Sterling API");
            // Exceptions from Stop are swallowed so the other feed is still stopped and the
            // termination lines are still logged.
            try
            {
                if (MarketFeed != null)
                    MarketFeed.Stop();
            }
            catch { }
            try
            {
                if (TradingFeed != null)
                    TradingFeed.Stop();
            }
            catch { }

            Log.Info("{0} Terminated", Assembly.GetExecutingAssembly().GetName().Name);
            Log.Info(":::::::");
            Log.Info(".......");
        }

        internal void BatsReplay_LoadFile(string filename)
        {
        }

        #endregion
    }
}
