using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Belrarix.Data.Finance.LiquidTickData;
using Belrarix.Objects.Finance;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Prices;

namespace Belrarix.Data.Finance.LiquidTickData
{
	public class LiquidTickDataInterface : IDisposable
	{
		private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

		private const string TABLELASTS = "LiquidView.dbo.PricesIntradayTrades";

		private const string TABLEQUOTES = "LiquidView.dbo.PricesIntradayQuotes";

		private const int MAX_LASTS_FLUSH = 50;

		private LiquidTickDataTEST01DataContext _linq;
		private DataTable _dataTableLast;
		private DataTable _dataTableQuote;
		private SqlBulkCopy _bulkCopy;
		private Thread _rowDataQueueThread;
		private volatile bool _continueBulkInsert;
		private long _counterLasts;
		private int _flushCounter;

		public LiquidTickDataInterface()
		{
			_linq = new LiquidTickDataTEST01DataContext();
			_continueBulkInsert = true;
			_flushCounter = 0;
			_counterLasts = 0L;

			// The bulk copier gets its own connection built from the LINQ context's connection
			// string.
			_bulkCopy = new SqlBulkCopy(_linq.Connection.ConnectionString);

			InitialiseBulkCopy();
		}

		public void Dispose()
		{
			_linq.Dispose();
			// Two flush passes are asked for before the loop is told to stop, so one is still left
			// if the loop is past its flush check; the thread is joined, so the rows still queued
			// are written before the bulk copier is closed.
			_flushCounter = 2;
			_continueBulkInsert = false;
			_rowDataQueueThread.Join();
			_bulkCopy.Close();
		}

		public event Action<int, TimeSpan> OnDatabaseWriteLasts;

		public string FeedName { get { return "LiquidTickDataInterface"; } }

