// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): records each event in GameAnalytics.Events and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        static List<string> events;

        // Each event as "design:<id>" or "design:<id>=<value>", oldest first.
        public static List<string> Events { get { return events ?? (events = new List<string>()); } }

        public static void NewDesignEvent(string eventName)
        {
            Record("design:" + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design:" + eventName + "=" + eventValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        static void Record(string e)
        {
            lock (Events) Events.Add(e);
            Debug.Log("[GameAnalytics] " + e);
        }
    }
}
