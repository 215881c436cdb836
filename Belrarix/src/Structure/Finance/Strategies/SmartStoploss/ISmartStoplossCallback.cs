/*
 * Callback for a SmartStoplossOrder, with separate notifications for a fill and for completion.
 */
namespace Belrarix.Structure.Finance.Strategies.SmartStoploss
{
    public interface ISmartStoplossCallback
    {
        /// <summary>
        /// OrderId of the stoploss
        /// </summary>
        string Id { get; }

        void OnSmartStoplossComplete(SmartStoplossOrder order);

        void OnSmartStoplossFill(SmartStoplossOrder order);
    }
}
