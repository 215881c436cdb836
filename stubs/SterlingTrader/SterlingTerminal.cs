// Stand-in for the Sterling Trader terminal program: its market, its quote registrations, its
// working orders and its event thread, behind the API objects STIQuote, STIEvents, STIOrder,
// STIOrderMaint and STIApp.
namespace SterlingLib
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// The terminal. Quotes come from the quote file that the appSettings key
    /// SterlingTrader.QuoteFile names (its format is in the README) and from SendQuote. Everything
    /// it sends goes out in order on its own thread, after the call that caused it.
    /// </summary>
    public static class SterlingTerminal
    {
        private const String QUOTE_FILE_SETTING = "SterlingTrader.QuoteFile";

        // Codes as Belrarix.Interop.SterlingTrader's OrderStatus and RejectReason number them.
        private const Int32 STATUS_FILLED = 3, STATUS_CANCELED = 5, STATUS_REPLACED = 6, STATUS_ACCEPTED = 17;
        private const Int32 REJECT_QUANTITY = 1, REJECT_NOT_FOUND = 2;

        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private static readonly Lazy<structSTIQuoteUpdate[]> _quoteFile = new Lazy<structSTIQuoteUpdate[]>(ReadQuoteFile);

        // Touched on the terminal's thread only, so that each change takes effect in turn.
        private static readonly Dictionary<String, HashSet<STIQuoteClass>> _registrations = new Dictionary<String, HashSet<STIQuoteClass>>();
        private static readonly Dictionary<String, structSTIQuoteSnap> _market = new Dictionary<String, structSTIQuoteSnap>();
        private static readonly HashSet<String> _played = new HashSet<String>();
        private static readonly Dictionary<Int32, structSTIOrder> _orders = new Dictionary<Int32, structSTIOrder>();
        private static Int32 _lastRecordId;

        static SterlingTerminal()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Name = "SterlingTerminal";
            thread.Start();
        }

        /// <summary>
        /// Whether the terminal's API is enabled, as STIApp.IsApiEnabled answers; on by default.
        /// </summary>
        public static Boolean ApiEnabled { get; set; } = true;

        /// <summary>
        /// A quote in the quote file's format, sent to the symbol's registrations.
        /// </summary>
        public static void SendQuote(String line)
        {
            structSTIQuoteUpdate update = ParseQuote(line);
            _work.Add(() => Quote(update));
        }

        /// <summary>
        /// Tells every quote and events object with a handler that the terminal is shutting down.
        /// </summary>
        public static void Shutdown()
        {
            _work.Add(() =>
            {
                EventSource<_ISTIQuoteEvents>.RaiseAll(sink => sink.OnSTIShutdown());
                EventSource<_ISTIEventsEvents>.RaiseAll(sink => sink.OnSTIShutdown());
            });
        }

        #region Quotes

        /// <summary>
        /// The registration gets a snapshot of what the terminal knows of the symbol; the first
        /// registration of a symbol plays the quote file's quotes for it.
        /// </summary>
        internal static void Register(STIQuoteClass quote, String symbol)
        {
            _work.Add(() =>
            {
                HashSet<STIQuoteClass> registered;
                if (!_registrations.TryGetValue(symbol, out registered))
                {
                    _registrations[symbol] = registered = new HashSet<STIQuoteClass>();
                }

                registered.Add(quote);
                structSTIQuoteSnap snap;
                if (_market.TryGetValue(symbol, out snap))
                {
                    quote.Raise(sink => sink.OnSTIQuoteSnap(ref snap));
                }

                if (_played.Add(symbol))
                {
                    foreach (structSTIQuoteUpdate update in _quoteFile.Value.Where(quoted => quoted.bstrSymbol == symbol))
                    {
                        Quote(update);
                    }
                }
            });
        }

        /// <summary>
        /// A null symbol deregisters all of the object's symbols.
        /// </summary>
        internal static void DeRegister(STIQuoteClass quote, String symbol)
        {
            _work.Add(() =>
            {
                foreach (KeyValuePair<String, HashSet<STIQuoteClass>> registration in _registrations)
                {
                    if (symbol == null || registration.Key == symbol)
                    {
                        registration.Value.Remove(quote);
                    }
                }
            });
        }

        /// <summary>
        /// Takes the quote into the market (with the day's volume and VWAP), sends it, and fills
        /// the working orders it makes marketable.
        /// </summary>
        private static void Quote(structSTIQuoteUpdate update)
        {
            structSTIQuoteSnap snap;
            _market.TryGetValue(update.bstrSymbol, out snap);
            snap.bstrSymbol = update.bstrSymbol;
            if (update.bBidPrice == 1)
            {
                snap.bBidPrice = 1;
                snap.fBidPrice = update.fBidPrice;
                snap.nBidSize = update.nBidSize;
            }

            if (update.bAskPrice == 1)
            {
                snap.bAskPrice = 1;
                snap.fAskPrice = update.fAskPrice;
                snap.nAskSize = update.nAskSize;
            }

            if (update.bLastPrice == 1 && update.nLastSize > 0)
            {
                Int32 volume = snap.nCumVolume + update.nLastSize;
                snap.fVwap = (snap.fVwap * snap.nCumVolume + update.fLastPrice * update.nLastSize) / volume;
                snap.nCumVolume = volume;
                snap.bLastPrice = 1;
                snap.fLastPrice = update.fLastPrice;
                snap.nLastSize = update.nLastSize;
            }

            _market[update.bstrSymbol] = snap;
            update.fVwap = snap.fVwap;

            HashSet<STIQuoteClass> registered;
            if (_registrations.TryGetValue(update.bstrSymbol, out registered))
            {
                foreach (STIQuoteClass quote in registered)
                {
                    quote.Raise(sink => sink.OnSTIQuoteUpdate(ref update));
                }
            }

            foreach (Int32 recordId in _orders.Where(order => order.Value.bstrSymbol == update.bstrSymbol).Select(order => order.Key).ToList())
            {
                FillIfMarketable(recordId);
            }
        }

        private static structSTIQuoteUpdate[] ReadQuoteFile()
        {
            String path = ConfigurationManager.AppSettings[QUOTE_FILE_SETTING];
            if (String.IsNullOrEmpty(path))
            {
                return new structSTIQuoteUpdate[0];
            }

            return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, path))
                .Where(line => line.Trim().Length > 0).Select(ParseQuote).ToArray();
        }

        private static structSTIQuoteUpdate ParseQuote(String line)
        {
            String[] fields = line.Split((Char[])null, StringSplitOptions.RemoveEmptyEntries);
            structSTIQuoteUpdate update = new structSTIQuoteUpdate();
            update.bstrSymbol = fields[0];
            update.bstrBidExch = fields[1];
            update.bBidPrice = (Int16)(fields[2] == "-" ? 0 : 1);
            update.fBidPrice = Number(fields[2]);
            update.nBidSize = (Int32)Number(fields[3]);
            update.bstrAskExch = fields[4];
            update.bAskPrice = (Int16)(fields[5] == "-" ? 0 : 1);
            update.fAskPrice = Number(fields[5]);
            update.nAskSize = (Int32)Number(fields[6]);
            update.bLastPrice = (Int16)(fields[7] == "-" ? 0 : 1);
            update.fLastPrice = Number(fields[7]);
            update.nLastSize = (Int32)Number(fields[8]);
            return update;
        }

        private static Double Number(String field)
        {
            return field == "-" ? 0 : Double.Parse(field, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Orders

        internal static Int32 SubmitOrder(structSTIOrder order)
        {
            _work.Add(() => Accept(order));
            return 0;
        }

        internal static Int32 ReplaceOrder(structSTIOrder order, Int32 oldRecordId, String oldClOrderId)
        {
            _work.Add(() => Replace(order, oldRecordId, oldClOrderId));
            return 0;
        }

        internal static Int32 CancelOrder(Int32 recordId, String clOrderId, String newClOrderId)
        {
            _work.Add(() => Cancel(recordId, clOrderId, newClOrderId));
            return 0;
        }

        private static void Accept(structSTIOrder order)
        {
            if (order.nQuantity <= 0)
            {
                Reject(order.bstrClOrderId, REJECT_QUANTITY, "Quantity must be positive");
                return;
            }

            Int32 recordId = ++_lastRecordId;
            _orders[recordId] = order;
            Update(recordId, order, STATUS_ACCEPTED, 0, order.nQuantity, "Accepted");
            FillIfMarketable(recordId);
        }

        /// <summary>
        /// The replacement is a new working order, with a new record id, in place of the old one.
        /// </summary>
        private static void Replace(structSTIOrder order, Int32 oldRecordId, String oldClOrderId)
        {
            Int32 oldId = FindOrder(oldRecordId, oldClOrderId);
            if (oldId == 0)
            {
                Reject(order.bstrClOrderId, REJECT_NOT_FOUND, "Order not found");
                return;
            }

            _orders.Remove(oldId);
            Int32 recordId = ++_lastRecordId;
            _orders[recordId] = order;
            Update(recordId, order, STATUS_REPLACED, 0, order.nQuantity, "Replaced");
            FillIfMarketable(recordId);
        }

        private static void Cancel(Int32 recordId, String clOrderId, String newClOrderId)
        {
            Int32 id = FindOrder(recordId, clOrderId);
            if (id == 0)
            {
                Reject(newClOrderId, REJECT_NOT_FOUND, "Order not found");
                return;
            }

            structSTIOrder order = _orders[id];
            _orders.Remove(id);
            order.bstrClOrderId = newClOrderId;
            Update(id, order, STATUS_CANCELED, 0, 0, "Canceled");
        }

        /// <summary>
        /// A buy fills at its limit price once the ask is at or below it, a sell once the bid is at
        /// or above it.
        /// </summary>
        private static void FillIfMarketable(Int32 recordId)
        {
            structSTIOrder order = _orders[recordId];
            structSTIQuoteSnap snap;
            if (_market.TryGetValue(order.bstrSymbol, out snap)
                && (order.bstrSide == "B" ? snap.bAskPrice == 1 && snap.fAskPrice <= order.fLmtPrice
                                          : snap.bBidPrice == 1 && snap.fBidPrice >= order.fLmtPrice))
            {
                _orders.Remove(recordId);
                Update(recordId, order, STATUS_FILLED, order.nQuantity, 0, "Filled");
            }
        }

        /// <summary>
        /// The working order with this record id, else the one with this client order id; 0 if
        /// none.
        /// </summary>
        private static Int32 FindOrder(Int32 recordId, String clOrderId)
        {
            return _orders.ContainsKey(recordId) ? recordId : _orders.FirstOrDefault(order => order.Value.bstrClOrderId == clOrderId).Key;
        }

        private static void Update(Int32 recordId, structSTIOrder order, Int32 status, Int32 filled, Int32 leaves, String message)
        {
            structSTIOrderUpdate update = new structSTIOrderUpdate();
            update.bstrClOrderId = order.bstrClOrderId;
            update.nOrderRecordId = recordId;
            update.nOrderStatus = status;
            update.nQuantity = order.nQuantity;
            update.fLmtPrice = order.fLmtPrice;
            update.nCumExecQuantity = filled;
            update.nLvsQuantity = leaves;
            update.fAvgExecPrice = filled > 0 ? order.fLmtPrice : 0;
            update.bstrUpdateTime = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            update.bstrLogMessage = message;
            EventSource<_ISTIEventsEvents>.RaiseAll(sink => sink.OnSTIOrderUpdate(ref update));
        }

        private static void Reject(String clOrderId, Int32 reason, String text)
        {
            structSTIOrderReject reject = new structSTIOrderReject();
            reject.bstrClOrderId = clOrderId;
            reject.nRejectReason = reason;
            reject.bstrText = text;
            EventSource<_ISTIEventsEvents>.RaiseAll(sink => sink.OnSTIOrderReject(ref reject));
        }

        #endregion

        /// <summary>
        /// The terminal's thread. A client's handler that throws is its own fault, as over COM, and
        /// does not stop the terminal.
        /// </summary>
        private static void Run()
        {
            foreach (Action work in _work.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("SterlingTerminal: " + e);
                }
            }
        }
    }
}
