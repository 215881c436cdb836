using System.Collections.Generic;

namespace Belrarix.Toolbox.Collections
{
    public static class ListExtensions
    {
        /// <summary>
        /// A copy of the list taken under its lock, which whoever changes the list holds too, so
        /// the copy can be walked while a callback or another thread changes the list.
        /// </summary>
        public static List<T> Snapshot<T>(this List<T> list)
        {
            lock (list)
            {
                return new List<T>(list);
            }
        }
    }
}
