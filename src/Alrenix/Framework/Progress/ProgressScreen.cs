/*
 * Builds and refreshes the progress menu from ProgressManager's items. Each item gets a coloured
 * stat bar, spawned one per delay by a Timing coroutine, and a circle segment, created
 * immediately, whose fill stacks on the previous segments. The first UpdateProgressMenu call
 * generates the menu. Later calls hide the bars and reveal them one by one, then write the values.
 * Closing plays the bar animations backwards, last bar first. ProgressStatBars index i always
 * refers to ProgressManager.ProgressItems index i.
 */
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using I2.Loc;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Framework.Progress
{
    public class ProgressScreen : Menu.MenuScreenBase
    {
        /// <summary>
        /// Held in an array and written through ProgressStatBars[i].Field, which changes the
        /// element in place; copying an element to a local first would change only the copy.
        /// </summary>
        public struct ProgressStatBar
        {
            public Image BackgroundBar;
            public Localize StatNameText;
            public Text StatProgressText;
            public Image CircleBar;
        }

        [Header("Progress Screen")]
        public Color[] StatColors;

        [HideInInspector]
        public ProgressStatItem[] ProgressStatList2;

        public GameObject StatBarPrefab = null;
        public GameObject CircleBarPrefab = null;
        public GameObject StatListPrefab = null;
        public Transform StatBarHolder = null;
        public Transform CircleBarHolder = null;
        public Transform StatsPanel = null;
        public Text TotalPercentageText = null;
        public string StatAnimationName;
        ProgressStatBar[] ProgressStatBars = null;

        public bool ScaleHeight;
        public float ScaleHeightSize;
        public float ScaleHeightSpace;
        public float startOutDelayBottom = 0.0f;

        [Header("Stat Animations")]
        public float startOutDelay = 0.2f;
        public float PanelAppearanceDelay = 0.1f;
        public float BottomPanelAppearanceDelay = 0.1f;

        [HideInInspector]
        public List<AlrenixAnimator> animations = new List<AlrenixAnimator>();
        [HideInInspector]
        public List<AlrenixAnimator> bottomAnimations = new List<AlrenixAnimator>();

        public void GenerateProgressMenu()
        {
            // Returning here leaves ProgressStatBars null, so a later UpdateProgressMenu tries
            // generation again.
            if (!gameObject.activeInHierarchy)
                return; // Skip if not active

            if (ProgressStatList2 == null || ProgressStatList2.Length == 0) // UI elements
            {
                ProgressStatList2 = GetComponentsInChildren<ProgressStatItem>(true);
            }

            int numProgressItems = ProgressManager.Instance.ProgressItems.Count;
            // Sized to the current item count, which UpdateMenu's loop assumes still holds.
            ProgressStatBars = new ProgressStatBar[numProgressItems];

            // Stat bars appear over time, while the circle segments below are created within this
            // call.
            Timing.RunCoroutine(SpawnStatBar(numProgressItems, PanelAppearanceDelay));

            // Generate progress circle bars
            for (int i = 0; i < numProgressItems; i++)
            {
                var bar = GameObject.Instantiate(CircleBarPrefab, CircleBarHolder);
                bar.SetActive(true);
                bar.transform.localPosition = Vector3.zero;
                bar.transform.localScale = Vector3.one;
                // With k existing children, bar 0 lands at index k-1 and bar 1 at k-1 ahead of it.
                // Each later, larger-filled segment therefore sits earlier and is drawn behind the
                // earlier ones, while the holder's last original child stays on top.
                bar.transform.SetSiblingIndex(CircleBarHolder.transform.childCount - 2 - i);

                ProgressStatBars[i].CircleBar = bar.GetComponent<Image>();
                // Uses the same colour index as stat bar i, so a segment and its bar match.
                ProgressStatBars[i].CircleBar.color = GetStatColor(i);
            }

            // Assign animation elements
            bottomAnimations.Clear();
            // Without the includeInactive argument, only animators on active objects are found.
            var tmpList = StatsPanel.GetComponentsInChildren<AlrenixAnimator>();
            for (int i = 0; i < tmpList.Length; i++)
            {
                if (tmpList[i].animationId == StatAnimationName)
                {
                    bottomAnimations.Add(tmpList[i]);
                }
            }
        }

        IEnumerator<float> SpawnStatBar(int statCount, float delay)
        {
            GameObject StatBarObject = null;
            RectTransform StatTransform = null;

            for (int i = 0; i < statCount; ++i)
            {
                StatBarObject = GameObject.Instantiate(StatBarPrefab, StatBarHolder);
                StatBarObject.SetActive(false);

                StatTransform = StatBarObject.GetComponent<RectTransform>();
                // Added to the prefab's own anchored position, so each bar sits 120 units below
                // the previous one: bar 2 is offset by -240.
                StatTransform.anchoredPosition += new Vector2(0, -120 * i);
                StatTransform.localScale = Vector3.one;

                ProgressStatBars[i].BackgroundBar = StatBarObject.GetComponentInChildren<Image>();

                // Enable
                StatBarObject.SetActive(true);

                // Setup bar
                StatBarObject.name += "(" + i + ")";
                animations.Add(StatBarObject.GetComponent<AlrenixAnimator>());
                Color c = GetStatColor(i);
                // Bars use about 71% opacity of the stat colour.
                c.a = 180.0f / 255.0f;
                ProgressStatBars[i].BackgroundBar.color = c;

                // The prefab must contain a Localize component and at least two Text components;
                // the second Text holds the "x/y" value.
                ProgressStatBars[i].StatNameText = StatBarObject.GetComponentsInChildren<Localize>()[0];
                ProgressStatBars[i].StatProgressText = StatBarObject.GetComponentsInChildren<Text>()[1];
                // Needs ProgressItemNames to be rebuilt for the same item count, otherwise the
                // index runs past the array.
                ProgressStatBars[i].StatNameText.SetTerm(ProgressManager.Instance.ProgressItemNames[i]);

                // Make the bars closer together based on height
                StatBarObject.transform.SetSiblingIndex(StatBarHolder.transform.childCount);
                StatBarObject.transform.localPosition = new Vector3(StatBarObject.transform.localPosition.x, StatBarObject.transform.localPosition.y, 0.0f);

                if (ScaleHeight)
                {
                    // Shares ScaleHeightSize among the bars after 15 units of gap per gap: size
                    // 600 with 4 stats gives (600 - 3 * 15) / 4 = 138.75.
                    StatBarObject.GetComponent<LayoutElement>().minHeight = (ScaleHeightSize - (statCount >= 1 ? statCount - 1 : 0) * 15) / statCount;
                }

                // With 4 stats and a delay of 0.1, the last bar appears about 0.3 s after the
                // first and UpdateMenu runs about 0.4 s after the start.
                yield return Timing.WaitForSeconds(delay);
            }

            // Values are written only after every bar exists; the first UpdateProgressMenu call
            // depends on this because it returns right after generating.
            UpdateMenu();
        }

        public void UpdateProgressMenu()
        {
            if (!IsEnabled())
                return;

            if (ProgressStatBars == null)
            {
                GenerateProgressMenu();
                return;
            }

            // Hide all menu items
            for (int i = 0; i < animations.Count; ++i)
            {
                animations[i].gameObject.SetActive(false);
            }
            Timing.RunCoroutine(EnableStatBars(animations, PanelAppearanceDelay));

            for (int i = 0; i < bottomAnimations.Count; ++i)
            {
                bottomAnimations[i].gameObject.SetActive(false);
            }
            Timing.RunCoroutine(EnableStatBars(bottomAnimations, BottomPanelAppearanceDelay));

            // Values are written at once, even though the bars are still being re-enabled.
            UpdateMenu();
        }

        IEnumerator<float> EnableStatBars(List<AlrenixAnimator> animations, float delay)
        {
            for (int i = 0; i < animations.Count; ++i)
            {
                animations[i].gameObject.SetActive(true);
                yield return Timing.WaitForSeconds(delay);
            }
        }

        public void UpdateMenu()
        {
            int numProgressItems = ProgressManager.Instance.ProgressItems.Count;

            TotalPercentageText.text = ProgressManager.Instance.ProgressPercentage.ToString("N0") + "%";

            float offset = 0.0f;

            for (int i = 0; i < numProgressItems; ++i)
            {
                if (ProgressStatBars[i].StatProgressText != null)
                {
                    // Shows the raw counts, for example "3/10".
                    ProgressStatBars[i].StatProgressText.text = ProgressManager.Instance.ProgressItems[i].Progress.Divident + "/" + ProgressManager.Instance.ProgressItems[i].Progress.Divisor;
                }

                if (ProgressStatBars[i].CircleBar != null)
                {
                    // Fill amounts are cumulative: fractions 0.5 and 1.0 over two items give
                    // segment 0 a fill of 0.25 and segment 1 a fill of 0.25 + 0.5 = 0.75, so each
                    // segment shows its share on top of the ones before it.
                    ProgressStatBars[i].CircleBar.fillAmount = offset + ProgressManager.Instance.ProgressItems[i].Progress.Fraction / numProgressItems;

                    offset += ProgressManager.Instance.ProgressItems[i].Progress.Fraction / numProgressItems;
                }
            }

            // Update stat menu items
            for (int i = 0; i < ProgressStatList2.Length; ++i)
            {
                ProgressStatList2[i].UpdateMenu();
            }
        }

        #region overrides

        protected override void OnMenuOpen()
        {
            // Refreshes only when the screen object is active in the hierarchy.
            if (menuScreen.activeInHierarchy)
            {
                UpdateProgressMenu();
            }
        }

        #endregion overrides

        Color GetStatColor(int id)
        {            
            // With no colours configured, every bar is white.
            if (StatColors.Length == 0)
            {
                return Color.white;
            }

            // Colours repeat: with 3 colours, id 4 uses StatColors[1].
            return (StatColors[id % StatColors.Length]);
        }

        public bool IsEnabled()
        {
            if (!menuScreen.activeInHierarchy)
                return false;

            // Results screen is showing, this screen is deactivated
            if (menuScreen.transform.childCount == 0)
                return false;

            return true;
        }

        public void OpenLeaderboardMenu()
        {
            SetActive();
        }

        public override void CloseMenu()
        {
            // The base close runs first, then the top and bottom bars each rewind after their own
            // start delay.
            base.CloseMenu();

            Invoke(nameof(CloseTopStatBars), startOutDelay);
            Invoke(nameof(CloseBottomStatBars), startOutDelayBottom);
        }

        public void CloseTopStatBars()
        {
            Timing.RunCoroutine(AnimateTopStatBars());
        }

        public void CloseBottomStatBars()
        {
            Timing.RunCoroutine(AnimateBottomStatBars());
        }

        IEnumerator<float> AnimateTopStatBars()
        {
            // Walks backwards, so the last bar spawned closes first, with PanelAppearanceDelay
            // between bars.
            for (var i = animations.Count - 1; i > -1; --i)
            {
                animations[i].DoAnimateBackwardsWithNewDelay(0);
                yield return Timing.WaitForSeconds(PanelAppearanceDelay);
            }
        }

        IEnumerator<float> AnimateBottomStatBars()
        {
            for (var i = bottomAnimations.Count - 1; i > -1; --i)
            {
                bottomAnimations[i].DoAnimateBackwardsWithNewDelay(0);
                yield return Timing.WaitForSeconds(BottomPanelAppearanceDelay);
            }
        }

        public void SetActive()
        {
        }

        IEnumerator<float> SetActiveWhenAuthenticated()
        {
            yield return 0.0f;
        }
    }
}
