using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Belrarix.Data.Finance.BelrarixData;
using Belrarix.Apps.Finance.SterlingTrader;
using Belrarix.Objects.Finance.Assets.Stock;

namespace Belrarix.Apps.Finance.SterlingQuoteRecorder
{
    /// <summary>
    /// Connects to the price feed on construction and forwards database write statistics, failures
    /// and shutdowns to a bound UI through PropertyChanged and OnShutdown.
    /// </summary>
    public class SterlingQuoteRecorder : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// The check runs after each failed Start, at counts 0 to 3, so the feed is tried 4 times
        /// with about 1s between tries before the constructor gives up and throws.
        /// </summary>
        private int MAX_APICONNECTS = 3;

        public SterlingQuoteRecorder(string connection)
        {
            this.PriceFeed = new QuoteAdaptor("SterlingPriceFeed");

            for( var connectCount = 0; !this.PriceFeed.Start(); connectCount++)
            {
                // Only start the PriceFeed once, then use the existing connection for all other functions.
                // If the price feed connection fails, terminate this thread and retry following connection if allowed.
                System.Threading.Thread.Sleep(1000);
                if (connectCount >= this.MAX_APICONNECTS)
                    throw new InvalidOperationException("The price feed " + this.PriceFeed.FeedName + " did not start");
            }

            // Connection to the database
            this._db = new BelrarixDataInterface(connection);

            // Add a timer to periodically update the Prices/Second and TotalUpdates.
            this._timer = new System.Threading.Timer(this.UpdateData, null, 1000, 1000);
            // The timer is already running, so the first tick can come before the database
            // handlers below are attached.
            this._updateTime = DateTime.Now;
            this._countMessagesPerSecond = 0;

            // Collect the write to DB statistics.
            this._db.OnBulkCollectionStatistic += OnBulkCollectionStatistic;
            this._db.OnBulkWriteStatistic += OnBulkDBWriteStatistic;

            // Collect the write failures and shutdown notices.
            this._db.OnBulkWriteFailure += _db_OnBulkWriteFailure;
            this._db.OnBulkCopyShutdown += OnBulkCopyShutdown;
        }

        #region "INotifyPropertyChanged Interface."

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region "OnShutdown Event"

        public event Action<string> OnShutdown;

        #endregion

        #region Local Parameters

        public QuoteAdaptor PriceFeed { get; private set; }

        public bool IsStarted { get; private set; }

        private BelrarixDataInterface _db;
        private Timer _timer;

        private Int64 _counterMessagesTotal;
        private Int64 _countMessagesPerSecond;
        private DateTime _updateTime;

        private Int64 _countMessagesCollected;
        private Int64 _countMessagesWritten;
        private TimeSpan _timeCollected;
        private TimeSpan _timeWritten;
        private string _failureMessage;

        #endregion

        #region "Properties"

        // The Sterling Price Feed Functions
        public int NumberOfRequests { get { return this.PriceFeed.NumberOfSecurityRequests; } }

        // Counter of all messages received total
        public Int64 TotalUpdates { get { return this._counterMessagesTotal; } }

        // Counter of all messages received per second
        public Int64 PricesPerSecond { get { return this._countMessagesPerSecond; } }

        // Timestamp of last time we collected a price
        public string UpdateTimestamp { get { var db = this._db; return db == null ? null : db.BulkPriceUpdateTime.ToString("s"); } }
        /// <summary>
        /// Each statistic event replaces the last figures rather than adding to them, e.g. "120
        /// updates collected in 0.250s".
        /// </summary>
        public string UpdatesCollected { get { return string.Format("{0} updates collected in {1:F3}s", this._countMessagesCollected, this._timeCollected.TotalSeconds); } }
        public string UpdatesWritten { get { return string.Format("{0} updates written in {1:F3}s", this._countMessagesWritten, this._timeWritten.TotalSeconds); } }
        public string FailureMessage { get { return this._failureMessage; } }

        #endregion

        #region "Methods"

        public void Start()
        {
            // Only start the Quote Feed once per information request, then use the existing connection for all other functions.
            if (!this.IsStarted)
            {
                // Get a list of stocks to add to quotefeed.
                List<IStock> stocks;
                // IsStarted is set even when no stocks are found, so a later Start call never
                // retries the lookup.
                if (this._db.TryGetStocksFromPricesIntraday(out stocks))
                {
                    // The handler is attached before subscribing so the first raw updates already
                    // have a queue to go to.
                    this.PriceFeed.OnRawQuoteUpdate += this._db.QueueQuoteUpdate;

                    // Attach all stocks to the quote recorder.
                    foreach (var s in stocks)
                        this.PriceFeed.SubscribeRawUpdates(s);
                }

                this.IsStarted = true;
            }
        }

        #endregion

        #region "Event Handlers"

        private void OnBulkCopyShutdown(string message)
        {
            if (this.OnShutdown != null)
                this.OnShutdown(message);
        }

        private void _db_OnBulkWriteFailure(string obj)
        {
            // Only the latest failure is kept; each new one overwrites the last.
            this._failureMessage = obj;

            // Update the linked UI
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("FailureMessage"));
            }
        }

        private void OnBulkCollectionStatistic(int count, TimeSpan time)
        {
            this._countMessagesCollected = count;
            this._timeCollected = time;

            // Update the linked UI
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("UpdatesCollected"));
            }
        }

        private void OnBulkDBWriteStatistic(int count, TimeSpan time)
        {
            this._countMessagesWritten = count;
            this._timeWritten = time;

            // Update the linked UI
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("UpdatesWritten"));
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread once a second, so PropertyChanged is raised off the UI
        /// thread.
        /// </summary>
        private void UpdateData(object state)
        {
            Int64 messagesTotal;

            // Bulk price update message update, from one read of _db, which Dispose nulls.
            var db = this._db;
            if (db != null)
            {
                messagesTotal = db.BulkPriceTotalUpdates;
                // The difference between ticks gives the rate, e.g. a total going from 5000 to
                // 5600 gives 600. The first tick counts everything since startup.
                this._countMessagesPerSecond = messagesTotal - this._counterMessagesTotal;
                this._counterMessagesTotal = messagesTotal;
            }

            // Update the linked UI
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs("PricesPerSecond"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("UpdateTimestamp"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("NumberOfRequests"));
                this.PropertyChanged(this, new PropertyChangedEventArgs("TotalUpdates"));
            }
        }

        #endregion

        #region "IDisposable Implementation"

        /// <summary>
        /// The timer is stopped first so no new ticks are queued, then the feed is stopped so
        /// quotes stop reaching _db before it is disposed.
        /// </summary>
        public void Dispose()
        {
            if (this._timer != null)
            {
                this._timer.Dispose();
            }

            if (this.PriceFeed != null)
            {
                this.PriceFeed.Stop();
            }

            if (this._db != null)
            {
                this._db.Dispose();
                // Nulling _db makes a late tick skip its counter read and timestamp and keeps a
                // second Dispose from disposing it again.
                this._db = null;
            }
        }

        #endregion

        /// <summary>
        /// Notify that a property was changed to the linked UI
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
