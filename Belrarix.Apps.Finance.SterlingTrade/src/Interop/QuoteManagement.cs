using SterlingLib;

namespace Belrarix.Interop.SterlingTrader
{
    /// <summary>
    /// The terminal's quote side. Start connects a quote object and hands its updates, snapshots
    /// and shutdown to the PostProcess methods, which a derived class overrides.
    /// </summary>
    public class QuoteManagement
    {
        private STIQuote _quote;

        /// <summary>
        /// Returns false when the terminal's API is not enabled.
        /// </summary>
        public virtual bool Start()
        {
            if (!SterlingWrapper.IsApiEnabled())
            {
                return false;
            }

            _quote = new STIQuote();
            _quote.OnSTIQuoteUpdate += PostProcessQuoteUpdate;
            _quote.OnSTIQuoteSnap += PostProcessQuoteSnapshot;
            _quote.OnSTIShutdown += PostProcessSterlingShutdown;
            return true;
        }

        /// <summary>
        /// Deregisters every symbol and detaches the events.
        /// </summary>
        public virtual void Stop()
        {
            if (_quote == null)
            {
                return;
            }

            _quote.DeRegisterAllQuotes();
            SterlingWrapper.DetachEvents(() =>
            {
                _quote.OnSTIQuoteUpdate -= PostProcessQuoteUpdate;
                _quote.OnSTIQuoteSnap -= PostProcessQuoteSnapshot;
                _quote.OnSTIShutdown -= PostProcessSterlingShutdown;
            });
            _quote = null;
        }

        public virtual void PostProcessQuoteUpdate(ref structSTIQuoteUpdate stiQuoteUpdate)
        {
        }

        public virtual void PostProcessQuoteSnapshot(ref structSTIQuoteSnap stiQuoteSnap)
        {
        }

        public virtual void PostProcessSterlingShutdown()
        {
        }

        /// <summary>
        /// The terminal sends the symbol's quotes from the given exchange, "*" for all of them.
        /// </summary>
        public void RegisterQuote(string symbol, string exchange)
        {
            _quote.RegisterQuote(symbol, exchange);
        }

        public void DeRegisterQuote(string symbol, string exchange)
        {
            _quote.DeRegisterQuote(symbol, exchange);
        }
    }
}
