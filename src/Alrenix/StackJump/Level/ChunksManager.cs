/*
 * Builds and tracks the stack of moving platforms for a run. StartGame clears the container. It
 * then either generates platforms randomly through calculateJumpIntervals or reads them from a
 * LevelData preset, giving each Platform a speed, direction, delay and travel time. In Normal
 * mode, completionCheck later calls AddPlatform to append more platforms as the player climbs.
 * Random values come in clusters: one speed, interval or direction is repeated for a few platforms
 * before a new one is drawn. platformOnPlace takes a placed platform and updates score,
 * Time.timeScale and the placed bounds, while Update hides platforms well above the player.
 * InitValues must run before StartGame, since it creates the currentPlatforms list that the
 * generators fill.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.LevelManager;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// This class handles the Platform prefabs, and takes care of generating the platforms for each level.

namespace Alrenix.StackJump.Level
{
    public class ChunksManager : MonoBehaviour
    {

        /// <summary>
        /// Assigned in Awake, so the last ChunksManager to wake is the one other components such as
        /// CurrencyObject reach through it.
        /// </summary>
        public static ChunksManager instance;

        public Transform chunksContainer;
        /// <summary>
        /// Added to the global Time.timeScale each time a platform lands higher than any before it
        /// (see platformOnPlace), so play speeds up as the tower grows.
        /// </summary>
        public float timescaleIncrease;
        public UnityEngine.UI.Text scoreCounter;


        /// <summary>
        /// A cluster's speed is drawn from [lowSpeed, highSpeed]. The 180-unit travel distance
        /// divided by it gives a platform's travel time, e.g. speed 60 takes 3 seconds.
        /// </summary>
        [Header("Stack Speeds")]
        public float lowSpeed;
        public float highSpeed;

        /// <summary>
        /// Gap in seconds between one platform's arrival and the next one's, drawn per cluster from
        /// [lowInterval, highInterval].
        /// </summary>
        [Header("Stack Intervals")]
        public float lowInterval;
        public float highInterval;

        /// <summary>
        /// Inclusive bounds on how many consecutive platforms share one drawn speed, interval or
        /// direction, e.g. 2 and 4 give clusters of 2, 3 or 4.
        /// </summary>
        [Header("Stack Clusters")]
        public int lowClusterSize;
        public int highClusterSize;

        private int levelNumber;
        private float gameStartedTime;
        private float gameTime;
        private int theme;

        private int[] order; // this contains the randomized indices of the order for the platforms


        private int totalOrderCount;

        public float platformStartDistance = 20f;

        [HideInInspector]
        public float currentPlatformY;
        private int currentPlatformDirection = 1;
        /// <summary>
        /// Starts as a zero-size box at the origin and grows in platformOnPlace to enclose every
        /// placed platform's renderer.
        /// </summary>
        private Bounds currentPlatformsBounds;
        [HideInInspector]
        public int currentPlatformsCount;

        /// <summary>
        /// These four are only read here, in Awake, from PlayerPrefs.
        /// </summary>
        public int highScore;
        public float averageScore;
        public int todayScore;
        public int previousScore;

        // Height the last platform landed on
        public float landHeight;

        /// <summary>
        /// Direction handed to the next cluster by createDirectionTable and flipped between -1 and
        /// 1 after each cluster, so the first cluster of a session moves with -1.
        /// </summary>
        private float lastDirection = -1f;

        private List<int> _maxSlices = new List<int>();

        public AnimationCurve blockFlashCurve;

        public float blockFlashDuration = 0.5f;

        /// <summary>
        /// Vertical margin in world units: platforms (in Update) and coin children (in
        /// CurrencyObject) higher than the player's y plus this are hidden.
        /// </summary>
        public float disableRenderingAbovePlayerY = 3f;

        // Keep the instantiated objects to clean
        private List<GameObject> currentPlatforms;

        /// <summary>
        /// Highest local y of a platform counted by platformOnPlace; -1 lets the first platform at
        /// y 0 count.
        /// </summary>
        public float lastPlaced = -1f;

        /// <summary>
        /// Countdown of created platforms until the next coin. It is decremented per platform in
        /// Normal mode with currency enabled, and rerolled after each coin.
        /// </summary>
        private int nextCoin;

        /// <summary>
        /// When set before StartGame, the run is built from this preset instead of random
        /// generation; StartGame clears it afterwards.
        /// </summary>
        public LevelData levelData;
        private int _score;
        /// <summary>
        /// The label updates only while the game is running, except that setting 0 always refreshes
        /// it, so a reset shows even before a run starts.
        /// </summary>
        public int Score
        {
            set
            {
                _score = value;
                if (GameManager.instance.gameStarted || value == 0)
                {
                    scoreCounter.text = _score.ToString();
                }
            }
            get
            {
                return _score;
            }
        }

        /// <summary>
        /// Registers the singleton and loads saved scores, defaulting to 0 for missing keys.
        /// </summary>
        void Awake()
        {
            instance = this;
            highScore = PlayerPrefs.GetInt("PPHighScore", 0);
            averageScore = PlayerPrefs.GetFloat("PPAverageScore", 0);
            todayScore = PlayerPrefs.GetInt("PPTodayScore", 0);
            previousScore = PlayerPrefs.GetInt("PPScore", 0);
        }

        private void Start()
        {
            // int Random.Range excludes its max, hence the +1 so currencyRangeMax itself can be
            // drawn; e.g. 3 and 5 give 3, 4 or 5 platforms until the first coin.
            nextCoin = UnityEngine.Random.Range(GameManager.instance.currencyRangeMin, GameManager.instance.currencyRangeMax + 1);
        }

        void Update()
        {
            // Skipped while the player waits before or after a revive, so gameTime stands still
            // then.
            if (GameManager.instance.gameStarted && !Player.Instance.IsWaitingBeforeRevive() && !Player.Instance.IsWaitingAfterRevive())
            {
                // Time.deltaTime is already scaled by timeScale, so dividing undoes it and
                // gameTime counts unscaled seconds: at timeScale 1.5, a frame with deltaTime 0.015
                // adds 0.01. AddPlatform2 uses this as the start time of platforms appended
                // mid-run.
                gameTime += Time.deltaTime / Time.timeScale;
                for (int i = 0; i < currentPlatforms.Count; ++i)
                {
                    // Skips destroyed entries and objects without a MeshRenderer.
                    if (currentPlatforms[i] && currentPlatforms[i].GetComponent<MeshRenderer>())
                    {
                        if (currentPlatforms[i].transform.position.y > Player.Instance.transform.position.y + disableRenderingAbovePlayerY)
                        {
                            currentPlatforms[i].GetComponent<MeshRenderer>().enabled = false;
                        }
                        else
                        {
                            currentPlatforms[i].GetComponent<MeshRenderer>().enabled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets per-run state. It must run before platforms are generated, because it creates
        /// currentPlatforms, which both generators add to and Update iterates.
        /// </summary>
        public void InitValues(float _gameStartedTime)
        {
            gameStartedTime = 0f;
            gameTime = gameStartedTime;
            currentPlatformsBounds = new Bounds();
            currentPlatformsCount = 0;
            currentPlatformY = 0;
            landHeight = 0;
            currentPlatforms = new List<GameObject>();

            lastPlaced = -1;

            // Get the theme and the number of the current level
            levelNumber = GameManager.instance.levelNumber;
            theme = ThemeBuilder.instance.getTheme();
        }

        // Creates cluster tables
        private List<float> createParamTable(float min, float max)
        {
            // Returns a random-length list filled with one value from [min, max]. Callers consume
            // it from the front and rebuild it when it is empty, so each value applies to a run of
            // consecutive platforms.
            var table = new List<float>();

            var size = getRandomClusterSize();
            var newMinMax = UnityEngine.Random.Range(min, max);

                // Fill the table with clusterSize copies of one random value between min and max
                for (var i=0; i < size; i++)
                {
                    table.Add(newMinMax);
                }

            return table;
        }

        /// <summary>
        /// Like createParamTable, but the value is lastDirection, which is flipped afterwards, so
        /// successive clusters alternate: e.g. sizes 3 then 2 give -1, -1, -1 and then 1, 1.
        /// </summary>
        private List<float> createDirectionTable()
        {
            var table = new List<float>();

            var size = getRandomClusterSize();

            var nextDirection = lastDirection;

            for (var i = 0; i < size; i++)
            {
                table.Add(nextDirection);
            }

            if (lastDirection == -1)
            {
                lastDirection = 1;
            } else
            {
                lastDirection = -1;
            }
            

            return table;
        }

        // Get a random size between lowClusterSize and highClusterSize
        private int getRandomClusterSize()
        {
            // The +1 makes highClusterSize reachable, since int Random.Range excludes its max.
            return UnityEngine.Random.Range(this.lowClusterSize, this.highClusterSize + 1);
        }

        /// <summary>
        /// Timing data for every platform of the run; calculateJumpIntervals rebuilds it and
        /// AddPlatform2 appends to it.
        /// </summary>
        private List<PlatformValues> pValuesList;

        private int towerSize;

        // Calculate the delays and speed for platforms
        public void calculateJumpIntervals()
        {
            // Picks levelNumber prefab indices from the active theme's stackObjects, with repeats
            // allowed, then shuffles them. order.Length also serves as the platform count that
            // completionCheck and AddPlatform2 rely on.
            order = new int[levelNumber];

            int totalOrderCount = ThemeBuilder.instance.getActiveTheme().stackObjects.Length;

            for (int i = 0; i < levelNumber; i++)
            {
                order[i] = UnityEngine.Random.Range(0, totalOrderCount);
            }

            Shuffle(order);

            // Fresh cluster tables for the run; the loop refills each one as it runs out.
            speedValues = createParamTable(lowSpeed, highSpeed);
            intervalValues = createParamTable(lowInterval, highInterval);
            directionValues = createDirectionTable();

            pValuesList = new List<PlatformValues>();

            // Every platform travels this many units before arriving.
            float startDistance = 180f;
            float platformAppearTimer = 0;
            float finalDelay = 0;

            // reset the next hit parameters in-case we re-create the tower
            globalNextInterval = 0;
            globalLastDelay = 0;
            // Each platform arrives at the previous arrival plus the previous platform's Delay,
            // and its DelayAfterLevelStart is that arrival minus its own travel time. Example:
            // speed 60 gives the first platform 3 s of travel and an arrival at 3. With Delay 0.8
            // and a next speed of 90 (2 s of travel), the second gets 3 + 0.8 - 2 = 1.8 and
            // arrives at 3.8.
            for (int i = 0; i < levelNumber; i++)
            {
                if (speedValues.Count == 0)
                {
                    speedValues = createParamTable(lowSpeed, highSpeed);
                }

                if (intervalValues.Count == 0)
                {
                    intervalValues = createParamTable(lowInterval, highInterval);
                }

                if (directionValues.Count == 0)
                {
                    directionValues = createDirectionTable();
                }

                var stack = ThemeBuilder.instance.getActiveTheme().stackObjects[order[i]];
                if (stack == null)
                {
                    Debug.LogError("Failed to get platform - check your current theme's settings! (Theme: " + ThemeBuilder.instance.getActiveTheme().name + ")");
                }

                float thickness = 0f;
                GameObject newPlatform = Instantiate(stack, this.chunksContainer);

                newPlatform.transform.localPosition = Vector3.zero;
                
                var platformValues = newPlatform.GetComponent<Platform>();
                // 1-based index, so the top platform's idx equals order.Length, which
                // completionCheck and isLastPlatform compare against.
                platformValues.idx = i + 1;

                // Randomly add a coin/etc. on top of a platform based on parameters in GameManager...
                if (GameManager.instance.gameMode == LevelSettings.GameMode.Normal && GameManager.instance.CurrencyEnabled())
                {
                    nextCoin -= 1;

                    // The coin is parented to the platform so it moves with it, raised by
                    // currencyVerticalOffset.
                    if (nextCoin <= 0)
                    {
                        GameObject coin = Instantiate(GameManager.instance.currencyObject, newPlatform.transform);
                        coin.transform.localPosition = new Vector3(0, GameManager.instance.currencyVerticalOffset, 8.7F);
                        nextCoin = UnityEngine.Random.Range(GameManager.instance.currencyRangeMin, GameManager.instance.currencyRangeMax + 1);
                    }
                }

                this.currentPlatforms.Add(newPlatform);

                // With thickness 0, distanceWay is exactly startDistance.
                float distanceWay = startDistance - thickness * 0.5f;
                PlatformValues pValues = new PlatformValues();
                pValues.Speed = speedValues[0];
                pValues.Delay = intervalValues[0];
                pValues.Direction = directionValues[0];
                pValues.DelayAfterLevelStart = 0;
                pValues.Distance = distanceWay;
                speedValues.RemoveAt(0);
                intervalValues.RemoveAt(0);
                directionValues.RemoveAt(0);

                // The first platform has delay 0, so its arrival time is just its travel time; its
                // Delay sets the gap before the second arrives.
                if (i == 0)
                {

                    pValues.DelayAfterLevelStart = 0;
                    platformAppearTimer = distanceWay / pValues.Speed;
                    pValues.TimeToTravel = platformAppearTimer;
                    finalDelay = pValues.Delay;

                    // Set later platforms
                    globalNextInterval = finalDelay;
                    // The global fields keep the last arrival time and gap, so AddPlatform2 can
                    // continue the same timeline.
                    globalCurrentHitTime = platformAppearTimer;
                    globalLastDelay = 0;
                }
                else
                {

                    float delayToTravel = distanceWay / pValues.Speed;

                    pValues.TimeToTravel = delayToTravel;

                    pValues.DelayAfterLevelStart = platformAppearTimer + finalDelay - delayToTravel;

                    platformAppearTimer += finalDelay;

                    finalDelay = pValues.Delay;

                    // Set later platforms
                    globalNextInterval = finalDelay;
                    globalCurrentHitTime = platformAppearTimer;
                    globalLastDelay = pValues.DelayAfterLevelStart;
                }

                pValuesList.Add(pValues);
                // Platforms are initialised relative to gameStartedTime, which InitValues sets to
                // 0.
                platformValues.initialize(pValues, gameStartedTime);
                // Each platform raises currentPlatformY by one, one unit per stack level.
                this.incrementYPosition();

                towerSize++;
            }

            // Set the platform values properties per platform time count
            pValuesList.Sort((p1, p2) => p1.DelayAfterLevelStart.CompareTo(p2.DelayAfterLevelStart));
        }

        /// <summary>
        /// Appends one platform on top of the generated run; completionCheck calls it.
        /// </summary>
        private void AddPlatform()
        {
            AddPlatform2();
        }

        /// <summary>
        /// Timeline carried from one generated platform to the next: the gap after the last
        /// arrival, the last arrival time and the last start delay.
        /// </summary>
        float globalNextInterval;
        float globalCurrentHitTime;
        float globalLastDelay;

        private List<float> speedValues;
        private List<float> intervalValues;
        private List<float> directionValues;

        /// <summary>
        /// Continues the timeline left in the global fields by calculateJumpIntervals or a previous
        /// call, refilling any cluster table that has run out.
        /// </summary>
        private void AddPlatform2()
        {
            if (speedValues.Count == 0)
            {
                speedValues = createParamTable(lowSpeed, highSpeed);
            }

            if (intervalValues.Count == 0)
            {
                intervalValues = createParamTable(lowInterval, highInterval);
            }

            if (directionValues.Count == 0)
            {
                directionValues = createDirectionTable();
            }

            // Appended platforms come from getRandomThemeBlock rather than the order table.
            var stack = ThemeBuilder.instance.getRandomThemeBlock();

            float thickness = 0f;
            float startDistance = 180f;
            float platformAppearTimer = globalCurrentHitTime;
            float finalDelay = globalNextInterval;

            GameObject newPlatform = Instantiate(stack, this.chunksContainer);
            newPlatform.transform.localPosition = Vector3.zero;

            var platformValues = newPlatform.GetComponent<Platform>();
            // idx continues the 1-based numbering. order is replaced by a longer array so its
            // Length keeps counting platforms; only its Length is used from here on.
            platformValues.idx = order.Length + 1;
            order = new int[order.Length + 1];

            // Randomly add a coin/etc. on top of a platform based on parameters in GameManager...
            if (GameManager.instance.gameMode == LevelSettings.GameMode.Normal && GameManager.instance.CurrencyEnabled())
            {
                nextCoin -= 1;

                if (nextCoin <= 0)
                {
                    GameObject coin = Instantiate(GameManager.instance.currencyObject, newPlatform.transform);
                    coin.transform.localPosition = new Vector3(0, GameManager.instance.currencyVerticalOffset, 8.7F);
                    nextCoin = UnityEngine.Random.Range(GameManager.instance.currencyRangeMin, GameManager.instance.currencyRangeMax + 1);
                }
            }

            currentPlatforms.Add(newPlatform);

            float distanceWay = startDistance - thickness * 0.5f;
            PlatformValues pValues = new PlatformValues();
            // Speed is multiplied and Delay divided by the current timeScale, which
            // platformOnPlace raises; e.g. at timeScale 1.2, speed 60 becomes 72 and interval 0.6
            // becomes 0.5.
            pValues.Speed = speedValues[0] * Time.timeScale;
            pValues.Delay = intervalValues[0] / Time.timeScale;
            pValues.Direction = directionValues[0];
            pValues.DelayAfterLevelStart = 0;
            pValues.Distance = distanceWay;
            speedValues.RemoveAt(0);
            intervalValues.RemoveAt(0);
            directionValues.RemoveAt(0);

            float delayToTravel = distanceWay / pValues.Speed;

            pValues.TimeToTravel = delayToTravel;

            // Same timeline rule as calculateJumpIntervals: last arrival plus gap, minus this
            // platform's travel time.
            pValues.DelayAfterLevelStart = platformAppearTimer + finalDelay - delayToTravel;

            platformAppearTimer += finalDelay;

            finalDelay = pValues.Delay;

            // Remember the hit parameters for the next platform
            globalNextInterval = finalDelay;
            globalCurrentHitTime = platformAppearTimer;
            globalLastDelay = pValues.DelayAfterLevelStart;

            pValuesList.Add(pValues);
            // Platforms added mid-run are initialised relative to the elapsed unscaled gameTime.
            platformValues.initialize(pValues, gameTime - gameStartedTime);

            incrementYPosition();
        }

        /// <summary>
        /// Builds the run from levelData, one platform per entry. StartGame passes GetTimeScaleMode
        /// as timeScale, and each speed is divided by it.
        /// </summary>
        public void calculateJumpIntervalsPreset(float timeScale = 1f)
        {
            // Amount of platforms is defined by how many platforms the chosen leveldata file has...
            int numPlatforms = levelData.platforms.Length;

            // Only the length matters: it is the platform count that completionCheck compares
            // against.
            order = new int[numPlatforms];

            var theseValues = new List<PlatformValues>();

            float platformSize = 180;

            float tapTiming = 0;
            float tapCounter = 0;

            // Use exact settings from LevelData (rather than creating random settings)
            for (int i = 0; i < numPlatforms; i++)
            {
                GameObject stack = null;

                // The fireball prefab is used for fireball entries in Fireball mode; otherwise a
                // direction-specific block if the theme has them, else a random theme block.
                if(GameManager.instance.gameMode == LevelSettings.GameMode.Fireball && levelData.platforms[i].property == LevelData.PlatformProperty.Fireball)
                {
                    stack = Alrenix.StackJump.LevelManager.LevelManager.instance.levelSettings.fireball;
                } else if (ThemeBuilder.instance.HasDirectionBlocks())
                {
                    stack = ThemeBuilder.instance.getDirectionBlock(levelData.platforms[i].direction == LevelData.Direction.Left ? -1 : 1);
                } else
                {
                    stack = ThemeBuilder.instance.getRandomThemeBlock();
                }

                GameObject newPlatform = Instantiate(stack, this.chunksContainer);
                newPlatform.transform.localPosition = Vector3.zero;

                var platformValues = newPlatform.GetComponent<Platform>();
                platformValues.idx = i + 1;
                if (GameManager.instance.gameMode == LevelSettings.GameMode.Fireball && levelData.platforms[i].property == LevelData.PlatformProperty.Fireball)
                {
                    platformValues.isFireball = true;
                    // Right-moving fireballs are mirrored by negating the x scale.
                    if (levelData.platforms[i].direction == LevelData.Direction.Right)
                    {
                        var ls = newPlatform.transform.localScale;
                        ls.x *= -1;
                        newPlatform.transform.localScale = ls;
                    }
                }

                // Randomly add a coin/etc. on top of a platform based on parameters in GameManager...
                if (GameManager.instance.gameMode == LevelSettings.GameMode.Normal && GameManager.instance.CurrencyEnabled())
                {
                    nextCoin -= 1;

                    if (nextCoin <= 0)
                    {
                        GameObject coin = Instantiate(GameManager.instance.currencyObject, newPlatform.transform);
                        coin.transform.localPosition = new Vector3(0, GameManager.instance.currencyVerticalOffset, 8.7F);
                        nextCoin = UnityEngine.Random.Range(GameManager.instance.currencyRangeMin, GameManager.instance.currencyRangeMax + 1);
                    }
                }

                currentPlatforms.Add(newPlatform);

                // Speed divided by timeScale: e.g. speed 90 at timeScale 1.5 gives 60, so the 180
                // units take 3 s.
                float distanceWay = platformSize;
                PlatformValues pValues = new PlatformValues();   // We set the speed values here based on the platform definitions in the LevelData
                pValues.Speed = levelData.platforms[i].speed / timeScale;
                // An entry's interval is the gap before that entry arrives, so each platform's
                // Delay comes from the next entry and the last one gets 0.
                pValues.Delay = (i >= numPlatforms - 1) ? 0 : levelData.platforms[i + 1].interval; // for next platform
                pValues.Direction = levelData.platforms[i].direction == LevelData.Direction.Left ? -1 : 1;
                pValues.DelayAfterLevelStart = 0;
                pValues.Distance = distanceWay;

                // tapTiming and tapCounter play the roles of platformAppearTimer and finalDelay in
                // calculateJumpIntervals.
                if (i == 0)
                {
                    pValues.DelayAfterLevelStart = 0;
                    tapTiming = distanceWay / pValues.Speed;
                    pValues.TimeToTravel = tapTiming;
                    tapCounter = pValues.Delay;
                }
                else
                {
                    float delayToTravel = distanceWay / pValues.Speed;
                    pValues.TimeToTravel = delayToTravel;
                    pValues.DelayAfterLevelStart = tapTiming + tapCounter - delayToTravel;
                    tapTiming += tapCounter;
                    tapCounter = pValues.Delay;
                }

                theseValues.Add(pValues);
                platformValues.initialize(pValues, gameStartedTime);
                // Fireball entries do not count as a stack level, so currentPlatformY only rises
                // for ordinary platforms.
                if (!platformValues.isFireball)
                {
                    incrementYPosition();
                }
            }

            theseValues.Sort((p1, p2) => p1.DelayAfterLevelStart.CompareTo(p2.DelayAfterLevelStart));
        }

        /// <summary>
        /// Forwards game over to each live platform; destroyed entries test false and are skipped.
        /// </summary>
        public void GameOver()
        {
            for (int i = 0; i < currentPlatforms.Count; ++i)
            {
                if (currentPlatforms[i])
                {
                    Platform platformValues = currentPlatforms[i].GetComponent<Platform>();
                    platformValues.GameOver();
                }
            }
        }

        /// <summary>
        /// Applies the freeze state to every platform in creation order.
        /// </summary>
        public void SetFrozen(bool frozen)
        {
            for (int i = 0; i < currentPlatforms.Count; ++i)
            {
                Platform platformValues = currentPlatforms[i].GetComponent<Platform>();
                platformValues.SetFrozen(frozen);
            }
        }

        /// <summary>
        /// Only the first platform in creation order that has not reached its destination is
        /// snapped to its final position.
        /// </summary>
        public void Revive()
        {
            // Stop at the first unfinished platform
            foreach (GameObject platformObject in currentPlatforms)
            {
                if (!platformObject.GetComponent<Platform>().IsDestinationReached())
                {
                    platformObject.GetComponent<Platform>().MoveToFinalPosition();
                    break;
                }
            }
        }

        public void DoReset()
        {
            removeOldRun();
        }

        public void StartGame()
        {
            // Remove previous run if it exists
            removeOldRun();

            // Level manager selects presets, normal calculated
            if (levelData == null)
            {
                calculateJumpIntervals();
            }
            else
            {
                // Clearing levelData afterwards makes the next StartGame fall back to random
                // generation unless a preset is assigned again.
                calculateJumpIntervalsPreset(GameManager.instance.GetTimeScaleMode());

                // return to own system
                levelData = null;
            }

            lastPlaced = -1;
            // The score carries over into a new start only while leveling is active and the player
            // is still alive.
            if (!LevelingManager.Instance || !LevelingManager.Instance.IsLevelingActive || !LevelingManager.Instance.IsStillAlive)
            {
                Score = 0;
            }
        }

        /// <summary>
        /// Takes the idx of the platform just landed on and returns whether the run is complete.
        /// </summary>
        public bool completionCheck(int idx)
        {
            landHeight = idx;

            if (LevelingManager.Instance)
                LevelingManager.Instance.LevelProgress(idx);

            // In leveling with the Normal game mode, completion is reached once idx reaches the
            // level's stack count, and no platforms are appended.
            if (LevelingManager.Instance && LevelingManager.Instance.IsLevelingActive && GameManager.instance.gameMode == Alrenix.StackJump.LevelManager.LevelSettings.GameMode.Normal)
            {
                return idx >= LevelingManager.Instance.GetAmountOfStacks();
            }

            // In Normal mode, platforms are appended until at least endlessLevelNumber remain
            // above idx: with 10 platforms, idx 8 and endlessLevelNumber 5, three are added,
            // making 13. The equality below then holds in Normal mode only when endlessLevelNumber
            // is 0 or less; other modes complete at the top platform.
            while (order.Length - idx < GameManager.instance.endlessLevelNumber && GameManager.instance.gameMode == LevelSettings.GameMode.Normal)
            {
                AddPlatform();
            }

            return idx.Equals(order.Length);
        }

        private void incrementYPosition()
        {
            currentPlatformY += 1;
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so childCount and the indices stay stable
        /// during the loop. currentPlatforms keeps its entries until InitValues replaces the list.
        /// </summary>
        private void removeOldRun()
        {
            Debug.Log("chunksContainer.childCount: " + chunksContainer.childCount);
            for (int i = 0; i < chunksContainer.childCount; ++i)
            {
                Destroy(chunksContainer.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Needs a Renderer on every direct child. The centre is the mean of their centres, and the
        /// box then grows from zero size to enclose every renderer beneath them.
        /// </summary>
        public Bounds calculateContainerBounds()
        {
            Vector3 center = Vector3.zero;
            foreach (Transform chunk in chunksContainer)
                center += chunk.GetComponent<Renderer>().bounds.center;
            center /= chunksContainer.childCount; //center is average center of children

            //Now you have a center, calculate the bounds by creating a zero sized 'Bounds', 
            Bounds bounds = new Bounds(center, Vector3.zero);
            foreach (Transform chunk in chunksContainer)
            {
                foreach (Renderer renderer in chunk.GetComponentsInChildren<Renderer>())
                    bounds.Encapsulate(renderer.bounds);
            }

            return bounds;
        }

        public Bounds calculateContainerBoundsEndless()
        {
            // Needs at least two children. The box has zero x and z size and spans from child 1's
            // position upward by one unit per placed platform; e.g. a count of 4 gives a centre 2
            // above child 1.
            Vector3 center = chunksContainer.GetChild(1).position + currentPlatformsCount * Vector3.up * 0.5f;
            return new Bounds(center, Vector3.up * currentPlatformsCount);
        }

        /// <summary>
        /// Only a platform landing higher than lastPlaced adds score (in endless) and raises
        /// Time.timeScale; the count and bounds grow on every call.
        /// </summary>
        public void platformOnPlace(GameObject platform)
        {
            if (platform.transform.localPosition.y > lastPlaced)
            {
                if (GameManager.instance.isEndless())
                {
                    GameEventManager.Instance.Notify("OnScoreIncrease", new GameEventArgs(new object[] { LevelingManager.Instance.BaseScore }));
                    Score += LevelingManager.Instance.BaseScore;
                }
                lastPlaced = platform.transform.localPosition.y;
                Time.timeScale += timescaleIncrease;
            }
            currentPlatformsCount++;
            currentPlatformsBounds.Encapsulate(platform.GetComponent<Renderer>().bounds);
        }

        public Bounds getCurrentBounds()
        {
            return currentPlatformsBounds;
        }
        public void setCurrentPlatformDirection(int platformValuesDirection)
        {
            currentPlatformDirection = platformValuesDirection;
        }

        /// <summary>
        /// Reads the child at currentPlatformsCount, the first one not yet counted by
        /// platformOnPlace; the currentPlatformDirection field is not read.
        /// </summary>
        public int getCurrentPlatformDirection()
        {
            return (int)chunksContainer.GetChild(currentPlatformsCount).GetComponent<Platform>().GetDirection();
        }

        public int getPlatformDirection(int idx)
        {
            return recursiveGetPlatformDirection(idx);
        }

        /// <summary>
        /// Returns the direction of the first child at or after idx whose direction is nonzero, or
        /// 0 past the end; e.g. directions 0, 0, 1 give 1 for idx 0.
        /// </summary>
        public int recursiveGetPlatformDirection(int idx)
        {
            if (chunksContainer.childCount <= idx) return 0;

            int dir = (int)chunksContainer.GetChild(idx).GetComponent<Platform>().GetDirection();
            if (dir == 0) return recursiveGetPlatformDirection(idx + 1);

            return dir;
        }

        /// <summary>
        /// Platform idx values are 1-based, so the top child's idx equals childCount.
        /// </summary>
        public bool isLastPlatform(int platformIdx)
        {
            return chunksContainer.childCount == platformIdx;
        }

        /// <summary>
        /// int Random.Range excludes t, so r is 0..t-1 and every element is swapped with a strictly
        /// earlier one.
        /// </summary>
        private void Shuffle(int[] a)
        {
            for (int t = a.Length - 1; t > 0; t--)
            {
                int r = UnityEngine.Random.Range(0, t);
                int tmp = a[t];
                a[t] = a[r];
                a[r] = tmp;
            }
        }

    }

}
