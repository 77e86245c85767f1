using System.Linq;
using System.Reflection;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    public class FixedProgressItem : ProgressItem
    {
        public int done;
        public int total = 4;
        public override string GetName { get { return ID; } }
        protected override ProgressFraction GetProgress() { return new ProgressFraction(done, total); }
    }

    public class FrameworkProgressTests : EngineTest
    {
        static FixedProgressItem Item(string id, int done, int priority, bool enabled = true)
        {
            FixedProgressItem item = new GameObject(id).AddComponent<FixedProgressItem>();
            item.ID = id;
            item.done = done;
            item.SortPriority = priority;
            item.Enabled = enabled;
            return item;
        }

        [Fact]
        public void OverallProgressIsTheMeanOfTheEnabledItems()
        {
            ProgressManager manager = null;
            FixedProgressItem low = null;
            Engine.LoadScene(() =>
            {
                manager = new GameObject("ProgressManager").AddComponent<ProgressManager>();
                manager.ProgressText = new GameObject("ProgressText").AddComponent<Text>();
                low = Item("Challenges", 1, 1);
                Item("Characters", 3, 2);
                Item("Hidden", 4, 3, false);
            });
            Engine.RunFrames(2);
            manager.SetDirty();
            Engine.Frame();

            Assert.Equal(50f, manager.ProgressPercentage);
            Assert.Equal(new[] { "Characters", "Challenges" }, manager.ProgressItemNames);
            Assert.Equal(new[] { 75f, 25f }, manager.ProgressItemPercentages);
            Assert.StartsWith("Progress: 50", manager.ProgressText.text);
            Assert.Contains("design:Progress:50", GameAnalytics.Events);

            low.done = 3;
            Engine.Frame();
            Assert.Equal(50f, manager.ProgressPercentage);
            manager.SetDirty();
            Engine.Frame();
            Assert.Equal(75f, manager.ProgressPercentage);
        }

        [Fact]
        public void StatLineShowsTheStatWithoutDecimalsForAnInt()
        {
            Text text = null;
            ProgressStatItem item = null;
            Engine.LoadScene(() =>
            {
                new GameObject("ProgressManager").AddComponent<ProgressManager>();
                StatManager stats = new GameObject("StatManager").AddComponent<StatManager>();
                typeof(StatManager).GetField("statsData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, DataAssets.Load<StatsData>("StatsData"));
                text = new GameObject("RunsText").AddComponent<Text>();
                item = text.gameObject.AddComponent<ProgressStatItem>();
                item.StatName = "TotalRuns";
                item.Decimals = 2;
            });
            Engine.Frame();
            GameEventManager.Instance.Notify("UpdateRuns", new GameEventArgs(3));

            item.UpdateMenu();
            Assert.Equal("3", text.text);
            Assert.Equal(3, StatManager.Instance.GetStatValue("TotalRuns").GetValue<int>());
        }

        [Fact]
        public void WithoutProgressItemsTheStatLinesShowOnTheFirstOpen()
        {
            RoundTests.Load();
            Engine.RunSeconds(1.5f);
            RoundTests.Click("Progress");
            Engine.RunSeconds(1f);
            Assert.Empty(ProgressManager.Instance.ProgressItems);
            Assert.Equal("0", Object.FindObjectsOfType<Text>().First(t => t.name == "TotalRuns").text);
        }

        [Fact]
        public void NumbersUpdateShowsANumberAtOnceOrCountsToIt()
        {
            Text text = new GameObject("Currency").AddComponent<Text>();
            NumbersUpdate numbers = text.gameObject.AddComponent<NumbersUpdate>();
            numbers.SetNumber(40, false);
            Assert.Equal("40", text.text);

            numbers.SetNumber(100, true);
            Engine.RunSeconds(0.25f);
            Assert.InRange(int.Parse(text.text), 55, 85);
            Engine.RunSeconds(0.3f);
            Assert.Equal("100", text.text);
        }
    }
}
