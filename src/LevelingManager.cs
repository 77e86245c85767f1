/*
 * Stores the player's leveling progression, which is active only for the "LevelingProgression"
 * cohort, and saves the current level through SaveManager. GameManager uses GetAmountOfStacks for
 * the level length, IsStillAlive to decide whether a loss keeps the run going, and LevelUp after a
 * cleared Standard run. The slider, the panel animation and the offsets of score indicators show
 * the progress, and BaseScore, PerfectJumpScore and GetPointCount scale scoring by level.
 */
using System.Collections;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class LevelingManager : MonoBehaviour
{
    public static LevelingManager Instance;

    bool levelingActive;
    bool stillAlive;

    const string currentLevelSaveKey = "LevelingManager-currentLevelSaveKey";
    int currentLevel = 1;

    [Header("User Interface")]
    public GameObject progressBarParent;
    public Text currentLevelText;
    public Text nextLevelText;
    public Slider levelSlider;

    public ScoreIndicatorOffset[] objectsToMove;

    public DOTweenAnimation panelAnimation;
    public DOTweenAnimation levelupCircleAnimation;

    public int stacksOnStart = 5;
    public int stacksPerLevel = 2;

    public float distanceToMove = 50;

    [Header("Animations")]
    public float increaseDuration = 0.1f;

    [Header("Score Indicators")]
    public int pointsPerLevel = 25;
    [Tooltip("If an indicator is within this range of the current score on a level up it gets reset.")]
    public int levelUpResetRange = 10;

    public bool IsLevelingActive
    {
        get { return levelingActive; }
    }

    /// <summary>
    /// Reads as false whenever leveling is inactive, whatever was last assigned.
    /// </summary>
    public bool IsStillAlive
    {
        get { return stillAlive && levelingActive; }
        set { stillAlive = value; }
    }

    /// <summary>
    /// Points per stack: the current level when leveling is active, otherwise 1.
    /// </summary>
    public int BaseScore
    {
        get
        {
            if (levelingActive) return currentLevel;
            return 1;
        }
    }

    public int PerfectJumpScore
    {
        get
        {
            if (levelingActive) return currentLevel - 1;
            return 0;
        }
    }


    /// <summary>
    /// After a reset, any indicator whose RawScore is less than levelUpResetRange above the current
    /// score is reset, including indicators already below it. For example, with a score of 40 and a
    /// range of 10, an indicator at 45 has a difference of 5 and is reset.
    /// </summary>
    public void UpdateIndicators()
    {
        if (!IsLevelingActive) return;

        UpdateProgressBar();

        foreach (ScoreIndicator indicator in ScoreIndicator.indicators.Values)
        {
            if ((indicator.RawScore - ChunksManager.instance.Score) < levelUpResetRange)
            {
                Debug.Log("Too close to player spawn!:" + indicator.gameObject.name + " Score difference:" + (indicator.RawScore - ChunksManager.instance.Score));
                indicator.ForceReset();
            }
        }
    }

    void Awake()
    {
        Instance = this;

        // Loads the saved level when there is one; otherwise the level starts at 1.
        if (Alrenix.Framework.Saving.SaveManager.Exists(currentLevelSaveKey))
            currentLevel = Alrenix.Framework.Saving.SaveManager.Load<int>(currentLevelSaveKey);

        switch (DalmevanSauce.GetPlayerCohort())
        {
            case "LevelingProgression":
                levelingActive = true;
                break;
            default:
                DisableLeveling();
                break;
        }
    }

    private void DisableLeveling()
    {
        levelingActive = false;
        progressBarParent.SetActive(false);
    }

    /// <summary>
    /// Stacks in a level grow linearly; with the defaults, level 3 needs 5 + 2 × 2 = 9.
    /// </summary>
    public int GetAmountOfStacks()
    {
        return stacksOnStart + stacksPerLevel * (currentLevel - 1);
    }

    void Start()
    {
        UpdateLevelCounters();

        levelSlider.maxValue = GetAmountOfStacks();
        levelSlider.minValue = 0;
        levelSlider.value = 0;
        UpdateLevelSlider();
    }

    void UpdateLevelCounters()
    {
        currentLevelText.text = "" + currentLevel;
        nextLevelText.text = "" + (currentLevel + 1);
    }

    /// <summary>
    /// Hides the fill graphic at zero so an empty slider shows no fill.
    /// </summary>
    private void UpdateLevelSlider()
    {
        if (levelSlider.value == 0)
            levelSlider.fillRect.gameObject.SetActive(false);
        else
            levelSlider.fillRect.gameObject.SetActive(true);
    }

    public void LevelProgress(int newValue)
    {
        StartCoroutine(AnimateProgress(newValue));
    }

    public void ShowPanel()
    {
        if (!levelingActive) return;

        progressBarParent.SetActive(true);
        panelAnimation.DORestart();

        MoveObjects();
    }

    public void HidePanel()
    {
        if (!levelingActive) return;

        panelAnimation.DOPlayBackwards();
        // Waits for the reversed tween's delay plus its duration before hiding the panel.
        StartCoroutine(DisableAfterTime(panelAnimation.delay + panelAnimation.duration));

        ResetObjects();
    }

    void Update()
    {
        // Debug key that moves the objects without showing the panel.
        if (Input.GetKeyDown(KeyCode.L))
        {
            MoveObjects();
        }
    }

    void MoveObjects()
    {
        for (int i = 0; i < objectsToMove.Length; i++)
        {
            objectsToMove[i].SetOffset(distanceToMove);
        }
    }

    void ResetObjects()
    {
        for (int i = 0; i < objectsToMove.Length; i++)
        {
            objectsToMove[i].SetOffset(0);
        }
    }

    IEnumerator DisableAfterTime(float duration)
    {
        yield return new WaitForSeconds(duration);
        progressBarParent.SetActive(false);
    }

    /// <summary>
    /// Moves the slider linearly from its current value to newValue over increaseDuration, then
    /// sets the exact value at the end, since the last frame's timer can overshoot.
    /// </summary>
    IEnumerator AnimateProgress(int newValue)
    {
        var startValue = levelSlider.value;
        var timer = 0f;
        while (timer < increaseDuration)
        {
            timer += Time.deltaTime;
            levelSlider.value = startValue + (timer / increaseDuration) * (newValue - startValue);
            UpdateLevelSlider();
            yield return null;
        }
        levelSlider.value = newValue;
        UpdateLevelSlider();
    }

    public void ResetProgressBar()
    {
        LevelProgress(0);
    }

    internal void LevelUp()
    {
        // The new level is saved at once, so it persists even if the run is abandoned.
        currentLevel++;
        levelupCircleAnimation.DORestart();
        // Save the change:
        Alrenix.Framework.Saving.SaveManager.Save<int>(currentLevel, currentLevelSaveKey);
    }

    /// <summary>
    /// Called after a reset to size the slider for the current level's stack count and clear it.
    /// </summary>
    public void UpdateProgressBar()
    {
        levelSlider.maxValue = GetAmountOfStacks();
        levelSlider.value = 0;
        levelupCircleAnimation.DORewind();
        UpdateLevelSlider();
        UpdateLevelCounters();
    }

    /// <summary>
    /// Scales with level when leveling is active, for example 3 × 25 = 75; otherwise it is fixed at
    /// 50.
    /// </summary>
    public int GetPointCount()
    {
        if (levelingActive)
        {
            return (currentLevel * pointsPerLevel);
        }
        else
        {
            return 50;
        }
    }
}
