/*
 * Keeps a process-wide list of trading feed adaptors, created once by the static constructor.
 * Adding a feed that is already listed, or removing one that is not, throws ArgumentException.
 */
using System;
using System.Collections.Generic;

namespace Belrarix.Feeds.Finance.Trading
{
    public static class TradingFeedManager
    {
        static TradingFeedManager()
        {
            Feeds = new List<ITradingFeedAdaptor>();
        }

        static List<ITradingFeedAdaptor> Feeds { get; set; }


        public static void AddFeed(ITradingFeedAdaptor feed)
        {
            // Contains compares feeds with their Equals method.
            if (Feeds.Contains(feed)) { throw new ArgumentException("This feed already is managed. Why are you trying to add it again?"); }
            Feeds.Add(feed);
        }

        public static void RemoveFeed(ITradingFeedAdaptor feed)
        {
            if (Feeds.Contains(feed)) { Feeds.Remove(feed); }
            else { throw new ArgumentException("This feed already is not managed."); }
        }
    }
}
