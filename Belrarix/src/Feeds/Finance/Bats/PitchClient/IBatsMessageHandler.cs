/*
 * Callback contract with one entry for handled messages and one for failed ones.
 */
using Belrarix.Feeds.Finance.Bats.PitchClient.Messages;

namespace Belrarix.Feeds.Finance.Bats.PitchClient
{
    public interface IBatsMessageHandler
    {
        void ProcessMessage(IMessage message);
        void MessageFailure(IMessage message);
    }
}
