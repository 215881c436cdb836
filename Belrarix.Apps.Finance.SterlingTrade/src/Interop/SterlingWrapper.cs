using System;
using SterlingLib;
using NLog;

namespace Belrarix.Interop.SterlingTrader
{
    /// <summary>
    /// The quote and order managers the program connected to the terminal, and what both
    /// managers ask of the terminal.
    /// </summary>
    public static class SterlingWrapper
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public static QuoteManagement QuoteManager { get; set; }

        public static OrderManagement OrderManager { get; set; }

        /// <summary>
        /// Asks the terminal application whether its API is enabled.
        /// </summary>
        internal static Boolean IsApiEnabled()
        {
            if (new STIApp().IsApiEnabled())
            {
                return true;
            }

            Log.Error("The Sterling Trader API is not enabled");
            return false;
        }

        /// <summary>
        /// Detaching the last event of an object releases its connection point with
        /// Marshal.ReleaseComObject, which throws where there is no COM, or for an object that is
        /// not a COM object (the terminal's stand-in) on Windows; by then every event is detached,
        /// so the caller goes on.
        /// </summary>
        internal static void DetachEvents(Action detach)
        {
            try
            {
                detach();
            }
            catch (Exception e) when (e is PlatformNotSupportedException || e is ArgumentException)
            {
                Log.Debug(e, "Connection point not released");
            }
        }
    }
}
