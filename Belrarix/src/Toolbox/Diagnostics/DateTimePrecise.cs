using System;

namespace Belrarix.Toolbox.Diagnostics
{
    /// <summary>
    /// The local time at the full resolution of the system clock.
    /// </summary>
    public static class DateTimePrecise
    {
        public static DateTime Now
        {
            get { return DateTime.Now; }
        }
    }
}
