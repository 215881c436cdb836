namespace Belrarix.Feeds.Finance.Bats.PitchClient.Messages
{
    /// <summary>
    /// A line that failed to parse: what failed and the line itself. One shared instance, as the
    /// other messages.
    /// </summary>
    public class Error : IMessage
    {
        public string Description;
        public string OriginalMessage;

        private static Error _instance = new Error();

        private Error() { }

        public static Error GetInstance(string description, ref string inbound)
        {
            _instance.Description = description;
            _instance.OriginalMessage = inbound;
            return _instance;
        }

        public char MessageType { get { return '.'; } }

        public override string ToString() { return "IMessage->Error:Description=" + Description + ",OriginalMessage=" + OriginalMessage; }
    }
}
