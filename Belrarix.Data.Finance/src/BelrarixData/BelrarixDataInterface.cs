/*
 * Buffers intraday quote updates in memory and bulk-writes them to a SQL Server table, and also
 * lists the distinct symbols already stored there through a LINQ data context. The first
 * QueueQuoteUpdate call creates the bulk copy object, an in-memory DataTable and a
 * below-normal-priority thread. After that, producers add rows under a lock on that table, while
 * the thread checks about once a second, swaps the rows out and writes them. A batch goes out once
 * more than 200 rows wait, once the row count has stayed the same for 30 checks, or while a flush
 * count is pending; failed batches are put back for retry, and three failures in a row stop the
 * loop. Dispose stops the loop, waits for the thread and writes whatever rows are left.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;

using System.Linq;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;

#endregion
namespace Belrarix.Data.Finance.BelrarixData
{
  /// <summary>
  /// Producers call QueueQuoteUpdate from any thread, and the flush thread and Dispose drain the
  /// rows; the events are raised on the flush thread or on the thread calling Dispose.
  /// </summary>
  public class BelrarixDataInterface : IDisposable
  {
    /// <summary>
    /// Serves only the symbol query; the bulk copy opens its own connection from the stored string.
    /// </summary>
    private BelrarixDataContext _linq;
    // ** dbo.PricesIntraday BULK COPY UTILIY 
    private const string TABLELASTS = "Belrarix.dbo.dravilio_PricesIntraday";
    /// <summary>
    /// The flush starts once the count exceeds this value, so at 201 waiting rows, not 200.
    /// </summary>
    private const int MAX_LASTS_FLUSH = 200;
    /// <summary>
    /// Counts consecutive failures only, because a successful write resets the count to zero.
    /// </summary>
    private const int MAX_BULKCOPY_FAILURES = 3;

    /// <summary>
    /// Started when the object is constructed, so the first batch's collection time runs from
    /// construction rather than from the first quote.
    /// </summary>
    private System.Diagnostics.Stopwatch _stopwatchBulkWrites = System.Diagnostics.Stopwatch.StartNew();
    private static readonly NLog.Logger Log = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Receives the number of rows in a batch and how long they took to collect.
    /// </summary>
    public event Action<int, TimeSpan> OnBulkCollectionStatistic;
    /// <summary>
    /// Receives the number of rows written and the time taken by WriteToServer, with a zero reading
    /// raised to 1 ms.
    /// </summary>
    public event Action<int, TimeSpan> OnBulkWriteStatistic;
    public event Action<string> OnBulkWriteFailure;
    public event Action<string> OnBulkCopyShutdown;


    private string _dbConnectionString;
    private DataTable _dataTablePricesIntraday;
    private SqlBulkCopy _bulkCopy;
    private System.Threading.Thread _rowDataQueueThread;
    /// <summary>
    /// Set by InitialiseBulkCopy and cleared by Dispose or by the flush thread after repeated
    /// failures; once it is cleared with a bulk copy in place, new quotes are dropped.
    /// </summary>
    private volatile bool _continueBulkInsert;
    private long _counterBulkRowsWritten;
    private long _counterTotalUpdates;
    /// <summary>
    /// Any value above zero forces a flush and skips the one-second sleep; it is decremented once
    /// per loop pass.
    /// </summary>
    private volatile int _flushCounter = 0;
    private DateTime _counterUpdateTimestamp;


    /// <summary>
    /// Nothing bulk-related is created here; that waits for the first quote.
    /// </summary>
    public BelrarixDataInterface(string connection)
    {
      _dbConnectionString = connection;
      _linq = new BelrarixDataContext(connection);
      return;
    }

    public void Dispose()
    {
      _linq.Dispose();
      // Clearing the flag lets the background loop leave at its next check; once it has, the
      // remaining rows are written under the table lock and the bulk copy object is closed.
      _continueBulkInsert = false;
      if (_bulkCopy != null)
      {
        // Join waits for the loop to notice the cleared flag, which can take up to a one-second
        // sleep plus a write in progress.
        _rowDataQueueThread.Join();
        // This runs only after the thread has ended, so the table and stopwatch are no longer
        // shared when the final write is made.
        DisposeBulkCopy();
        _bulkCopy.Close();
      }
      return;
    }



    /// <summary>
    /// Any exception is swallowed and false is returned, and the list may already hold the symbols
    /// added before the failure.
    /// </summary>
    public bool TryGetStocksFromPricesIntraday(out List<IStock> stocks)
    {
      stocks = new List<IStock>();
      try
      {
        // Distinct is part of the query, so each symbol is read once; every stock is tagged with a
        // non-specific market.
        foreach (string symbol in (from a in _linq.dravilio_PricesIntradays select a.Symbol).Distinct())
        {
          stocks.Add(new StockSecurity(symbol, MarketMIC.NonSpecific)); ;
        }
        return true;
      }
      catch { }
      return false;
    }


    public string FeedName { get { return "BelrarixDataInterface"; } }

    /// <summary>
    /// Interlocked.Read gives an atomic 64-bit read to match the Interlocked increment made by
    /// producers.
    /// </summary>
    public long BulkPriceTotalUpdates { get { return System.Threading.Interlocked.Read(ref _counterTotalUpdates); } }

    /// <summary>
    /// Counts only rows whose write succeeded, whether written by the flush thread or by Dispose.
    /// </summary>
    public long BulkPriceBulkRowsWritten { get { return _counterBulkRowsWritten; } }

    public DateTime BulkPriceUpdateTime { get { return _counterUpdateTimestamp; } }

    // Synchronised, so producers sending their first updates at once create one bulk copy
    // object, one table and one thread between them.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private void InitialiseBulkCopy()
    {
      // The flag is set even when the objects already exist, so a second producer that raced here
      // changes nothing else.
      _continueBulkInsert = true;
      if (_bulkCopy == null)
      {
        _bulkCopy = new SqlBulkCopy(_dbConnectionString);
        _flushCounter = 0;
        _counterBulkRowsWritten = 0;
      }

      if (_dataTablePricesIntraday == null)
      {
        // The table's name is also the bulk copy destination. With no column mappings set,
        // SqlBulkCopy matches columns by position, so the order of these columns has to follow the
        // destination table.
        _dataTablePricesIntraday = new DataTable(TABLELASTS);

        DataColumn column;

        column = new DataColumn("UpdateDate", Type.GetType("System.DateTime"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("UpdateTime", Type.GetType("System.TimeSpan"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("Symbol", Type.GetType("System.String"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("Phase", Type.GetType("System.String"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("LastPrice", Type.GetType("System.Decimal"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("LastVolume", Type.GetType("System.Int64"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("LastUpdated", Type.GetType("System.Boolean"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("BidPrice", Type.GetType("System.Decimal"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("BidVolume", Type.GetType("System.Int64"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("BidUpdated", Type.GetType("System.Boolean"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("AskPrice", Type.GetType("System.Decimal"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("AskVolume", Type.GetType("System.Int64"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);

        column = new DataColumn("AskUpdated", Type.GetType("System.Boolean"));
        column.AllowDBNull = false;
        _dataTablePricesIntraday.Columns.Add(column);
      }

      // Only one background thread is ever started per instance, once the table it reads exists.
      if (_rowDataQueueThread == null)
      {
        _rowDataQueueThread = new System.Threading.Thread(ProcessBulkCopyQueue);
        _rowDataQueueThread.Name = this.FeedName;
        _rowDataQueueThread.Priority = System.Threading.ThreadPriority.BelowNormal;
        _rowDataQueueThread.Start();
      }
    }
    /// <summary>
    /// Makes the final write of the rows still buffered. If the write fails, those rows stay in the
    /// table and the failure is reported but not retried.
    /// </summary>
    private void DisposeBulkCopy()
    {
      long duration = 1;

      Log.Info("DisposeBulkCopy saving remaining data");
      
      _stopwatchBulkWrites.Stop();
      // A zero reading is raised to 1 ms, so the reported duration is never zero.
      duration = _stopwatchBulkWrites.ElapsedMilliseconds == 0 ? 1 : (_stopwatchBulkWrites.ElapsedMilliseconds);
      _stopwatchBulkWrites.Reset();
      
      lock (_dataTablePricesIntraday)
      {
        if (Log.IsInfoEnabled)
        {
          Log.Info("{0} price updates collected in {1:0.00} seconds", _dataTablePricesIntraday.Rows.Count, duration / 1000.0);
        }
        if (OnBulkCollectionStatistic != null) { OnBulkCollectionStatistic(_dataTablePricesIntraday.Rows.Count, TimeSpan.FromMilliseconds(duration)); }

        _bulkCopy.DestinationTableName = TABLELASTS;
        try
        {
          _stopwatchBulkWrites.Start();
          _bulkCopy.WriteToServer(_dataTablePricesIntraday);
          _stopwatchBulkWrites.Stop();
          duration = _stopwatchBulkWrites.ElapsedMilliseconds == 0 ? 1 : (_stopwatchBulkWrites.ElapsedMilliseconds);

          if (Log.IsInfoEnabled)
          {
            Log.Info("{0} price updates saved to database in {1} milliseconds", _dataTablePricesIntraday.Rows.Count, duration);
          }
          if (OnBulkWriteStatistic != null) { OnBulkWriteStatistic(_dataTablePricesIntraday.Rows.Count, TimeSpan.FromMilliseconds(duration)); }
          _counterBulkRowsWritten += _dataTablePricesIntraday.Rows.Count;
          _dataTablePricesIntraday.Rows.Clear();
        }
        catch (Exception ex)
        {
          Log.Error("Failed to bulk write price updates to server, error message was: " + ex.Message);
          string message = string.Format("{0:O} {1}", DateTime.Now, ex.Message);
          if (OnBulkWriteFailure != null) OnBulkWriteFailure(message);
        }

        _stopwatchBulkWrites.Reset();
      }
    }

    /// <summary>
    /// The first call creates the buffer and thread. The double-to-decimal casts throw on NaN,
    /// infinity or out-of-range values, and that exception, like any other while building the row,
    /// is logged at debug level and the row is lost.
    /// </summary>
    public void QueueQuoteUpdate(DateTime timeStamp, string symbol, string phase, double lastPrice, int lastSize, bool lastUpdated, double bidPrice, int bidSize, bool bidUpdated, double askPrice, int askSize, bool askUpdated)
    {
 
      DataRow row;
      if (!this._continueBulkInsert)
      {
        if (_bulkCopy == null) 
        {
          this.InitialiseBulkCopy(); 
        }
        else
        {
          return;
        }
      }

      // The counter and timestamp are updated before the row is built, so a quote whose row is
      // lost still counts toward BulkPriceTotalUpdates.
      System.Threading.Interlocked.Increment(ref _counterTotalUpdates);
      _counterUpdateTimestamp = timeStamp;

      try
      {
        
        // The row is built under the lock too, as NewRow and its fields use the table's record
        // storage that the flush thread's copy-and-clear changes.
        lock (_dataTablePricesIntraday)
        {
          row = _dataTablePricesIntraday.NewRow();
          row["UpdateDate"] = timeStamp.Date;
          row["UpdateTime"] = timeStamp.TimeOfDay;
          row["Symbol"] = symbol;
          row["Phase"] = phase.ToString();
          row["LastPrice"] = (decimal)lastPrice;
          // The int sizes widen into the Int64 volume columns.
          row["LastVolume"] = lastSize;
          row["LastUpdated"] = lastUpdated;
          row["BidPrice"] = (decimal)bidPrice;
          row["BidVolume"] = bidSize;
          row["BidUpdated"] = bidUpdated;
          row["AskPrice"] = (decimal)askPrice;
          row["AskVolume"] = askSize;
          row["AskUpdated"] = askUpdated;

          _dataTablePricesIntraday.Rows.Add(row);
        }
      }
      catch (Exception ex) 
      {
        Log.Debug("QueueQuoteUpdate Lost data point due to " + ex.Message); 
      }
    }

    /// <summary>
    /// Runs until the flag is cleared, or until too many writes fail in a row.
    /// </summary>
    private void ProcessBulkCopyQueue()
    {
      int waitCount = 30; // Save every 30 seconds
      int rowLast = 0;
      // Counts consecutive one-second checks in which the row count has not changed; a change in
      // the count resets it.
      int waitSeconds = 0;
      int failCount = 0;
      long duration = 1;
      DataTable localCopyPricesIntraday;
      string message;


      while (_continueBulkInsert)
      {
        // For example, with 5 rows buffered and nothing new arriving, the first check records 5,
        // the next 30 checks take waitSeconds to 30, and the following pass flushes. The row count
        // here is read outside the lock.
        if ((_dataTablePricesIntraday.Rows.Count > MAX_LASTS_FLUSH) || (waitSeconds >= waitCount) || (_flushCounter > 0))
        {
          _stopwatchBulkWrites.Stop();
          duration = _stopwatchBulkWrites.ElapsedMilliseconds == 0 ? 1 : (_stopwatchBulkWrites.ElapsedMilliseconds);
          _stopwatchBulkWrites.Reset();

          lock (_dataTablePricesIntraday)
          {
            // Only the copy-and-clear is done under the lock, so producers wait for the copy but
            // not for the network write.
            localCopyPricesIntraday = _dataTablePricesIntraday.Copy();
            _dataTablePricesIntraday.Rows.Clear();
          }

          if (Log.IsInfoEnabled)
          {
            Log.Info("{0} Price updates collected in {1:0.00} seconds", localCopyPricesIntraday.Rows.Count, duration / 1000.0);
          }
          if (OnBulkCollectionStatistic != null) { OnBulkCollectionStatistic(localCopyPricesIntraday.Rows.Count, TimeSpan.FromMilliseconds(duration)); }

          _bulkCopy.DestinationTableName = TABLELASTS;

          try
          {
            _stopwatchBulkWrites.Start();
            _bulkCopy.WriteToServer(localCopyPricesIntraday);
            _stopwatchBulkWrites.Stop();
            duration = _stopwatchBulkWrites.ElapsedMilliseconds == 0 ? 1 : (_stopwatchBulkWrites.ElapsedMilliseconds);

            if (Log.IsInfoEnabled)
            {
              Log.Info("{0} Price updates saved to database in {1} milliseconds", localCopyPricesIntraday.Rows.Count, duration);
            }
            if (OnBulkWriteStatistic != null) { OnBulkWriteStatistic(localCopyPricesIntraday.Rows.Count, TimeSpan.FromMilliseconds(duration)); }
            _counterBulkRowsWritten += localCopyPricesIntraday.Rows.Count;
            failCount = 0;
          }
          catch (Exception ex) 
          {
            Log.Error("Failed to bulk write price updates to server, error message was: " + ex.ToString());
                        
            // The message is formatted before failCount is incremented, so the first failure
            // reports 0.
            message = string.Format("{0:O} Fail {1} of {2} for {3}", DateTime.Now, failCount, MAX_BULKCOPY_FAILURES, ex.Message);

            lock (_dataTablePricesIntraday)
            {
              // Failed rows are merged back so they are retried with the next batch, alongside
              // rows queued in the meantime, or by the write Dispose makes once the loop stops.
              _dataTablePricesIntraday.Merge(localCopyPricesIntraday);
            }

            // On the third consecutive failure the loop ends, with the failed rows left in the
            // table for Dispose's final write; after this, QueueQuoteUpdate drops new quotes
            // because the bulk copy already exists.
            if (++failCount >= MAX_BULKCOPY_FAILURES)
            {
              Log.Error("To many attempts to bulk copy failed so stopping bulk copy"); 
              this._continueBulkInsert = false;

              if (OnBulkWriteFailure != null) OnBulkWriteFailure(message);
              if (OnBulkCopyShutdown != null) OnBulkCopyShutdown(message);
              return;
            }

            if (OnBulkWriteFailure != null) OnBulkWriteFailure(message);
          }
          localCopyPricesIntraday.Clear();
          _stopwatchBulkWrites.Reset();
          // The stopwatch is restarted so the next batch's collection time is measured from this
          // point.
          _stopwatchBulkWrites.Start();
          waitSeconds = 0;
          // Resetting rowLast means the next check treats any buffered rows as a change, so the
          // idle count starts again.
          rowLast = 0;
        }
        else  // waiting for more data 
        {
          if (_dataTablePricesIntraday.Rows.Count > 0)
          {
            if (_dataTablePricesIntraday.Rows.Count == rowLast)
            {
              waitSeconds++;
            }
            else
            {
              waitSeconds = 0;
              rowLast = _dataTablePricesIntraday.Rows.Count;
            }
          }
        }

        if (_flushCounter > 0) _flushCounter--;
        // The sleep sets the pace of roughly one check per second that waitSeconds counts; while a
        // flush is pending, the loop runs again without sleeping.
        if (_flushCounter == 0) System.Threading.Thread.Sleep(1000);
      }
    }
  }
}
