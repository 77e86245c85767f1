/*
 * Checks the progress manager and the progress screen. The overall percentage is the mean of the
 * enabled items' percentages, ordered by sort priority, and is recomputed only after SetDirty and
 * a frame. The tests also check the analytics event that reports it, and that the screen's stat
 * lines fill when it first opens. FixedProgressItem lets a test set the item's fraction directly.
 */
using System.Linq;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Events;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>
    /// The progress is done out of total; with the default total of 4, done = 3 gives 75%.
    /// </summary>
    public class FixedProgressItem : ProgressItem
    {
        public int done;
        public int total = 4;
        public override string GetName { get { return ID; } }
        protected override ProgressFraction GetProgress() { return new ProgressFraction(done, total); }
    }

    public class FrameworkProgressTests : EngineTest
    {
        /// <summary>
        /// Each item goes on a new scene object; the manager's list reflects it only after a frame
        /// and SetDirty.
        /// </summary>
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
        public void OverallProgressIsTheMeanOfTheEnabledItemsAndIsRecalculatedWhenMarkedDirty()
        {
            // A "Currency" load has exactly one item, the challenges item, and its percentage is
            // the baseline c.
            RoundTests.Load("Currency");
            ProgressManager manager = ProgressManager.Instance;
            float challenges = Assert.Single(manager.ProgressItems).Progress.Percentage;
            FixedProgressItem characters = Item("Characters", 3, 100);
            // Hidden would be 100%, but being disabled it is left out of both the mean and the
            // names.
            Item("Hidden", 4, 101, false);
            Engine.Frame();
            // The first frame lets the new items appear; SetDirty plus a second frame recomputes
            // the mean: (c + 75) / 2.
            manager.SetDirty();
            Engine.Frame();

            Assert.Equal((challenges + 75f) / 2f, manager.ProgressPercentage);
            // Characters, at sort priority 100, is listed before Challenges.
            Assert.Equal(new[] { "Characters", "Challenges" }, manager.ProgressItemNames);
            // The analytics event carries the percentage cut to an int.
            Assert.Contains("design:Progress:" + (int)manager.ProgressPercentage, GameAnalytics.Events);

            // Raising done without SetDirty leaves the old mean; after SetDirty it becomes (c +
            // 100) / 2.
            characters.done = 4;
            Engine.Frame();
            Assert.Equal((challenges + 75f) / 2f, manager.ProgressPercentage);
            manager.SetDirty();
            Engine.Frame();
            Assert.Equal((challenges + 100f) / 2f, manager.ProgressPercentage);
        }

        [Fact]
        public void StatLinesFillOnTheFirstOpenAndShowAnIntWithoutDecimals()
        {
            RoundTests.Load();
            Engine.RunSeconds(1.5f);
            GameEventManager.Instance.Notify("UpdateRuns", new GameEventArgs(3));
            ProgressScreen screen = Object.FindObjectOfType<ProgressScreen>();
            // The TotalRuns line is set to two decimals before the first open, yet its int value
            // shows as "3".
            screen.StatsPanel.GetComponentsInChildren<ProgressStatItem>(true).First(i => i.StatName == "TotalRuns").Decimals = 2;

            RoundTests.Click("Progress");
            Engine.RunSeconds(1f);
            Assert.Empty(ProgressManager.Instance.ProgressItems);
            Assert.Equal("3", Object.FindObjectsOfType<Text>().First(t => t.name == "TotalRuns").text);
            Assert.Equal(3, RoundTests.Stat("TotalRuns"));
        }
    }
}
