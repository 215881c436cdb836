/*
 * Contract for CHIXMD messages: a one-character type code and a text form.
 */
namespace Belrarix.Feeds.Finance.Chix.CHIXMD.Messages
{
    public interface IMessage
    {
        char MessageType { get; }

        string ToString();
    }
}
