using System;
using System.Configuration;
using System.IO;

namespace Belrarix.Apps.Finance.SterlingQuoteRecorder
{
    /// <summary>
    /// Records the terminal's quotes for the symbols in dravilio_PricesIntraday until end of input
    /// or Ctrl+C.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Builds the recorder on the config file's Belrarix connection string, has it print each
        /// property it reports as it changes, and starts it.
        /// </summary>
        public static SterlingQuoteRecorder Start(TextWriter output)
        {
            var recorder = new SterlingQuoteRecorder(ConfigurationManager.ConnectionStrings["Belrarix.Properties.Settings.BelrarixConnectionString"].ConnectionString);
            recorder.PropertyChanged += (sender, e) => output.WriteLine("{0}: {1}", e.PropertyName, sender.GetType().GetProperty(e.PropertyName).GetValue(sender));
            recorder.Start();
            return recorder;
        }

        /// <summary>
        /// Disposing the recorder writes what it has queued.
        /// </summary>
        public static void Main()
        {
            var recorder = Start(Console.Out);
            Console.CancelKeyPress += (sender, e) => recorder.Dispose();
            while (Console.ReadLine() != null)
            {
            }

            recorder.Dispose();
        }
    }
}
