/*
 * Minimal message contract: a one-character type code plus a text form.
 */
namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    public interface IMessage
    {
        char MessageType { get; }

        string ToString();
    }
}
