using Belrarix.Feeds.Finance.Trading;
using Belrarix.Structure.Finance.Strategies.Moss;

namespace Belrarix.Structure.Finance.Strategies.FractionLive
{
    /// <summary>
    /// The MossUnit of a FractionStock: the same unit, reporting to IFractionUnitCallback.
    /// </summary>
    public class FractionUnit : MossUnit
    {
        private readonly IFractionUnitCallback _caller;

        /// <summary>
        /// isBuy is the side of the exit order, the opposite of the entry asked at price.
        /// </summary>
        public FractionUnit(FractionStock strategy, ITradingFeedAdaptor tradingFeed, string settings, bool isBuy, decimal price, double exitTarget, uint quantity,
            double phase1RSI, double phase2RSI, double phase3RSI, double phase4RSI, double phase1Price, double phase3Price)
            : base(strategy, strategy.Name, strategy.Account, tradingFeed, settings, isBuy, price, exitTarget, quantity,
                phase1RSI, phase2RSI, phase3RSI, phase4RSI, phase1Price, phase3Price)
        {
            _caller = strategy;
        }

        protected override void ReportComplete()
        {
            _caller.OnFractionUnitComplete(this);
        }

        protected override void ReportFailed()
        {
            _caller.OnFractionUnitFailed(this);
        }
    }
}
