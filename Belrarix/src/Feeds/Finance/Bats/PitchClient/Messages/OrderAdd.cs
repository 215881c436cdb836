namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    /// <summary>
    /// Short 'A' and long 'a' add-order messages: a new resting order on one side of a book.
    /// </summary>
    public class OrderAdd : OrderMessage<OrderAdd>
    {
        public override char MessageType
        {
            get { return 'A'; }
        }
    }
}
