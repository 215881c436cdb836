/*
 * Describes a CHIXMD error with type code '.', kept as one shared instance: each GetInstance
 * overload that takes arguments rewrites Description and OriginalMessage on that object and
 * returns it.
 */
namespace Belrarix.Feeds.Finance.Chix.CHIXMD.Messages
{
    public class Error : IMessage
    {
        public string Description;
        public string OriginalMessage;

        /// <summary>
        /// The private constructor makes this the only instance, so a later call changes what
        /// earlier holders of the reference read.
        /// </summary>
        private static Error m_instance = new Error();

        private Error() { }

        public static Error GetInstance() { return m_instance; }

        public static Error GetInstance(string description)
        {
            m_instance.Description = description;
            m_instance.OriginalMessage = string.Empty;
            return m_instance;
        }

        public static Error GetInstance(string description, string message)
        {
            m_instance.Description = description;
            m_instance.OriginalMessage = message;
            return m_instance;
        }

        public char MessageType { get { return '.'; } }

        public override string ToString() { return "IMessage->Error:Description=" + Description; }
    }
}
