/*
 * Sends the framework's analytics as GameAnalytics design events.
 */
using Alrenix.Framework.Rewards;
using GameAnalyticsSDK;

namespace Alrenix.Framework.Analytics
{
    public static class AnalyticsManager
    {
        static int lastProgress = -1;

        /// <summary>
        /// "Progress:<percent>", sent when the whole-number percentage changes.
        /// </summary>
        public static void ProgressUpdated(int percent)
        {
            if (percent == lastProgress)
                return;
            lastProgress = percent;
            GameAnalytics.NewDesignEvent("Progress:" + percent);
        }

        public static void RewardActivated(Reward reward, int value)
        {
            GameAnalytics.NewDesignEvent("Reward:" + reward.GetRewardType(), value);
        }

        public static void ReviveActivated(int price)
        {
            GameAnalytics.NewDesignEvent("Revive", price);
        }
    }
}