		void InitialiseBulkCopy()
		{
			if (_dataTableLast == null)
			{
				_dataTableLast = new DataTable(TABLELASTS);
				DataColumn column = new DataColumn("UpdateDate", typeof(DateTime)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
				column = new DataColumn("UpdateTime", typeof(TimeSpan)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
				column = new DataColumn("Symbol", typeof(string)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
				column = new DataColumn("LastPrice", typeof(decimal)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
				column = new DataColumn("LastVolume", typeof(long)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
				column = new DataColumn("Phase", typeof(string)); column.AllowDBNull = false; _dataTableLast.Columns.Add(column);
			}

			if (_dataTableQuote == null)
			{
				// The columns of dbo.PricesIntradayQuotes in its order, as the bulk copy maps them by position.
				_dataTableQuote = new DataTable(TABLEQUOTES);
				foreach (var c in new[] { ("UpdateDate", typeof(DateTime)), ("UpdateTime", typeof(TimeSpan)), ("Symbol", typeof(string)), ("Phase", typeof(string)),
					("LastPrice", typeof(decimal)), ("LastVolume", typeof(long)), ("LastUpdated", typeof(bool)),
					("BidPrice", typeof(decimal)), ("BidVolume", typeof(long)), ("BidUpdated", typeof(bool)),
					("AskPrice", typeof(decimal)), ("AskVolume", typeof(long)), ("AskUpdated", typeof(bool)) })
				{
					_dataTableQuote.Columns.Add(new DataColumn(c.Item1, c.Item2) { AllowDBNull = false });
				}
			}

			// The background thread starts from the constructor and runs until Dispose clears
			// _continueBulkInsert and the flushes it asks for are done.
			if (_rowDataQueueThread == null)
			{
				_rowDataQueueThread = new Thread(ProcessBulkCopyQueue);
				_rowDataQueueThread.Name = FeedName;
				_rowDataQueueThread.Priority = ThreadPriority.BelowNormal;
				_rowDataQueueThread.Start();
			}
		}

		public bool QueueBulkInsertLastPrice(IStock stock, PriceVolume last)
		{
			try
			{
				if (_continueBulkInsert)
				{
					// A row is queued only while the loop is running; after Dispose new prices are
					// silently dropped. The row is built under the lock too, as NewRow and its
					// fields use the table's record storage that the loop copies and clears.
					lock (_dataTableLast)
					{
						DataRow dr = _dataTableLast.NewRow();
						dr["UpdateDate"] = last.TimeStamp.Date;
						dr["UpdateTime"] = last.TimeStamp.TimeOfDay;
						dr["Symbol"] = stock.Symbol;
						dr["LastPrice"] = (decimal)last.Price;
						dr["LastVolume"] = last.Volume;
						dr["Phase"] = stock.Phase.ToString();
						_dataTableLast.Rows.Add(dr);
					}
				}
			}
			catch (Exception ex) { Log.Debug("QueueBulkInsertLastPrice Lost data point due to " + ex.ToString()); }

			// This always returns true, even when the row was dropped or Rows.Add threw.
			return true;
		}

		public void QueueQuoteUpdate(DateTime timeStamp, string symbol, string phase,
			double lastPrice, int lastSize, bool lastUpdated,
			double bidPrice, int bidSize, bool bidUpdated,
			double askPrice, int askSize, bool askUpdated)
		{
			try
			{
				// As with lasts, a quote is queued only while the loop is running. The decimal casts
				// throw for NaN or infinity, which loses the quote.
				if (_continueBulkInsert)
				{
					lock (_dataTableQuote)
					{
						_dataTableQuote.Rows.Add(timeStamp.Date, timeStamp.TimeOfDay, symbol, phase,
							(decimal)lastPrice, lastSize, lastUpdated, (decimal)bidPrice, bidSize, bidUpdated, (decimal)askPrice, askSize, askUpdated);
					}
				}
			}
			catch (Exception ex) { Log.Debug("QueueQuoteUpdate Lost data point due to " + ex.ToString()); }
		}

		/// <summary>
		/// Method to be run in a thread that monitors dataTable queue records and flushes them from the queue. 
		/// </summary>
		void ProcessBulkCopyQueue()
		{
			DataTable localData;
			DataTable localQuotes;

			Stopwatch stopwatchFlush = Stopwatch.StartNew();
			Stopwatch stopwatchBulkWrite = Stopwatch.StartNew();
			// time to wait since we've noticed we're still waiting for a very long time and there's not enought data to flush.
			int flushWait = 120;
			int lastCheckAmount = 0;
			int flushCount = 0;
			long lastFlushTime = 1;

			while (_continueBulkInsert || _flushCounter > 0)
			{
				// A flush starts when more than 50 lasts or 50 quotes are queued, when the row count
				// has stayed the same for 120 one-second checks (about two minutes), or while
				// _flushCounter is positive.
				if (_dataTableLast.Rows.Count > MAX_LASTS_FLUSH || _dataTableQuote.Rows.Count > MAX_LASTS_FLUSH || flushCount >= flushWait || _flushCounter > 0)
				{
					stopwatchFlush.Stop(); stopwatchBulkWrite.Stop();
					// The elapsed time is forced to at least 1 ms, so the value is never zero.
					lastFlushTime = stopwatchBulkWrite.ElapsedMilliseconds == 0 ? 1 : stopwatchBulkWrite.ElapsedMilliseconds;
					stopwatchBulkWrite.Reset();

					Log.Info("{0} Lasts collected in {1:0.00} seconds", _dataTableLast.Rows.Count, lastFlushTime / 1000.0);

					lock (_dataTableLast)
					{
						// Copy and clear happen under the same lock as the producer's Rows.Add, so
						// no row is added between the copy and the clear.
						localData = _dataTableLast.Copy();
						_dataTableLast.Rows.Clear();
					}

					_bulkCopy.DestinationTableName = TABLELASTS;

					try
					{
						stopwatchBulkWrite.Start();
						_bulkCopy.WriteToServer(localData);
						Log.Info("{0} Lasts saved to database in {1} milliseconds", localData.Rows.Count, stopwatchBulkWrite.ElapsedMilliseconds);
						stopwatchBulkWrite.Reset();

						_counterLasts += localData.Rows.Count;
					}
					catch (Exception ex)
					{
						Log.Error("Failed to bulk write Lasts to server, error message was: " + ex.ToString());
						lock (_dataTableLast)
						{
							// On failure the taken rows are merged back into the queue, so they
							// are taken again on a later pass.
							_dataTableLast.Merge(localData);
						}
					}
					localData.Clear();

					// The quotes go the same way to their own table.
					lock (_dataTableQuote)
					{
						localQuotes = _dataTableQuote.Copy();
						_dataTableQuote.Rows.Clear();
					}

					_bulkCopy.DestinationTableName = TABLEQUOTES;

					try
					{
						_bulkCopy.WriteToServer(localQuotes);
						Log.Info("{0} Quotes saved to database", localQuotes.Rows.Count);
					}
					catch (Exception ex)
					{
						Log.Error("Failed to bulk write Quotes to server, error message was: " + ex.ToString());
						lock (_dataTableQuote) { _dataTableQuote.Merge(localQuotes); }
					}

					stopwatchBulkWrite.Start();
					stopwatchFlush.Start();

					lastCheckAmount = 0;
					flushCount = 0;
				}
				else
				{
					int queued = _dataTableLast.Rows.Count + _dataTableQuote.Rows.Count;
					if (queued > 0)
					{
						// The count only counts as idle when it has not changed since the last
						// check; any new row restarts the two-minute wait.
						if (queued == lastCheckAmount) flushCount++;
						else
						{
							flushCount = 0;
							lastCheckAmount = queued;
						}
					}
				}
					
				if (_flushCounter > 0) _flushCounter--;

				// The loop sleeps one second between checks only while _flushCounter is zero, so a
				// positive counter makes it spin without pausing.
				if (_flushCounter == 0) Thread.Sleep(1000);
			}
		}


		public bool TryGetStocks(out List<IStock> stocks)
		{
			stocks = new List<IStock>();
			try
			{
				// Distinct runs in the database, so each symbol appears once, and the query runs
				// only when the foreach enumerates it.
				var symboldata = _linq.PricesIntradayTrades.Select(a => a.Symbol).Distinct();

				foreach (var s in symboldata)
				{
					// Every stock is built with MarketMIC.NULL because the table stores only the
					// symbol.
					stocks.Add(new StockSecurity(s, MarketMIC.NULL));
				}
				return true;
			}
			catch 
			{
			}

			// Any exception is swallowed; the caller sees only false, and stocks may hold a
			// partial list.
			return false;
		}
	}
}
