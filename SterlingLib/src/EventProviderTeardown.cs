namespace SterlingLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// The teardown the four event providers share.
    /// </summary>
    internal static class EventProviderTeardown
    {
        /// <summary>
        /// Unadvises each sink from the connection point. It runs from finalizers, so a sink that
        /// fails to unadvise is skipped rather than thrown for.
        /// </summary>
        internal static void Unadvise(IConnectionPoint connectionPoint, ArrayList sinks, Func<Object, int> cookie)
        {
            if (connectionPoint == null || sinks == null)
            {
                return;
            }

            foreach (Object sink in sinks)
            {
                try
                {
                    connectionPoint.Unadvise(cookie(sink));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
