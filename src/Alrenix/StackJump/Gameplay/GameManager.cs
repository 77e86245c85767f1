/*
 * Runs the game's session loop: it sets up feature flags from the player cohort, starts a run in
 * one of several modes, turns taps into jumps, and ends each run as a death, a clear or a quit.
 * Start records the camera and player transforms, and GameStartInit puts them back before every
 * run. ChunksManager resets the level, and LevelingManager decides whether a loss continues the
 * leveling progression. When a run ends, GameOver saves scores and stats, and doReset chooses
 * between restarting the level, showing an interstitial ad first, or going back to the menu. Runs
 * in Standard mode, which isEndless reports as true, keep high, today and average scores in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;

using Alrenix.StackJump.Themes;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.UI;
using Alrenix.StackJump.Achievements;
using Alrenix.StackJump.Ads;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using System;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using GameAnalyticsSDK;
using Alrenix.StackJump.LevelManager;

namespace Alrenix.StackJump.Gameplay
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other scripts can use it from their Start methods onward; a later
        /// instance replaces it.
        /// </summary>
        public static GameManager instance;
        public int theme = 1;
        public Button startButton;
        public GameObject playerGO;
        public AnimationCurve stackFallAnimation;
        /// <summary>
        /// Not read in this class.
        /// </summary>
        public float PerfectJumpPrecision = 0.025f;

        [HideInInspector]
        public int levelNumber = 100;
        bool firstRun = true;
        public bool firstOpen = true;
        public bool platformsShouldFall;
        public bool stopOnCollision;
        public float resetTime = 2f;
        public float reviveResetTime = 3f;

        /// <summary>
        /// Any value above zero switches Start into endless mode and uses this as the level number.
        /// </summary>
        public int endlessLevelNumber = 0;

        public int currencyRangeMin = 5;
        public int currencyRangeMax = 8;
        public float currencyVerticalOffset = 2.5f;

        public int StartCurrency = 75;

        public float levelCompleteTime = 5f;
        public int levelCompleteReward = 20;

        public float interstitialMinTime = 30f;
        public int minRunsForInterstitial = 5;

        /// <summary>
        /// Holds the level number captured at a Standard start or from leveling; NonSerialized, so
        /// it is never saved with the scene.
        /// </summary>
        [NonSerialized]
        public int cachedLevelNumber;

        [HideInInspector]
        public int currentPlatformsCount = 0;

        private float gameStartedTime;

        [HideInInspector]
        public bool gameStarted;

        Rigidbody rb;

        List<Level.PlatformValues> pValues;
        List<Level.Level> levels = new List<Level.Level>();

        ChunksManager chunksManager;
        Vector3 cameraStartingPosition;
        Vector3 playerStartingPosition;

        Quaternion playerStartingRotation;
        Quaternion cameraStartingRotation;

        bool endlessMode;

        public bool challengesEnabled;
        public bool currencyEnabled;
        public GameObject currencyObject;

        public LevelManager.LevelSettings.GameMode gameMode = LevelManager.LevelSettings.GameMode.Standard;

        public GameObject fireworks;
        public GameObject quitButton;

        /// <summary>
        /// Set by runCompleted before it calls GameOver, so GameOver and doReset can tell a cleared
        /// run from a death; delayedReset and GameStartInit clear it.
        /// </summary>
        public bool clearedGame = false;
        /// <summary>
        /// Set only by exitRun, so that doReset skips the automatic level restart.
        /// </summary>
        bool forceQuit = false;

        /// <summary>
        /// Time.time of the last interstitial, compared with interstitialMinTime to space ads
        /// apart.
        /// </summary>
        public float lastInterstitialTime;

        public bool enableSafeArea = false;

        /// <summary>
        /// The three enable properties below return true unconditionally.
        /// </summary>
        public bool enableScoreZones
        {
            get
            {
                return true;
            }
        }

        public bool enableFeverMode
        {
            get
            {
                return true;
            }
        }

        public bool enableThemeSelection
        {
            get
            {
                return true;
            }
        }

        void Awake()
        {
            // Only the "Currency" cohort turns on challenges and currency; a null or any other
            // cohort turns both off.
            string cohort = DalmevanSauce.GetPlayerCohort();
            if (cohort != null && cohort.Equals("Currency"))
            {
                challengesEnabled = true;
                currencyEnabled = true;
            }
            else
            {
                challengesEnabled = false;
                currencyEnabled = false;
            }

            Application.targetFrameRate = 60;
            // Assigned here in Awake rather than in Start so other components can reach the
            // manager during their own Start.
            instance = this;
            chunksManager = GetComponent<ChunksManager>();
        }


        /// <summary>
        /// Polls every 0.3 seconds until ChallengeAdBar.Instance exists, then activates it once and
        /// ends.
        /// </summary>
        IEnumerator ActivateBannerWhenAvailable()
        {
            Debug.LogError("Starting ActivateBannerWhenAvailable!");
            while (ChallengeAdBar.Instance == null)
            {
                yield return new WaitForSeconds(0.3f);
            }

            ChallengeAdBar.Instance.Activate();
            Debug.LogError("challengeAdBar found activating!");
        }


        void Start()
        {

            // Turns off the default Unity logger from here on, so later Debug calls produce no
            // output.
            Debug.unityLogger.logEnabled = false;

            // PPFirstTime defaults to 1, so this block runs only on the first launch; writing 0
            // and saving right away keeps the starting currency from being granted twice.
            if (PlayerPrefs.GetInt("PPFirstTime", 1) == 1)
            {
                GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(StartCurrency, Stat.RewardCode));
                PlayerPrefs.SetInt("PPFirstTime", 0);
                PlayerPrefs.Save();
                firstOpen = true;
            }
            else
            {
                firstOpen = false;
            }

            CheckDates();

            // The leveling check comes after this one, so when leveling is active its stack count
            // replaces endlessLevelNumber.
            if (endlessLevelNumber > 0)
            {
                levelNumber = endlessLevelNumber;
                endlessMode = true;
            }

            if (LevelingManager.Instance && LevelingManager.Instance.IsLevelingActive)
            {
                levelNumber = LevelingManager.Instance.GetAmountOfStacks();
                cachedLevelNumber = levelNumber;
            }

            if (ES2.Exists("Levels"))
            {
                levels = ES2.LoadList<Level.Level>("Levels");
            }

            // Sets gravity stronger than Earth's -9.81 for every physics body in the scene.
            Physics.gravity = new Vector3(0, -35f, 0);
            Debug.Log("Game manager initiated!");

            rb = playerGO.GetComponent<Rigidbody>();

            // Camera and player transforms are captured once here; GameStartInit restores the
            // player from them at each run start.
            cameraStartingPosition = Camera.main.transform.position;
            cameraStartingRotation = Camera.main.transform.rotation;

            playerStartingPosition = playerGO.transform.position;
            playerStartingRotation = playerGO.transform.rotation;

            StatManager.Instance.SaveAllStatsAsyncDelay(0);
            CharacterManager.Instance.UnlockCharactersBasedOnUnlockRequirements();
        }


        void Update()
        {

            if (gameStarted)
            {
                HandleTouch();
            }
            else
            {
                // Keyboard shortcut that starts a Standard run from the menu without pressing the
                // start button.
                if (Input.GetKeyDown(KeyCode.LeftShift))
                {
                    instance.GameStart();
                    MainMenu.instance.Close();
                }
            }
        }

        /// <summary>
        /// Setup shared by all three start paths; callers set gameMode before calling it and
        /// UpdateTimeScale after it.
        /// </summary>
        void GameStartInit()
        {
            this.clearedGame = false;

            // isEndless is true only in Standard mode, so only Standard runs cache the level
            // number and send OnGameStart.
            if (isEndless())
            {
                cachedLevelNumber = levelNumber;
                GameEventManager.Instance.Notify("OnGameStart", new GameEventArgs());
            }

            // The score goes back to zero unless a leveling player is continuing in Standard mode
            // after a loss, which keeps the score across leveling restarts.
            if (!LevelingManager.Instance || !LevelingManager.Instance.IsLevelingActive || (!LevelingManager.Instance.IsStillAlive && gameMode == LevelManager.LevelSettings.GameMode.Standard))
            {
                ChunksManager.instance.Score = 0;
                LevelingManager.Instance.ShowPanel();
            }


            currentPlatformsCount = 0;
            Player.Instance.transform.position = playerStartingPosition;
            Player.Instance.transform.rotation = playerStartingRotation;
            Player.Instance.ResetAnimation();

            rb = Player.Instance.GetComponent<Rigidbody>();
            // gameStartedTime is assigned only after this call, so InitValues receives the time
            // stored by the previous start, or 0 on the first run.
            chunksManager.InitValues(gameStartedTime);
            chunksManager.StartGame();

            // Leaves the player free only to move along Y, so jumps are purely vertical and the
            // body never tips over.
            rb.constraints = RigidbodyConstraints.FreezePositionX |
                             RigidbodyConstraints.FreezePositionZ |
                             RigidbodyConstraints.FreezeRotationX |
                             RigidbodyConstraints.FreezeRotationY |
                             RigidbodyConstraints.FreezeRotationZ;

            gameStartedTime = Time.fixedTime;
            gameStarted = true;
            quitButton.SetActive(true);

            Player.Instance.StartGame();
            SplitTestManager.Instance.OnGameStarted();

            LevelingManager.Instance.IsStillAlive = true;

            // The only place firstRun is written.
            firstRun = false;
        }


        public void DelayedGameStart()
        {
            // Invoke calls by method name, so renaming GameStart breaks this silently; the tiny
            // delay moves the start to a later frame.
            Invoke("GameStart", 0.001f);
        }


        public void GameStart()
        {

            // Forced to Standard so isEndless is true for this run, whatever mode was used last.
            gameMode = LevelManager.LevelSettings.GameMode.Standard;

            GameStartInit();

            Camera.main.GetComponent<CameraFollow>().StartAnimationFromCurrentPosition("toGameplay");
            AudioController.ResetPitch("Perfect");

            UpdateTimeScale();
        }


        public void GameStartLevel()
        {

            // LevelManager is expected to set gameMode from the level settings before
            // GameStartInit reads it.
            LevelManager.LevelManager.instance.StartGameWithLevelSettings();

            GameStartInit();

            UpdateTimeScale();
        }


        public void GameStartLevel(LevelManager.LevelSettings.LevelCategory category, LevelManager.LevelData data)
        {

            LevelManager.LevelManager.instance.StartGameWithLevelSettings(category, data);

            GameStartInit();

            UpdateTimeScale();
        }

        /// <summary>
        /// Sets the physics step and time scale from gameMode; with menu set to true, time runs at
        /// normal speed but the physics step still follows the mode.
        /// </summary>
        public void UpdateTimeScale(bool menu = false)
        {
            float tScale = 1;
            if (instance.gameMode == LevelSettings.GameMode.SlowMotion)
            {
                tScale = LevelManager.LevelManager.instance.levelSettings.slowTimeScale;
            }
            else if (instance.gameMode == LevelSettings.GameMode.HighSpeed)
            {
                tScale = LevelManager.LevelManager.instance.levelSettings.fastTimeScale;
            }

            // fixedDeltaTime is measured in scaled time, so scaling it keeps physics at 60 steps
            // per real second; for example, a slowTimeScale of 0.5 gives 0.5/60, about 0.0083. At
            // scales of 1 or more the step stays at 1/60.
            if (tScale < 1)
            {
                Time.fixedDeltaTime = tScale / 60;
            }
            else
            {
                Time.fixedDeltaTime = 0.016666668f;
            }

            if (menu)
                tScale = 1f;

            Time.timeScale = tScale;
        }

        /// <summary>
        /// Same mode-to-scale mapping as UpdateTimeScale, without applying it.
        /// </summary>
        public float GetTimeScaleMode()
        {
            if (instance.gameMode == LevelSettings.GameMode.SlowMotion)
            {
                return LevelManager.LevelManager.instance.levelSettings.slowTimeScale;
            }
            else if (instance.gameMode == LevelSettings.GameMode.HighSpeed)
            {
                return LevelManager.LevelManager.instance.levelSettings.fastTimeScale;
            }
            return 1.0f;
        }

        /// <summary>
        /// Factor for turning scaled durations back into real time; at a time scale of 0.5 it
        /// returns 2.
        /// </summary>
        public float GetTimeMod()
        {
            return 1 / Time.timeScale;
        }

        void HandleTouch()
        {
            // A tap that cannot jump yet is passed to runTimer instead of being dropped.
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.LeftShift))
            {
                if (IsPointerOverUIObject() == false)
                {

                    Debug.LogFormat("Can Jump {0}", Player.Instance.canJump());
                    if (Player.Instance.canJump())
                    {
                        Player.Instance.Jump();
                    }
                    else
                    {
                        Player.Instance.runTimer();
                    }


                }

            }
        }

        /// <summary>
        /// Counts any EventSystem raycast hit at the pointer as UI, so taps on buttons and other UI
        /// do not also trigger a jump.
        /// </summary>
        private bool IsPointerOverUIObject()
        {
            // the ray cast appears to require only eventData.position.

            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);


            return results.Count > 0;

        }

        /// <summary>
        /// Entry point for ending a run; with a resetTime of 0 the reset happens right away,
        /// otherwise after resetTime seconds.
        /// </summary>
        public void unhideButton()
        {
            if (resetTime == 0)
            {
                doReset();
            }
            else
            {
                Invoke("doReset", resetTime);
            }
        }

        /// <summary>
        /// Three outcomes. A failed run in a non-Standard mode that was not quit restarts the same
        /// level. Otherwise, if an interstitial is due and the leveling run is not continuing, the
        /// ad is shown at 0.5 s and the menu reset happens at 1 s. In every other case the reset
        /// happens at once.
        /// </summary>
        void doReset()
        {
            if (this.clearedGame == false && !isEndless() && !forceQuit)
            {
                chunksManager.DoReset();
                // Restarting on a later frame lets ChunksManager.DoReset finish before the level
                // is built again.
                Invoke("restartLevel", 0.01f);
            }
            else if (interstitialCheck() && !LevelingManager.Instance.IsStillAlive)
            {
                Invoke("delayedReset", 1f);
                Invoke("doInterstitialCheck", 0.5f);
            }
            else
            {
                delayedReset();
            }
        }

        /// <summary>
        /// Returns to the menu: clears the run flags, resets the level and camera distance, and
        /// sends OnGameEnd with priority.
        /// </summary>
        private void delayedReset()
        {
            this.clearedGame = false;

            this.forceQuit = false;
            chunksManager.DoReset();
            CameraFollow.instance.resetDistance();
            GameEventManager.Instance.NotifyWithPriority("OnGameEnd", new GameEventArgs(1), true);
            LevelingManager.Instance.UpdateIndicators();
            if (ScoreIndicatorManager.InstanceExists()) ScoreIndicatorManager.Instance.OnEnd();
        }

        /// <summary>
        /// All four conditions must hold: at least minRunsForInterstitial total runs, an
        /// interstitial available, at least interstitialMinTime seconds since the last one, and ads
        /// enabled.
        /// </summary>
        private bool interstitialCheck()
        {
            int runCount = StatManager.Instance.GetStatValue("TotalRuns").GetValue<int>();

            float timeNow = Time.time;

            return runCount >= minRunsForInterstitial &&
                      Dalmevan.Sauce.Internal.Ads.DalmevanAds.IsInterstitialAvailable() &&
                      timeNow - lastInterstitialTime >= interstitialMinTime &&
                      Alrenix.Framework.Utility.Singleton<Ad>.Instance.AdsEnabled == true;
        }

        private void doInterstitialCheck()
        {
            float timeNow = Time.time;
            // Checks the time and ad flag again because this runs 0.5 seconds after
            // interstitialCheck passed.
            if (timeNow - lastInterstitialTime >= interstitialMinTime && Ad.Instance.AdsEnabled)
            {
                // The timestamp is updated before the ad plays, so the minimum gap is measured
                // from when the ad starts.
                lastInterstitialTime = Time.time;
                if (Ad.Instance.AdsEnabled == true) LoadingIndicatorController.Instance.ShowIndicator();

                Ad.Instance.PlayInterstitialAd(InterstitialFinished);
            }
        }

        private void InterstitialFinished()
        {
            LoadingIndicatorController.Instance.HideIndicator();

            // Resets the graphics state after the ad closes.
            GL.InvalidateState();
        }

        void restartLevel()
        {
            // Picks a new random character before each automatic restart when random selection is
            // on.
            if (CharacterMenu.instance.SelectRandomCharacter)
            {
                ThemeBuilder.instance.setCharacter(CharacterMenu.instance.GetRandomCharacter());
            }
            CameraFollow.instance.resetDistance();
            GameStartLevel();
        }

        public void SetFrozen(bool frozen)
        {
            chunksManager.SetFrozen(frozen);
            quitButton.SetActive(!frozen); // not offered while the revive is pending
        }

        /// <summary>
        /// Ends a run after a death, a clear or a quit. If a leveling player is still alive, it
        /// stops the game and returns early, so no scores are saved and the camera is not moved,
        /// and play continues within the same progression.
        /// </summary>
        public void GameOver(bool instant = false)
        {
            quitButton.SetActive(false);
            Player.Instance.DisablePlayer();
            chunksManager.GameOver();

            if (LevelingManager.Instance && LevelingManager.Instance.IsLevelingActive && LevelingManager.Instance.IsStillAlive)
            {
                //We still want to intercept to not reset the parallax etc animation when we lost still in the levelingProgression
                gameStarted = false;
                return;
            }
            gameStarted = false;
            SplitTestManager.Instance.OnGameFinished(clearedGame, ChunksManager.instance.Score);

            // Score bookkeeping runs only for Standard runs, which isEndless reports as true.
            if (isEndless())
            {
                int newValue = ChunksManager.instance.Score;
                int highScore = PlayerPrefs.GetInt("PPHighScore", 0);

                if (newValue > highScore)
                    highScore = newValue;

                int averageCount = PlayerPrefs.GetInt("PPAverageCount", 0);
                float averageScore = PlayerPrefs.GetFloat("PPAverageScore", 0);

                // With no stored date, the default is the current time, so the first score of a
                // day is compared within the same day.
                string todayTimeStr = PlayerPrefs.GetString("PPTodayTime", System.DateTime.Now.ToBinary().ToString());
                int todayValue = PlayerPrefs.GetInt("PPTodayScore", 0);

                DateTime todayTime = DateTime.FromBinary(long.Parse(todayTimeStr));

                // Today's score is replaced when the stored date is a different day of year or
                // year, or when the new score beats it.
                if (((todayTime.DayOfYear != System.DateTime.Now.DayOfYear) || (todayTime.Year != System.DateTime.Now.Year)) || (newValue > todayValue))
                {
                    PlayerPrefs.SetString("PPTodayTime", System.DateTime.Now.ToBinary().ToString());
                    PlayerPrefs.SetInt("PPTodayScore", newValue);
                    ChunksManager.instance.todayScore = newValue;
                }

                ChunksManager.instance.previousScore = newValue;
                ChunksManager.instance.highScore = highScore;
                // Running mean; for example, an average of 10 over 3 runs plus a new score of 14
                // gives (30 + 14) / 4 = 11.
                ChunksManager.instance.averageScore = ((averageScore * averageCount) + newValue) / (averageCount + 1);

                PlayerPrefs.SetInt("PPScore", newValue);
                PlayerPrefs.SetInt("PPHighScore", highScore);
                PlayerPrefs.SetInt("PPAverageCount", averageCount + 1);
                PlayerPrefs.SetFloat("PPAverageScore", ChunksManager.instance.averageScore);

                // Groups scores into buckets of 5 for analytics; a score of 23 becomes 23 / 5 =
                // 4.6, which rounds to 5, giving "Score:25".
                GameAnalytics.NewDesignEvent("Score:" + Mathf.RoundToInt(newValue / 5.0f) * 5, newValue);

                GameEventManager.Instance.Notify("UpdateJumps", new GameEventArgs(Player.Instance.jumpCount));
                GameEventManager.Instance.Notify("UpdatePerfectJumps", new GameEventArgs(Player.Instance.perfectJumpCount));
                GameEventManager.Instance.Notify("UpdateScore", new GameEventArgs(newValue));
                GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(Player.Instance.currencyCount));
                GameEventManager.Instance.Notify("UpdateRuns", new GameEventArgs(1));
                GameEventManager.Instance.Notify("OnDeath", new GameEventArgs());

                // Reads TotalRuns after the UpdateRuns notification, so the milestone check sees
                // the new count if the stat has already been updated.
                int runStat = StatManager.Instance.GetStatValue("TotalRuns").GetValue<int>();
                OnAddTotalRunCounter(runStat);

                StatManager.Instance.SaveAllStatsAsyncDelay(0.5f);
                CharacterManager.Instance.UnlockCharactersBasedOnUnlockRequirements();
            }


            if (isEndless())
            {
                if (!instant)
                {
                    Alrenix.Framework.Utility.Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Heavy);
                }
                // An instant game over skips the camera move and goes straight to unhideButton; a
                // cleared Standard run does neither here.
                if (instant)
                {
                    instance.unhideButton();

                }
                else if (!clearedGame)
                {
                    Camera.main.GetComponent<CameraFollow>().moveOut(chunksManager.calculateContainerBoundsEndless(), 0);
                }
            }
            else
            {

                if (!this.clearedGame)
                {
                    // For a failed level, the camera pulls back to the player's mesh bounds grown
                    // by 8 units.
                    var sizeBounds = Player.Instance.GetComponentInChildren<SkinnedMeshRenderer>().bounds;
                    sizeBounds.Expand(8);
                    Camera.main.GetComponent<CameraFollow>().moveOut(sizeBounds, 0);
                    LevelManager.LevelManager.instance.SendLevelFailedAnalytics();
                    if (!instant)
                    {
                        Alrenix.Framework.Utility.Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Heavy);
                    }
                }
                else
                {
                    AudioController.Play(ThemeBuilder.ThemeString("theme{X}Cheer"));
                    if (!instant)
                    {
                        Alrenix.Framework.Utility.Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Success);
                    }
                }
            }
            // Runs for every game over that gets past the leveling early return.
            LevelingManager.Instance.ResetProgressBar();
            UpdateTimeScale();
            Alrenix.StackJump.UI.PerfectJumpCounterUI.instance.Hide();
        }

        /// <summary>
        /// Sends an analytics event only when the run count hits one of the listed milestones.
        /// </summary>
        void OnAddTotalRunCounter(int runStat)
        {
            switch(runStat)
            {
                case 1:
                case 2:
                case 5:
                case 10:
                case 25:
                case 50:
                case 100:
                case 1000:
                    GameAnalytics.NewDesignEvent("RunsPlayed:" + runStat);
                    break;
            }
        }

        /// <summary>
        /// Called when the player clears a run. clearedGame is set first so that GameOver, called
        /// at the end, takes the cheer branch.
        /// </summary>
        public void runCompleted()
        {
            clearedGame = true;
            // A leveling player in Standard mode levels up and gets the stack count of the new
            // level; everyone else advances levelNumber, which is saved as CurrentLevel.
            if (LevelingManager.Instance && LevelingManager.Instance.IsLevelingActive && gameMode == LevelSettings.GameMode.Standard)
            {
                LevelingManager.Instance.LevelUp();
                Player.Instance.DisableFeverMode();
                levelNumber = LevelingManager.Instance.GetAmountOfStacks();
            }
            else
            {
                levelNumber++;
                // Ends the leveling continuation, so the next reset goes to the menu or an ad
                // instead of keeping the score.
                LevelingManager.Instance.IsStillAlive = false;

                if (fireworks != null)
                {
                    GameObject firework = Instantiate(fireworks, Camera.main.transform);
                    firework.transform.localPosition = fireworks.transform.position;
                }

                ES2.Save(levelNumber, "CurrentLevel");

                // The reward is paid only on the first clear of a non-Standard level, checked
                // before ActiveLevelCompleted marks it complete; reversing the order would mean it
                // never pays.
                if (gameMode != LevelSettings.GameMode.Standard &&
                   !LevelManager.LevelManager.instance.GetLevelCompleted(LevelManager.LevelManager.instance.ActiveCategoryID, LevelManager.LevelManager.instance.ActiveLevelID) &&
                   CurrencyEnabled())
                {
                    // UpdateCurrency receives the new total, not the amount added, together with
                    // the reward code.
                    int newCurrency = Player.Instance.currencyCount + levelCompleteReward;
                    GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(newCurrency, Stat.RewardCode));
                    CurrencyRewardText.Instance.SetCurrency(levelCompleteReward);
                    StatManager.Instance.SaveAllStatsAsyncDelay(0);
                }

                if (CurrencyPanel.instance) CurrencyPanel.instance.Show();
                if (gameMode != LevelSettings.GameMode.Standard)
                    LevelManager.LevelManager.instance.ActiveLevelCompleted();
            }
            var sizeBounds = Player.Instance.GetComponentInChildren<SkinnedMeshRenderer>().bounds;
            AudioController.Play("ScoreIndicatorHighscore");
            Camera.main.GetComponent<CameraFollow>().moveOut(sizeBounds, levelCompleteTime);
            Player.Instance.RunFinished();
            this.GameOver(false);

            StatManager.Instance.SaveAllStatsAsyncDelay(0.5f);
            CharacterManager.Instance.UnlockCharactersBasedOnUnlockRequirements();
        }

        /// <summary>
        /// Quits the run at once: it stops the camera's coroutines, restores normal time and sets
        /// forceQuit, so doReset skips the level restart.
        /// </summary>
        public void exitRun()
        {
            CameraFollow.instance.StopAllCoroutines();
            CameraFollow.instance.movingOut = false;
            forceQuit = true;
            Player.Instance.DisablePlayer();
            gameStarted = false;
            quitButton.SetActive(false);
            Time.timeScale = 1;
            chunksManager.GameOver();
            doReset();
        }

        public bool isGameStarted()
        {
            return gameStarted;
        }
        /// <summary>
        /// Returns true only for Standard mode.
        /// </summary>
        public bool isEndless()
        {
            return gameMode == LevelSettings.GameMode.Standard;
        }

        #region SAVING/STREAK

        /// <summary>
        /// Tracks the days-played streak. A last play exactly one day ago adds one, an older one
        /// starts again at 1, and a play on the same day leaves the count as it is. A stored day
        /// later than today is clamped to today. For example, a last day of 100 and a current day
        /// of 101 gives a count of 2 if it was 1.
        /// </summary>
        public void CheckDates()
        {
            int currentDay = GetCurrentDay();

            int lastDay = PlayerPrefs.GetInt("DayPlayLast", 0);
            int playCount = PlayerPrefs.GetInt("DayPlayCount", 1);

            if (lastDay < currentDay - 1)
                playCount = 1;
            else if (lastDay == currentDay - 1)
                playCount++;
            else if (lastDay > currentDay)
                lastDay = currentDay;

            if (StatManager.InstanceExists())
            {
                StatManager.Instance.GetStatFromName("DaysPlayedInARow").SetStatValue(playCount);
            }
            else
            {
                Debug.LogWarning("No stat manager found - stats may not be saved or processed!");
            }

            // Saves only once per day, so several launches on the same day cannot add to the
            // streak more than once.
            if (lastDay != currentDay)
            {
                PlayerPrefs.SetInt("DayPlayLast", currentDay);
                PlayerPrefs.SetInt("DayPlayCount", playCount);
            }
        }

        public int GetCurrentDay()
        {
            // Counts whole days since DateTime.MinValue in local time; the streak logic uses only
            // the differences between these numbers.
            return (int)(System.DateTime.Now - System.DateTime.MinValue).TotalDays;
        }


        #endregion


        #region VISUALS

        /// <summary>
        /// Currency counts as on only when the cohort enabled it and a currency prefab is assigned.
        /// </summary>
        public bool CurrencyEnabled()
        {
            return currencyEnabled && currencyObject != null;
        }

        #endregion

    }
}
