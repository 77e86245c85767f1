/*
 * Feeds the stat manager through bus events and reads stats back as ints. The tests show how each
 * stat kind treats plain updates, the reward code and the reset code. They also time the delayed
 * background save after a game ends, check that reloading stats does not double-count later
 * events, and check that a random reward's range matches the amount it credits.
 */
using System.Collections.Generic;
using System.Threading;
using Alrenix.Framework.Events;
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
        static void Send(string eventName, params object[] args)
        {
            GameEventManager.Instance.Notify(eventName, new GameEventArgs(args));
        }

        static int Int(string stat) { return StatManager.Instance.GetStatValue(stat).GetValue<int>(); }

        [Fact]
        public void EachStatTypeTakesItsEventsRewardsAndResets()
        {
            RoundTests.Load();
            int total = Int("TotalCurrency");
            // Score sums the updates: 4 + 2 + 6 = 12. TopScore keeps the largest single update, 6.
            Send("UpdateScore", 4);
            Send("UpdateScore", 2);
            Send("UpdateScore", 6);
            Assert.Equal(12, Int("Score"));
            Assert.Equal(6, Int("TopScore"));

            // With the reward code, Score stays at 12 and TopScore rises to 10. Currency stays 0,
            // while TotalCurrency gains 10.
            Send("UpdateScore", 10, Stat.RewardCode);
            Send("UpdateCurrency", 10, Stat.RewardCode);
            Assert.Equal(12, Int("Score"));
            Assert.Equal(10, Int("TopScore"));
            Assert.Equal(0, Int("Currency"));
            Assert.Equal(total + 10, Int("TotalCurrency"));

            // The reset code zeroes Score and Currency but keeps TopScore at 10; TotalCurrency
            // keeps the plain 3, ending at total + 10 + 3.
            Send("UpdateCurrency", 3);
            Send("UpdateScore", 0, Stat.ResetCode);
            Send("UpdateCurrency", 0, Stat.ResetCode);
            Assert.Equal(0, Int("Score"));
            Assert.Equal(10, Int("TopScore"));
            Assert.Equal(0, Int("Currency"));
            Assert.Equal(total + 13, Int("TotalCurrency"));
        }

        [Fact]
        public void TheGameEndSavesTheStatsInTheBackgroundAfterItsDelay()
        {
            RoundTests.Load();
            // the start's own save, in the background a frame later, is done when its last stat is written
            Engine.Frame();
            // This waits up to 5 real seconds for the start's own background save to finish.
            Assert.True(SpinWait.SpinUntil(() => SaveManager.Exists("DaysPlayedInARowValues"), 5000));
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            // TotalRuns counts the run in memory at once.
            Assert.Equal(1, Int("TotalRuns"));
            // After 0.4 s of game time and 100 ms of real time, nothing is saved yet; after 0.6 s
            // the saved value reaches 1, so the delay falls between those two points.
            Engine.RunSeconds(0.4f);
            Thread.Sleep(100);
            Assert.Equal(0, SaveManager.Load<int>("TotalRunsValue"));

            Engine.RunSeconds(0.2f);
            Assert.True(SpinWait.SpinUntil(() => SaveManager.Load<int>("TotalRunsValue") == 1, 5000));
        }

        [Fact]
        public void LoadAllStatsReloadsWithoutCountingEventsTwice()
        {
            RoundTests.Load();
            // One update, then save and load, then another update gives 2, not 3: the reload does
            // not subscribe the stat a second time.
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
            // 200 rolls collect every distinct value; the range is 30 to 60 in steps of 5.
            for (int i = 0; i < 200; i++)
                rolled.Add(reward.GetValue());
            Assert.Equal(new[] { 30, 35, 40, 45, 50, 55, 60 }, rolled);

            reward.GrantReward();
            // The amount after '=' in the last reward event is exactly what TotalCurrency gains.
            string reported = GameAnalytics.Events.FindLast(e => e.StartsWith("design:Reward:")).Split('=')[1];
            Assert.Equal(total + int.Parse(reported), Int("TotalCurrency"));
        }
    }
}
