/*
 * Tracks a list of progress items and keeps an overall completion figure that is the
 * equal-weighted average of each item's percentage. Items added through AddProgressItem stay
 * sorted by priority. Other code calls SetDirty, and the next Update recalculates the total. That
 * recalculation rebuilds the per-item name and percentage arrays, refreshes the optional text,
 * reports to analytics and asks the ProgressScreen to redraw. Several SetDirty calls in one frame
 * therefore cost a single recalculation, and the ProgressScreen is looked up only once, in Start,
 * and only if the menu manager exists at that moment.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrenix.Framework.Utility;
using UnityEngine.UI;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Analytics;

namespace Alrenix.Framework.Progress
{
    public class ProgressManager : Singleton<ProgressManager>
    {
        /// <summary>
        /// Kept in priority order by sortByPriority, and ProgressItemNames and
        /// ProgressItemPercentages use the same index as this list.
        /// </summary>
        public List<ProgressItem> ProgressItems = null;
        public float ProgressPercentage = 0.0f;
        public string[] ProgressItemNames = null;
        public float[] ProgressItemPercentages = null;
        public Text ProgressText = null;

        /// <summary>
        /// Starts true, so the first Update after Start recalculates a second time and also
        /// refreshes the progress menu.
        /// </summary>
        private bool isDirty = true;

        private ProgressScreen progressMenu = null;

        public bool LoggingEnabled = false;

        /// <summary>
        /// A list assigned in the Inspector is kept; an empty one is created only when none exists,
        /// so AddProgressItem and RecalculateProgress never see a null list.
        /// </summary>
        protected override void AwakeSingleton()
        {
            if (ProgressItems == null)
            {
                ProgressItems = new List<ProgressItem>();
            }
        }

        void Start()
        {
            RecalculateProgress();

            if (MenuScreenManager.InstanceExists())
            {
                progressMenu = (ProgressScreen)MenuScreenManager.Instance.GetMenuScreen(typeof(ProgressScreen));
            }
        }

        public void SetDirty()
        {
            isDirty = true;
        }

        void Update()
        {
            if (isDirty)
            {
                // Cleared before recalculating, so a SetDirty raised during the refresh sets the
                // flag again and is handled next frame instead of being lost.
                isDirty = false;
                RecalculateProgress();

                if (progressMenu != null)
                {
                    progressMenu.UpdateProgressMenu();
                }
            }
        }

        /// <summary>
        /// Adding an item does not mark the manager dirty, so totals only include it after the next
        /// SetDirty; adding the same instance twice counts it twice.
        /// </summary>
        public void AddProgressItem(ProgressItem instance)
        {
            ProgressItems.Add(instance);

            SortProgressItems();
        }

        /// <summary>
        /// Null entries sort to the end, and the negated comparison puts higher SortPriority first:
        /// priorities 1, 5, 3 end up ordered 5, 3, 1.
        /// </summary>
        private static System.Comparison<ProgressItem> sortByPriority = (x, y) =>
        {
            if (x == null && y == null)
                return 0;
            else if (x == null)
                return 1;
            else if (y == null)
                return -1;
            else
                return -x.SortPriority.CompareTo(y.SortPriority);
        };

        private void SortProgressItems()
        {
            ProgressItems.Sort(sortByPriority);
        }

        /// <summary>
        /// Each item contributes its percentage divided by the item count; two items at 50 and 100
        /// give (50 + 100) / 2 = 75.
        /// </summary>
        private void RecalculateProgress()
        {
            int numProgressItems = ProgressItems.Count;
            float totalProgress = 0.0f;

            ProgressItemNames = new string[numProgressItems];
            ProgressItemPercentages = new float[numProgressItems];

            for (int i = 0; i < numProgressItems; i++)
            {
                float currentProgress = ProgressItems[i].Progress.Percentage;

                // The 1/n weight sits inside the loop, so an empty list never divides and leaves
                // the total at 0.
                totalProgress += (1.0f / numProgressItems) * currentProgress;

                ProgressItemNames[i] = ProgressItems[i].ID;
                ProgressItemPercentages[i] = currentProgress;
            }

            ProgressPercentage = totalProgress;

            LogString("Progress: " + ProgressPercentage);

            // Set text
            if (ProgressText != null)
            {
                ProgressText.text = PrintProgress();
            }

            // The cast truncates, so 74.9 is reported as 74.
            AnalyticsManager.ProgressUpdated((int)ProgressPercentage);
        }

        /// <summary>
        /// Reads the name and percentage arrays, so it must run after RecalculateProgress rebuilds
        /// them; for one item "A" at 50 it returns "Progress: 50.00%\nA: 50.00%\n".
        /// </summary>
        string PrintProgress()
        {
            int numProgressItems = ProgressItems.Count;

            string str = string.Empty;

            str += "Progress: " + ProgressPercentage.ToString("F2") + "%\n";

            for (int i = 0; i < numProgressItems; i++)
            {
                str += ProgressItemNames[i] + ": " + ProgressItemPercentages[i].ToString("F2") + "%\n";
            }

            return str;
        }

        void LogString(string str)
        {
            if (LoggingEnabled)
            {
                Debug.Log(str);
            }
        }
    }
}
