using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Alrenix.Framework.Events;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Rewards;
using Alrenix.Framework.Saving;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class FrameworkStatsTests : EngineTest
    {
        const string TypesJson = """
            {"stats": [
              {"statName": "Avg", "statEvent": "E", "statType": "Average", "variableType": "Float"},
              {"statName": "AvgTop", "statEvent": "E", "statType": "AverageTop", "variableType": "Float"},
              {"statName": "Top", "statEvent": "E", "statType": "Top", "variableType": "Int"},
              {"statName": "Cur", "statEvent": "E", "statType": "Current", "variableType": "Int"},
              {"statName": "Tot", "statEvent": "E", "statType": "Total", "variableType": "Int"}
            ]}
            """;

        const string DailyJson = """
            {"stats": [
              {"statName": "Today", "statEvent": "E", "statType": "Total", "variableType": "Int", "statResetPeriod": "Daily"},
              {"statName": "Ever", "statEvent": "E", "statType": "Total", "variableType": "Int"}
            ]}
            """;

        StatManager manager;

        void Start(string json = null)
        {
            StatsData data = json == null ? DataAssets.Load<StatsData>("StatsData") : ScriptableObject.CreateInstance<StatsData>();
            if (json != null)
                JsonUtility.FromJsonOverwrite(json, data);
            Engine.LoadScene(() =>
            {
                new GameObject("ProgressManager").AddComponent<ProgressManager>();
                manager = new GameObject("StatManager").AddComponent<StatManager>();
                typeof(StatManager).GetField("statsData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, data);
            });
            Engine.Frame();
        }

        static void Send(string eventName, params object[] args)
        {
            GameEventManager.Instance.Notify(eventName, new GameEventArgs(args));
        }

        int Int(string stat) { return manager.GetStatValue(stat).GetValue<int>(); }
        float Float(string stat) { return manager.GetStatValue(stat).GetValue<float>(); }

        [Fact]
        public void EachStatTypeTakesItsEventsRewardsAndResets()
        {
            Start(TypesJson);
            int updates = 0;
            GameEventManager.Instance.Subscribe("EUpdate", (s, e) => updates++);

            Send("E", 4);
            Send("E", 2);
            Send("E", 6);
            Assert.Equal(4f, Float("Avg"));
            Assert.Equal(4f, Float("AvgTop"));
            Assert.Equal(6, Int("Top"));
            Assert.Equal(12, Int("Cur"));
            Assert.Equal(12, Int("Tot"));
            Assert.Equal(15, updates);

            Send("E", 10, Stat.RewardCode);
            Assert.Equal(4f, Float("Avg"));
            Assert.Equal(4f, Float("AvgTop"));
            Assert.Equal(10, Int("Top"));
            Assert.Equal(12, Int("Cur"));
            Assert.Equal(22, Int("Tot"));

            Send("E", 0, Stat.ResetCode);
            Assert.Equal(0, Int("Cur"));
            Assert.Equal(22, Int("Tot"));
            Assert.Equal(3f, Float("Avg"));
        }

        [Fact]
        public void AverageTopKeepsTheMeanOfTheBestTen()
        {
            Start(TypesJson);
            for (int i = 1; i <= 10; i++)
                Send("E", i);
            Assert.Equal(5.5f, Float("AvgTop"));

            Send("E", 20);
            Send("E", 1);
            Assert.Equal(7.4f, Float("AvgTop"), 4);
        }

        [Fact]
        public void StatsAreSavedAndReadBackOnTheNextStart()
        {
            Start();
            Send("UpdateRuns", 1);
            Send("UpdateScore", 50);
            Send("UpdateCurrency", 7);
            Send("UpdateCurrency", 3, Stat.RewardCode);

            Restart();
            Start();
            Assert.Equal(1, Int("TotalRuns"));
            Assert.Equal(50, Int("TopScore"));
            Assert.Equal(10, Int("TotalCurrency"));
            Assert.Equal(7, Int("Currency"));
        }

        [Fact]
        public void DelayedSaveWritesTheStatsInTheBackgroundAfterItsDelay()
        {
            Start();
            Send("UpdateRuns", 2);
            manager.SaveAllStatsAsyncDelay(0.5f);
            Engine.RunSeconds(0.4f);
            Thread.Sleep(100);
            Assert.False(SaveManager.Exists("TotalRunsValue"));

            Engine.RunSeconds(0.2f);
            Assert.True(SpinWait.SpinUntil(() => SaveManager.Exists("DaysPlayedInARowValues"), 5000));
            Assert.Equal(2, SaveManager.Load<int>("TotalRunsValue"));
        }

        [Fact]
        public void DailyStatClearsOnANewDayOnly()
        {
            SaveManager.Save<object>(5, "TodayValue");
            SaveManager.Save<object>(5, "EverValue");
            SaveManager.Save<DateTime>(DateTime.Now.AddDays(-1), "TodayDate");
            Start(DailyJson);
            Assert.Equal(0, Int("Today"));
            Assert.Equal(5, Int("Ever"));

            Send("E", 3);
            Restart();
            Start(DailyJson);
            Assert.Equal(3, Int("Today"));

            Restart();
            SaveManager.Save<DateTime>(new DateTime(DateTime.Now.Year - 1, 1, 1).AddDays(DateTime.Now.DayOfYear - 1), "TodayDate");
            Start(DailyJson);
            Assert.Equal(0, Int("Today"));
            Assert.Equal(8, Int("Ever"));
        }

        [Fact]
        public void LoadAllStatsReloadsWithoutCountingEventsTwice()
        {
            Start();
            Send("UpdateRuns", 1);
            manager.SaveAllStats();
            manager.LoadAllStats();
            Send("UpdateRuns", 1);
            Assert.Equal(2, Int("TotalRuns"));
        }

        [Fact]
        public void TrySpendCurrencySpendsOnlyWhatThereIs()
        {
            Start();
            int outOfCurrency = 0;
            GameEventManager.Instance.Subscribe("OnOutOfCurrency", (s, e) => outOfCurrency++);
            Send("UpdateCurrency", 10);
            Stat currency = manager.GetStatFromName("TotalCurrency");

            Assert.True(currency.TrySpendCurrency(4));
            Assert.Equal(6, Int("TotalCurrency"));
            Assert.False(currency.CanSpendCurrency(7));
            Assert.False(currency.TrySpendCurrency(7));
            Assert.Equal(6, Int("TotalCurrency"));
            Assert.Equal(1, outOfCurrency);
        }

        [Fact]
        public void GrantedRewardCreditsItsAmountAndShowsItsLabel()
        {
            Start();
            Reward reward = DataAssets.Load<Reward>("ChallengeReward1");
            reward.GrantReward();

            Assert.Same(reward, Reward.LastReward);
            Assert.Equal(20, Int("TotalCurrency"));
            Assert.Contains("design:Reward:Currency=20", GameAnalytics.Events);
            Assert.Equal("20", reward.GetValueString());
        }

        [Fact]
        public void RandomRewardRollsEveryStepOfItsRangeAndCreditsWhatItReports()
        {
            Start();
            Reward reward = ScriptableObject.CreateInstance<Reward>();
            reward.minValue = 10;
            reward.maxValue = 50;
            reward.roundTo = 10;
            reward.rewardType.RewardTypeString = "Currency";
            reward.rewardType.SetFlags();
            Assert.Equal("10-50", reward.GetValueString());

            SortedSet<int> rolled = new SortedSet<int>();
            for (int i = 0; i < 200; i++)
                rolled.Add(reward.GetValue());
            Assert.Equal(new[] { 10, 20, 30, 40, 50 }, rolled);

            reward.GrantReward();
            string reported = GameAnalytics.Events.FindLast(e => e.StartsWith("design:Reward:")).Split('=')[1];
            Assert.Equal(int.Parse(reported), Int("TotalCurrency"));
        }
    }
}
