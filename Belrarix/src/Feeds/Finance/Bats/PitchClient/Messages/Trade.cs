namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    /// <summary>
    /// Short 'P' and long 'p' trade messages: executions of orders that were never shown in the
    /// book.
    /// </summary>
    public class Trade : OrderMessage<Trade>
    {
        public override char MessageType
        {
            get { return 'P'; }
        }
    }
}
