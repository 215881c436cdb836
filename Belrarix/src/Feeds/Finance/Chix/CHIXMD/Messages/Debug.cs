using System;

namespace Belrarix.Feeds.Finance.Chix.CHIXMD.Messages
{
    /// <summary>
    /// Debug text message. It uses the same single-instance pattern as the other message types.
    /// </summary>
    public class Debug : IMessage
    {
        public String Text;

        private Debug()
        {
        }
        /// <summary>
        /// Returns this processing instance. This Message Parser supports Zero Allocation Concurrent processing so that there is no Garbage Collection on the Application heap.
        /// </summary>
        public static Debug GetInstance()
        {
            return m_instance;
        }
        /// <summary>
        /// Returns this processing instance. This Message Parser supports Zero Allocation Concurrent processing so that there is no Garbage Collection on the Application heap.
        /// </summary>
        public static Debug GetInstance(String text)
        {
            // Overwrites the text on the shared instance, so every earlier holder of the returned
            // object now sees this text.
            m_instance.Text = text;
            return m_instance;
        }

        public char MessageType { get { return '+'; } }

        public override string ToString()
        {
            return "IMessage->Debug:Text=" + Text;
        }


        private static Debug m_instance = new Debug();
    }
}
