/*
 * The SDK's analytics events, each sent to GameAnalytics as a design event and to Tenjin as a custom
 * event. A custom event's numeric parameters become design events of their own, named event:parameter.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;

namespace Dalmevan.Sauce.Internal.Analytics
{
    internal static class DalmevanAnalytics
    {
        internal static void OnFsShown()
        {
            Track("FsShown");
        }

        internal static void OnRvShown()
        {
            Track("RvShown");
        }

        internal static void OnGameStarted()
        {
            Track("GameStarted");
        }

        internal static void OnGameFinished(bool levelCompleted, float score)
        {
            string eventName = levelCompleted ? "GameFinished:Completed" : "GameFinished:Failed";
            GameAnalytics.NewDesignEvent(eventName, score);
            TenjinWrapper.TrackTenjinCustomEvent(eventName);
        }

        internal static void TrackCustomEvent(string eventName, Dictionary<string, object> parameters)
        {
            Track(eventName);
            if (parameters == null)
                return;

            foreach (var parameter in parameters)
            {
                if (parameter.Value is int || parameter.Value is float || parameter.Value is double)
                    GameAnalytics.NewDesignEvent(eventName + ":" + parameter.Key, Convert.ToSingle(parameter.Value));
            }
        }

        static void Track(string eventName)
        {
            GameAnalytics.NewDesignEvent(eventName);
            TenjinWrapper.TrackTenjinCustomEvent(eventName);
        }
    }
}
