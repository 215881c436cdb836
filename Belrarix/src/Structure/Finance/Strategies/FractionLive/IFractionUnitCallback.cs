/*
 * Callback receiving a FractionUnit when it completes or when it fails.
 */
namespace Belrarix.Structure.Finance.Strategies.FractionLive
{
    public interface IFractionUnitCallback
    {
        void OnFractionUnitComplete(FractionUnit unit);

        void OnFractionUnitFailed(FractionUnit unit);
    }
}
