/*
 * Plays whole runs in the game's scene through the RoundTests and Engine helpers, advancing game
 * time frame by frame. TapBefore times each tap from the turn of a tower block, and Climb repeats
 * it block by block until the run ends or the tower runs out. EndRun, StartLevel and
 * WaitForReviveOffer bring the scene to a known menu or screen before the checks, and each asserts
 * its step finished within a time limit. Some tests call Restart midway to check what a fresh
 * start loads from the same save folder.
 */
using System;
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Module.Revive;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.LevelManager;
using Alrenix.StackJump.UI;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace StackJump.Tests
{
    /// <summary>Revive, interstitials, leveling, score indicators, level mode and quitting a run, through the game's scene.</summary>
    public class LevelsTests : EngineTest
    {
        /// <summary>
        /// These are looked up again on every access, so they follow objects rebuilt by Restart.
        /// </summary>
        static ReviveScreen Revive => Object.FindObjectOfType<ReviveScreen>();
        static GameObject Spinner => LoadingIndicatorController.Instance.indicator;
        static Transform Tower => ChunksManager.instance.chunksContainer;
        static float PlayerY => Player.Instance.transform.position.y;

        internal static void WaitForReviveOffer()
        {
            // This fails the test unless the revive menu is shown and interactable within 10 s; it
            // then runs a further 0.6 s.
            Assert.True(Engine.RunUntil(() => Revive.menuScreen.activeInHierarchy && Revive.canvasGroup.interactable, 10f));
            Engine.RunSeconds(0.6f);
        }

        /// <summary>Taps when the tower's given block is the given time from rest (measured by its turn).</summary>
        static void TapBefore(int child, float seconds)
        {
            // A block is at rest when its y angle reaches 180, so the distance left is |180 - y|.
            Transform block = Tower.GetChild(child);
            float last = Mathf.Abs(180f - block.localEulerAngles.y);
            Assert.True(Engine.RunUntil(() =>
            {
                // Each frame, left divided by turned × 60 estimates the seconds until rest,
                // assuming 60 frames a second. For example, 6° left at 0.3° a frame gives 6 / 18 =
                // 0.33 s, which meets 0.34. Frames where the block doesn't close in are skipped.
                float left = Mathf.Abs(180f - block.localEulerAngles.y), turned = last - left;
                last = left;
                return turned > 0 && left / (turned * 60f) <= seconds;
            }, 10f));
            RoundTests.Tap();
        }

        /// <summary>Lands on (or jumps over) each block from the given one until the run ends.</summary>
        static void Climb(int from = 0)
        {
            // This stops as soon as the run ends or the tower has no more blocks.
            for (int i = from; i < Tower.childCount && GameManager.instance.gameStarted; i++)
            {
                // The lead grows under slow motion (0.34 / 0.7 ≈ 0.49 s) but never drops below
                // 0.34 s. The wait scales the other way: 0.9 / 1.3 ≈ 0.69 s at high speed and 0.9
                // / 0.7 ≈ 1.29 s in slow motion.
                TapBefore(i, 0.34f / Mathf.Min(Time.timeScale, 1f));
                Engine.RunSeconds(0.9f / Time.timeScale);
            }
        }

        /// <summary>A run from the main menu that ends at the first hit, back to the menu.</summary>
        internal static void EndRun()
        {
            // Refusing the revive ends the run at its first hit.
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
        }

        static void StartLevel(string button)
        {
            RoundTests.Click("Levels");
            Assert.True(LevelSelectMenu.instance.isOpen);
            RoundTests.Click(button);
            Assert.True(GameManager.instance.gameStarted);
        }

        [Fact]
        public void WatchingTheReviveVideoPutsThePlayerBackOnTheTowerAndTheRunGoesOn()
        {
            RoundTests.Load();
            RoundTests.Click("Play");
            // A single landing, then a hit, brings up the revive offer.
            RoundTests.LandOnNext();
            WaitForReviveOffer();
            RoundTests.Click("Video");
            Assert.True(Spinner.activeSelf);
            Assert.True(Engine.RunUntil(() => !Revive.menuScreen.activeInHierarchy, 5f));
            Assert.False(Spinner.activeSelf);
            Assert.Equal(2f, PlayerY, 1); // on top of the block that hit him
            Assert.Equal(2, ChunksManager.instance.Score);

            // This waits out reviveResetTime, then climbs on from the block the player stands on.
            Engine.RunSeconds(GameManager.instance.reviveResetTime);
            Climb(ChunksManager.instance.currentPlatformsCount);
            Assert.True(ChunksManager.instance.Score > 2);
        }

        [Fact]
        public void PayingRevivesAndLettingTheTimerRunOutEndsTheRun()
        {
            // The "Currency" load provides coins to pay for the revive later.
            RoundTests.Load("Currency");
            RoundTests.Click("Play");
            WaitForReviveOffer();
            // After the offer, the run is still going at 4 s and over by 5 s.
            Engine.RunSeconds(4f);
            Assert.True(GameManager.instance.gameStarted);
            Engine.RunSeconds(1f);
            Assert.False(GameManager.instance.gameStarted);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));

            RoundTests.Click("Play");
            WaitForReviveOffer();
            Assert.Equal("30", Revive.YesButtonPrice.text);
            int coins = RoundTests.Stat("TotalCurrency");
            // The sound is stopped first so that IsPlaying proves this click started it.
            AudioController.Stop("CurrencyRemove");
            RoundTests.Click("PayRevive");
            Assert.Equal(coins - 30, RoundTests.Stat("TotalCurrency"));
            Assert.True(AudioController.IsPlaying("CurrencyRemove"));
            Assert.True(Engine.RunUntil(() => !Revive.menuScreen.activeInHierarchy, 2f));
            Assert.True(GameManager.instance.gameStarted);
            // The paid revive leaves the player at height 1, where the first test's video revive,
            // after one landing, gave 2.
            Assert.Equal(1f, PlayerY, 1);
        }

        [Fact]
        public void ADestroyedReviveScreenNoLongerAnswersAdEvents()
        {
            RoundTests.Load();
            int accepted = 0;
            GameEventManager.Instance.Subscribe("OnReviveAccepted", (s, a) => accepted++);
            // Unity destroys at the end of the frame, so the frame below is needed before the
            // notify.
            Object.Destroy(Revive.gameObject);
            Engine.Frame();
            GameEventManager.Instance.Notify("OnReviveAdWatched", new GameEventArgs());
            Assert.Equal(0, accepted);
        }

        [Fact]
        public void AnInterstitialShowsBetweenRunsAfterEnoughRunsAndTimeAndTheSpinnerGoesOffWhenItCloses()
        {
            RoundTests.Load();
            int shown = 0;
            bool spinnerWhileShown = false;
            // This counts each show and records whether the spinner was up at that moment.
            MoPubManager.OnInterstitialShownEvent += id => { shown++; spinnerWhileShown = Spinner.activeSelf; };
            // 31 s past the start clears the 30 s window after a start that the end of this test
            // relies on.
            Engine.RunSeconds(31f);
            EndRun();
            Assert.Equal(0, shown); // one run of the five

            // Adding 3 runs makes the next run the fifth: 1 + 3 + 1.
            GameEventManager.Instance.Notify("UpdateRuns", new GameEventArgs(3));
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => shown == 1, 10f));
            Assert.True(spinnerWhileShown);
            Assert.True(Engine.RunUntil(() => !Spinner.activeSelf, 2f)); // when it closes
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));

            // within the game's 30 s of the last one: none, even on the third game since, which makes one due for the SDK
            EndRun();
            EndRun();
            EndRun();
            Assert.Equal(1, shown);

            // with the game's spacing off the SDK's pacing decides: the games since the last one make one due within its 30 s...
            GameManager.instance.interstitialMinTime = 0f;
            EndRun();
            Assert.Equal(2, shown);
            // ...but a single game since is too soon after the last one: the ad finishes at once and the spinner goes off
            EndRun();
            Assert.Equal(2, shown);
            Assert.False(Spinner.activeSelf);

            // and a run within 30 s of the start is too soon
            Restart();
            RoundTests.Load();
            MoPubManager.OnInterstitialShownEvent += id => shown++;
            GameManager.instance.interstitialMinTime = 0f;
            EndRun();
            Assert.Equal(2, shown);
        }

        [Fact]
        public void LevelingRaisesTheStackCountAndKeepsTheLevelAcrossStarts()
        {
            // The best score of 12 is seeded before the load reads it.
            PlayerPrefs.SetInt("PPHighScore", 12);
            RoundTests.Load("LevelingProgression");
            LevelingManager leveling = LevelingManager.Instance;
            Transform score = ChunksManager.instance.scoreCounter.transform;
            float scoreY = score.localPosition.y;
            RoundTests.Click("Play");
            // The first leveled tower has 5 blocks; the score counter drops by distanceToMove and
            // the progress bar is shown.
            Assert.Equal(5, Tower.childCount);
            Assert.Equal(scoreY - leveling.distanceToMove, score.localPosition.y);
            Assert.True(leveling.progressBarParent.activeSelf);

            Climb();
            // Clearing the tower raises levelNumber to 7, which the menu shows as level "2" with a
            // slider maximum of 7.
            Assert.Equal(7, GameManager.instance.levelNumber);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 15f));
            Assert.Equal("2", leveling.currentLevelText.text);
            Assert.Equal(7f, leveling.levelSlider.maxValue);
            // the best score is within reach of the carried score: its marker sits this run out
            Engine.Frame();
            Assert.False(ScoreIndicator.indicators[ScoreIndicator.IndicatorStat.HighScore].content.activeSelf);

            int carried = ChunksManager.instance.Score;
            RoundTests.Click("Play");
            // The next tower has 7 blocks, one per level number, and the score carries over from
            // the last run.
            Assert.Equal(7, Tower.childCount);
            RoundTests.LandOnNext();
            Assert.Equal(carried + 2, ChunksManager.instance.Score);

            // Both the level number and its label survive a start.
            Restart();
            RoundTests.Load("LevelingProgression");
            Assert.Equal(7, GameManager.instance.levelNumber);
            Assert.Equal("2", LevelingManager.Instance.currentLevelText.text);
        }

        [Fact]
        public void TheScoreIndicatorsStandAtTheScoresTheyNameAndTheOnePassedIsNamed()
        {
            // Today's time is set to now, so today's best of 5 counts. An average of 4.4 shows as
            // 4.
            PlayerPrefs.SetInt("PPHighScore", 8);
            PlayerPrefs.SetInt("PPScore", 2);
            PlayerPrefs.SetFloat("PPAverageScore", 4.4f);
            PlayerPrefs.SetInt("PPAverageCount", 5);
            PlayerPrefs.SetString("PPTodayTime", DateTime.Now.ToBinary().ToString());
            PlayerPrefs.SetInt("PPTodayScore", 5);
            RoundTests.Load();
            foreach (var (stat, text, y) in new[] { (ScoreIndicator.IndicatorStat.HighScore, "Best 8", 8f), (ScoreIndicator.IndicatorStat.PreviousScore, "Previous 2", 2f),
                         (ScoreIndicator.IndicatorStat.AverageScore, "Average 4", 4f), (ScoreIndicator.IndicatorStat.TodaysBest, "Today 5", 5f) })
            {
                ScoreIndicator indicator = ScoreIndicator.indicators[stat];
                // Each indicator stands at a height equal to the score it names.
                Assert.Equal(y, indicator.transform.position.y);
                Assert.Equal(text, indicator.label.text);
                Assert.True(indicator.content.activeSelf);
            }

            RoundTests.Click("Play");
            // Two landings pass the previous score of 2: it is named as passed and its marker is
            // hidden, while the average's stays.
            RoundTests.LandOnNext();
            RoundTests.LandOnNext();
            Text passed = ScoreIndicatorManager.Instance.passedText;
            Assert.True(passed.gameObject.activeSelf);
            Assert.Equal("Previous", passed.text);
            Assert.False(ScoreIndicator.indicators[ScoreIndicator.IndicatorStat.PreviousScore].content.activeSelf);
            Assert.True(ScoreIndicator.indicators[ScoreIndicator.IndicatorStat.AverageScore].content.activeSelf);
        }

        [Theory]
        [InlineData("SlowMotion1", LevelSettings.GameMode.SlowMotion, 0.7f)]
        [InlineData("HighSpeed1", LevelSettings.GameMode.HighSpeed, 1.3f)]
        [InlineData("PerfectJumps1", LevelSettings.GameMode.PerfectJumps, 1f)]
        public void ALevelStartsFromTheLevelMenuInItsModeAndIsCleared(string button, LevelSettings.GameMode mode, float timeScale)
        {
            RoundTests.Load();
            StartLevel(button);
            Assert.Equal(mode, GameManager.instance.gameMode);
            Assert.False(GameManager.instance.isEndless());
            Assert.Equal(timeScale, Time.timeScale);
            // Each of these levels has a 4-block tower.
            Assert.Equal(4, Tower.childCount);

            Climb();
            Assert.True(GameManager.instance.clearedGame);
            Assert.True(Engine.RunUntil(() => LevelSelectMenu.instance.isOpen, 15f));
            Assert.False(MainMenu.instance.isOpen);
            // A cleared level's label gains a check mark.
            Assert.Equal("1 ✓", GameObject.Find(button + "Label").GetComponent<Text>().text);
        }

        [Fact]
        public void AFailedLevelIsRetriedAndOnlyItsFirstClearPays()
        {
            RoundTests.Load("Currency");
            int total = RoundTests.Stat("TotalCurrency");
            StartLevel("Fireball1");
            TapBefore(0, 0.34f);
            // the fireball hits the player standing on the first block: the level fails and starts again
            Assert.True(Engine.RunUntil(() => !GameManager.instance.gameStarted, 10f));
            Assert.NotNull(Player.Instance.transform.Find("FireParticles(Clone)"));
            // The event carries the same pair, 3 and 0, that GetLevelCompleted takes for this
            // level below.
            Assert.Contains("design:LevelFailed:3:0", GameAnalytics.Events);
            // The failed level starts again by itself, in the same mode, without going back to the
            // menu.
            Assert.True(Engine.RunUntil(() => GameManager.instance.gameStarted, 15f));
            Assert.Equal(LevelSettings.GameMode.Fireball, GameManager.instance.gameMode);
            Assert.False(LevelSelectMenu.instance.isOpen);

            Climb();
            // The first clear credits levelCompleteReward, shown as "+20", which has faded out by
            // the time the menu opens.
            Assert.Equal(total + GameManager.instance.levelCompleteReward, RoundTests.Stat("TotalCurrency"));
            Text reward = Object.FindObjectOfType<CurrencyRewardText>().currencyReward;
            Assert.Equal("+20", reward.text);
            Assert.True(Engine.RunUntil(() => LevelSelectMenu.instance.isOpen, 15f));
            Assert.Equal(0f, reward.color.a);

            RoundTests.Click("Fireball1");
            Climb();
            Assert.True(GameManager.instance.clearedGame);
            // A second clear of the same level credits nothing more.
            Assert.Equal(total + GameManager.instance.levelCompleteReward, RoundTests.Stat("TotalCurrency"));

            Restart();
            RoundTests.Load("Currency");
            // The clear is kept across a start, and the next level in the mode stays uncleared.
            Assert.True(LevelManager.instance.GetLevelCompleted(3, 0));
            Assert.False(LevelManager.instance.GetLevelCompleted(3, 1));
        }

        [Fact]
        public void APerfectJumpsLevelEndsOnALandingThatIsNotPerfect()
        {
            RoundTests.Load();
            StartLevel("PerfectJumps1");
            TapBefore(0, 0.34f);
            Engine.RunSeconds(0.9f);
            Assert.True(GameManager.instance.gameStarted);
            // This lands 0.5 s before the block rests, which is not perfect, so the level ends
            // with no revive offer and starts again.
            TapBefore(1, 0.5f); // lands on the block before it rests
            Assert.True(Engine.RunUntil(() => !GameManager.instance.gameStarted, 2f));
            Assert.False(Revive.menuScreen.activeInHierarchy);
            Assert.True(Engine.RunUntil(() => GameManager.instance.gameStarted, 15f));
        }

        [Fact]
        public void QuittingARunReturnsToItsMenu()
        {
            RoundTests.Load();
            GameObject quit = GameManager.instance.quitButton;
            Assert.False(quit.activeSelf); // nothing to quit in the menu
            RoundTests.Click("Play");
            WaitForReviveOffer();
            Assert.False(quit.activeSelf); // nor under the revive screen
            RoundTests.Click("NoThanks");
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));

            RoundTests.Click("Play");
            RoundTests.LandOnNext();
            // Quitting stops the run, hides the button, empties the tower and doesn't count a run:
            // TotalRuns stays 1 from the refused run.
            RoundTests.Click("Quit");
            Assert.False(GameManager.instance.gameStarted);
            Assert.False(quit.activeSelf);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));
            Assert.Equal(0, Tower.childCount);
            Assert.Equal(1, RoundTests.Stat("TotalRuns"));

            // Quitting a high-speed level puts the time scale back to 1 and returns to the level
            // menu, not the main menu.
            StartLevel("HighSpeed2");
            RoundTests.Click("Quit");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(Engine.RunUntil(() => LevelSelectMenu.instance.isOpen, 5f));
            Assert.False(MainMenu.instance.isOpen);
        }
    }
}
