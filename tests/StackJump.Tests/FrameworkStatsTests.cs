using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Alrenix.Framework.Events;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Rewards;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Stats;
using Alrenix.Module.Challenge;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class FrameworkStatsTests : EngineTest
    {
        // Stats of kinds the game's StatsData has none of (averages, a daily reset), for a StatManager of their own.
        const string AveragesJson = """
            {"stats": [
              {"statName": "Avg", "statEvent": "E", "statType": "Average", "variableType": "Float"},
              {"statName": "AvgTop", "statEvent": "E", "statType": "AverageTop", "variableType": "Float"}
            ]}
            """;

        const string DailyJson = """
            {"stats": [
              {"statName": "Today", "statEvent": "E", "statType": "Total", "variableType": "Int", "statResetPeriod": "Daily"},
              {"statName": "Ever", "statEvent": "E", "statType": "Total", "variableType": "Int"}
            ]}
            """;

        /// <summary>A StatManager on its own with the given stats, its data set as the inspector sets it.</summary>
        static void StartWith(string json)
        {
            StatsData data = ScriptableObject.CreateInstance<StatsData>();
            JsonUtility.FromJsonOverwrite(json, data);
            Engine.LoadScene(() =>
            {
                new GameObject("ProgressManager").AddComponent<ProgressManager>();
                StatManager manager = new GameObject("StatManager").AddComponent<StatManager>();
                typeof(StatManager).GetField("statsData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, data);
            });
            Engine.Frame();
        }

        static void Send(string eventName, params object[] args)
        {
            GameEventManager.Instance.Notify(eventName, new GameEventArgs(args));
        }

        static int Int(string stat) { return StatManager.Instance.GetStatValue(stat).GetValue<int>(); }
        static float Float(string stat) { return StatManager.Instance.GetStatValue(stat).GetValue<float>(); }

        [Fact]
        public void EachStatTypeTakesItsEventsRewardsAndResets()
        {
            RoundTests.Load();
            int total = Int("TotalCurrency");
            Send("UpdateScore", 4);
            Send("UpdateScore", 2);
            Send("UpdateScore", 6);
            Assert.Equal(12, Int("Score"));
            Assert.Equal(6, Int("TopScore"));

            Send("UpdateScore", 10, Stat.RewardCode);
            Send("UpdateCurrency", 10, Stat.RewardCode);
            Assert.Equal(12, Int("Score"));
            Assert.Equal(10, Int("TopScore"));
            Assert.Equal(0, Int("Currency"));
            Assert.Equal(total + 10, Int("TotalCurrency"));

            Send("UpdateCurrency", 3);
            Send("UpdateScore", 0, Stat.ResetCode);
            Send("UpdateCurrency", 0, Stat.ResetCode);
            Assert.Equal(0, Int("Score"));
            Assert.Equal(10, Int("TopScore"));
            Assert.Equal(0, Int("Currency"));
            Assert.Equal(total + 13, Int("TotalCurrency"));
        }

        [Fact]
        public void AverageTakesTheMeanOfAllAndAverageTopOfTheBestTenButNotRewards()
        {
            StartWith(AveragesJson);
            for (int i = 1; i <= 10; i++)
                Send("E", i);
            Assert.Equal(5.5f, Float("Avg"));
            Assert.Equal(5.5f, Float("AvgTop"));

            Send("E", 20);
            Send("E", 1);
            Assert.Equal(76f / 12, Float("Avg"), 4);
            Assert.Equal(7.4f, Float("AvgTop"), 4);

            Send("E", 100, Stat.RewardCode);
            Assert.Equal(76f / 12, Float("Avg"), 4);
            Assert.Equal(7.4f, Float("AvgTop"), 4);
        }

        [Fact]
        public void TheGameEndSavesTheStatsInTheBackgroundAfterItsDelay()
        {
            RoundTests.Load();
            // the start's own save, in the background a frame later, is done when its last stat is written
            Engine.Frame();
            Assert.True(SpinWait.SpinUntil(() => SaveManager.Exists("DaysPlayedInARowValues"), 5000));
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.Equal(1, Int("TotalRuns"));
            Engine.RunSeconds(0.4f);
            Thread.Sleep(100);
            Assert.Equal(0, SaveManager.Load<int>("TotalRunsValue"));

            Engine.RunSeconds(0.2f);
            Assert.True(SpinWait.SpinUntil(() => SaveManager.Load<int>("TotalRunsValue") == 1, 5000));
        }

        [Fact]
        public void DailyStatClearsOnANewDayOnly()
        {
            SaveManager.Save<object>(5, "TodayValue");
            SaveManager.Save<object>(5, "EverValue");
            SaveManager.Save<DateTime>(DateTime.Now.AddDays(-1), "TodayDate");
            StartWith(DailyJson);
            Assert.Equal(0, Int("Today"));
            Assert.Equal(5, Int("Ever"));

            Send("E", 3);
            Restart();
            StartWith(DailyJson);
            Assert.Equal(3, Int("Today"));

            Restart();
            SaveManager.Save<DateTime>(new DateTime(DateTime.Now.Year - 1, 1, 1).AddDays(DateTime.Now.DayOfYear - 1), "TodayDate");
            StartWith(DailyJson);
            Assert.Equal(0, Int("Today"));
            Assert.Equal(8, Int("Ever"));
        }

        [Fact]
        public void LoadAllStatsReloadsWithoutCountingEventsTwice()
        {
            RoundTests.Load();
            Send("UpdateRuns", 1);
            StatManager.Instance.SaveAllStats();
            StatManager.Instance.LoadAllStats();
            Send("UpdateRuns", 1);
            Assert.Equal(2, Int("TotalRuns"));
        }

        [Fact]
        public void RandomRewardRollsEveryStepOfItsRangeAndCreditsWhatItReports()
        {
            RoundTests.Load("Currency");
            Reward reward = ChallengeManager.Instance.challengeSettings.rewards[2];
            int total = Int("TotalCurrency");

            SortedSet<int> rolled = new SortedSet<int>();
            for (int i = 0; i < 200; i++)
                rolled.Add(reward.GetValue());
            Assert.Equal(new[] { 30, 35, 40, 45, 50, 55, 60 }, rolled);

            reward.GrantReward();
            string reported = GameAnalytics.Events.FindLast(e => e.StartsWith("design:Reward:")).Split('=')[1];
            Assert.Equal(total + int.Parse(reported), Int("TotalCurrency"));
        }
    }
}
