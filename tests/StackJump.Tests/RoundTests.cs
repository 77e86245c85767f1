/*
 * Plays the endless round in the game's main scene with simulated clicks, taps and key presses,
 * and holds the helpers that MenuTests and UiTests reuse: Load, Click, Tap, TapAhead, LandOnNext,
 * RefuseRevive and Stat. Landing timing comes from TapAhead, which estimates from the next
 * platform's turn in each frame how long it has left before it rests, and taps once that time
 * drops to the requested lead. LandOnNext builds on it and checks that the player rose one unit.
 * Where a test needs a second start it calls Restart and then Load again, and checks which scores,
 * stats and settings are still there.
 */
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Module.Revive;
using Alrenix.StackJump;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The endless round through the game's scene, played by taps.</summary>
    public class RoundTests : EngineTest
    {
        // A tap this long before the next platform comes to rest lands on it once it rests (a perfect landing).
        const float Lead = 0.34f;

        /// <summary>Loads the scene in the given cohort (the control group by default).</summary>
        internal static void Load(string cohort = "")
        {
            // The cohort is written before the scene loads, so whatever reads it on start already
            // sees it.
            PlayerPrefs.SetString("DalmevanSauce_Cohort", cohort);
            MainScene.Load();
            // One frame lets the scene's objects run their start-up.
            Engine.Frame();
        }

        internal static void Click(string name)
        {
            // First throws if no active button has this name, which fails the test. The click goes
            // straight to OnPointerClick without pointer down or up, unlike UiTests.TapOn.
            Button button = Object.FindObjectsOfType<Button>().First(b => b.name == name);
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Frame();
        }

        internal static void Tap()
        {
            Input.PressMouse();
            // The press only takes effect once a frame runs.
            Engine.Frame();
        }

        /// <summary>
        /// Indexes the platform container by currentPlatformsCount, so each time the count rises
        /// after a landing this points at the following child.
        /// </summary>
        static Platform NextPlatform => ChunksManager.instance.chunksContainer.GetChild(ChunksManager.instance.currentPlatformsCount).GetComponent<Platform>();

        /// <summary>Runs until the next platform is the given time from rest (measured by its turn), then taps.</summary>
        internal static void TapAhead(float seconds)
        {
            Platform platform = NextPlatform;
            // A platform rests at a y-angle of 180 degrees, so its distance from rest is its gap
            // from 180.
            float last = Mathf.Abs(180f - platform.transform.localEulerAngles.y);
            Assert.True(Engine.RunUntil(() =>
            {
                // turned is how many degrees the gap closed this frame. left / (turned * 60)
                // estimates the seconds left at 60 frames a second and a steady speed: with 30
                // degrees left and 1.5 degrees a frame, that gives 30 / 90 = 0.33 s, which is
                // within a 0.34 lead. A platform that is still or turning away gives turned of 0
                // or less and never triggers.
                float left = Mathf.Abs(180f - platform.transform.localEulerAngles.y), turned = last - left;
                last = left;
                return turned > 0 && left / (turned * 60f) <= seconds;
            }, 10f));
            Tap();
        }

        /// <summary>Taps ahead of the next platform and waits until the player stands on it.</summary>
        internal static void LandOnNext()
        {
            float height = Player.Instance.transform.position.y;
            TapAhead(Lead);
            Engine.RunSeconds(0.6f);
            // Each platform sits one unit above the last, checked to one decimal place.
            Assert.Equal(height + 1f, Player.Instance.transform.position.y, 1);
        }

        static GameObject ReviveMenu => Object.FindObjectOfType<ReviveScreen>().menuScreen;

        /// <summary>Waits for the revive offer that follows a hit, then refuses it.</summary>
        internal static void RefuseRevive()
        {
            // Waits until the screen is interactable as well as shown, so NoThanks is clicked only
            // once the opening transition is over.
            Assert.True(Engine.RunUntil(() => ReviveMenu.activeInHierarchy && Object.FindObjectOfType<ReviveScreen>().canvasGroup.interactable, 10f));
            Click("NoThanks");
        }

        /// <summary>
        /// Reads a stat from the stat manager as an int.
        /// </summary>
        internal static int Stat(string name) => StatManager.Instance.GetStatValue(name).GetValue<int>();

        [Fact]
        public void RunStartsFromThePlayButtonAndFromLeftShift()
        {
            Load();
            Assert.True(MainMenu.instance.isOpen);
            Assert.False(GameManager.instance.gameStarted);

            Click("Play");
            Assert.True(GameManager.instance.gameStarted);
            Assert.False(MainMenu.instance.isOpen);
            // A run starts with ten platforms in the container.
            Assert.Equal(10, ChunksManager.instance.chunksContainer.childCount);

            Restart();
            Load();
            // A fresh start with no Play click, where Left Shift alone starts the run.
            Input.PressKey(KeyCode.LeftShift);
            Engine.Frame();
            Assert.True(GameManager.instance.gameStarted);
            Assert.False(MainMenu.instance.isOpen);
        }

        [Fact]
        public void TapJumpsAndATapInTheAirJumpsAgainOnLanding()
        {
            Load();
            Click("Play");
            Tap();
            Engine.RunSeconds(0.2f);
            // After 0.2 seconds the first jump has counted and carries the player above 0.8.
            Assert.Equal(1, Player.Instance.jumpCount);
            Assert.True(Player.Instance.transform.position.y > 0.8f);

            Engine.RunSeconds(0.2f);
            // This tap comes 0.4 seconds in, while the player is still in the air: it does not
            // jump at once, but a second jump follows within 0.3 seconds, on landing.
            Tap();
            Assert.Equal(1, Player.Instance.jumpCount);
            Assert.True(Engine.RunUntil(() => Player.Instance.jumpCount == 2, 0.3f));
            Engine.RunSeconds(0.1f);
            Assert.True(Player.Instance.transform.position.y > 0.2f);
        }

        [Fact]
        public void LandingOnAnArrivingPlatformRaisesTheScoreAndItsText()
        {
            Load();
            Click("Play");
            LandOnNext();
            Assert.Equal(1, ChunksManager.instance.Score);
            Assert.Equal("1", ChunksManager.instance.scoreCounter.text);

            // the endless tower keeps ten platforms ahead, so the run goes past the first ten
            for (int i = 1; i < 11; i++)
                LandOnNext();
            Assert.True(GameManager.instance.gameStarted);
            // Each of the eleven landings adds a platform to the ten the run started with, so 10 +
            // 11 = 21.
            Assert.Equal(21, ChunksManager.instance.chunksContainer.childCount);
        }

        [Fact]
        public void TheCameraClimbsWithEachLandingAndTheNextRunStartsItFromTheStart()
        {
            Load();
            Transform camera = CameraFollow.instance.transform;
            // The position and rotation are taken before Play, and inRun is taken 0.3 seconds into
            // the run, so the next run can be compared with both.
            Vector3 start = camera.position;
            Quaternion startRotation = camera.rotation;
            Click("Play");
            Engine.RunSeconds(0.3f);
            Vector3 inRun = camera.position;
            for (int i = 0; i < 3; i++)
            {
                float height = camera.position.y;
                LandOnNext();
                Assert.True(camera.position.y > height);
            }

            // With no further taps a platform hits the player, and refusing the revive ends the
            // run.
            RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));
            Assert.Equal(start, camera.position);
            Assert.Equal(startRotation, camera.rotation);
            Click("Play");
            Engine.RunSeconds(0.3f);
            // The second run starts the camera from the start again, so it reaches the same spot
            // as the first run did at 0.3 seconds.
            Assert.Equal(inRun, camera.position);
        }

        [Fact]
        public void APlatformThatComesInUnderTheRisingPlayerIsLandedOn()
        {
            Load();
            Click("Levels");
            // Opens a level through the Levels menu instead of the endless round; the player is
            // still rising when the platform comes in under it and lands on it at a height of 1.
            Click("PerfectJumps1");
            TapAhead(0.3f);
            Engine.RunSeconds(0.6f);
            Assert.Equal(1f, Player.Instance.transform.position.y, 1);
            Assert.True(GameManager.instance.gameStarted);
        }

        [Fact]
        public void APlatformThatHitsThePlayerEndsTheRunOnceTheReviveIsRefused()
        {
            Load();
            Click("Play");
            // With no taps a platform hits the player and the revive opens within 5 seconds; a
            // second later the run still counts as started and the offer is still shown.
            Assert.True(Engine.RunUntil(() => ReviveMenu.activeInHierarchy, 5f));
            Engine.RunSeconds(1f);
            Assert.True(GameManager.instance.gameStarted);
            Assert.True(ReviveMenu.activeInHierarchy);

            RefuseRevive();
            // Refusing the revive ends the run at once, and the main menu follows within 5
            // seconds.
            Assert.False(GameManager.instance.gameStarted);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));
            Assert.False(ReviveMenu.activeInHierarchy);
        }

        [Fact]
        public void PerfectLandingsBuildAStreakAddTheTiersBonusAndStartFeverMode()
        {
            Load();
            Click("Play");
            LandOnNext();
            Assert.False(PerfectJumpCounterUI.instance.content.activeSelf);
            LandOnNext();
            LandOnNext();
            // After three landings the counter reads x2, still short of fever mode.
            Assert.Equal("x2", PerfectJumpCounterUI.instance.counterText.text);
            Assert.Null(Player.Instance.transform.Find("FeverMode(Clone)"));

            LandOnNext();
            // four placements, then the bonus of the first tier twice and of the second once
            Assert.Equal(4 + 1 + 1 + 2, ChunksManager.instance.Score);
            // After four landings the streak count is 3, matching the x3 shown.
            Assert.Equal(3, Player.Instance.perfectJumpCount);
            Assert.True(PerfectJumpCounterUI.instance.content.activeSelf);
            Assert.Equal("x3", PerfectJumpCounterUI.instance.counterText.text);
            Assert.NotNull(Player.Instance.transform.Find("FeverMode(Clone)"));
        }

        [Fact]
        public void InTheCurrencyCohortACoinIsPickedUpAndBankedAtGameOver()
        {
            Load("Currency");
            Click("Play");
            int total = Stat("TotalCurrency");
            // Landings go on until a coin is picked up, six at most.
            for (int i = 0; i < 6 && Player.Instance.currencyCount == 0; i++)
                LandOnNext();
            Assert.Equal(1, Player.Instance.currencyCount);
            // The picked-up coin is counted for the run but not yet added to the total.
            Assert.Equal(total, Stat("TotalCurrency"));

            // Stopping the sound first means that IsPlaying below shows the banking at game over
            // started it.
            AudioController.Stop("CurrencyReward");
            RefuseRevive();
            Assert.Equal(total + 1, Stat("TotalCurrency"));
            Assert.True(AudioController.IsPlaying("CurrencyReward"));
        }

        [Fact]
        public void GameOverKeepsTheScoresAndStatsAndTheEndOfRunChainOpensTheMainMenu()
        {
            Load();
            Click("Play");
            LandOnNext();
            RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));

            Click("Play");
            RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 5f));
            // The first run scored 1 and the second scored 0, so the best and the day's score are
            // 1, the last score is 0, and the average is (1 + 0) / 2 = 0.5.
            Assert.Equal(1, PlayerPrefs.GetInt("PPHighScore"));
            Assert.Equal(1, PlayerPrefs.GetInt("PPTodayScore"));
            Assert.Equal(0, PlayerPrefs.GetInt("PPScore"));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("PPAverageScore"));
            Assert.Equal(2, Stat("TotalRuns"));
            Assert.Equal(1, Stat("TopScore"));

            Restart();
            Load();
            // After a new start, ChunksManager reads the best and the average back in, and the
            // stats are still there.
            Assert.Equal(1, ChunksManager.instance.highScore);
            Assert.Equal(0.5f, ChunksManager.instance.averageScore);
            Assert.Equal(2, Stat("TotalRuns"));
            Assert.Equal(1, Stat("TopScore"));
        }

        [Fact]
        public void TheFirstStartGrantsTheStartCurrencyAndTheDayStreakCounts()
        {
            Load();
            // The first start grants 75 coins and begins a one-day streak.
            Assert.Equal(75, Stat("TotalCurrency"));
            Assert.Equal(1, Stat("DaysPlayedInARow"));

            int today = GameManager.instance.GetCurrentDay();
            Restart();
            // Setting the last day played to yesterday makes this start the next day in a row: the
            // streak becomes 2, and the coins stay at 75, so the grant is not paid a second time.
            PlayerPrefs.SetInt("DayPlayLast", today - 1);
            Load();
            Assert.Equal(75, Stat("TotalCurrency"));
            Assert.Equal(2, Stat("DaysPlayedInARow"));

            Restart();
            // A gap of two days resets the streak to 1.
            PlayerPrefs.SetInt("DayPlayLast", today - 2);
            Load();
            Assert.Equal(1, Stat("DaysPlayedInARow"));
        }

        [Fact]
        public void AReviveIsOfferedAgainInTheNextRun()
        {
            Load();
            Click("Play");
            Assert.True(Engine.RunUntil(() => ReviveMenu.activeInHierarchy && Object.FindObjectOfType<ReviveScreen>().canvasGroup.interactable, 5f));
            // The extra wait before Video is part of the test's steps; accepting the revive closes
            // the offer and the run goes on.
            Engine.RunSeconds(0.6f);
            Click("Video");
            Assert.True(Engine.RunUntil(() => !ReviveMenu.activeInHierarchy, 5f));
            Assert.True(GameManager.instance.gameStarted);

            // the revive was this run's: the next hit ends it
            Assert.True(Engine.RunUntil(() => !GameManager.instance.gameStarted, 10f));
            Assert.False(ReviveMenu.activeInHierarchy);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));

            Click("Play");
            // The next run offers a revive again on its first hit.
            Assert.True(Engine.RunUntil(() => ReviveMenu.activeInHierarchy, 5f));
        }

        [Fact]
        public void AFinishedTowerEndsTheRunOnce()
        {
            Load();
            int ends = 0;
            // This subscriber sits first in the chain at priority 0; it counts each game end and
            // passes the chain on with NotifyCallback.
            GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", (s, a) => { ends++; GameEventManager.Instance.NotifyCallback("OnGameEnd", a); }, 0);
            // With these values the tower is finished after the second landing, which ends the run
            // with a score of 2.
            GameManager.instance.levelNumber = 2;
            GameManager.instance.endlessLevelNumber = 0;
            Click("Play");
            LandOnNext();
            TapAhead(Lead);
            Engine.RunSeconds(0.5f);
            Assert.False(GameManager.instance.gameStarted);
            Assert.Equal(2, ChunksManager.instance.Score);
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            // Five more seconds after the menu opens show that the game end was not sent a second
            // time.
            Engine.RunSeconds(5f);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void LandingOnAColliderThatIsNoPlatformLeavesThePlayerFreeToJump()
        {
            Load();
            Click("Play");
            Tap();
            Engine.RunSeconds(0.25f);
            // The crate is dropped in under the player in the middle of a jump. Its box is one
            // unit tall and centred 1.2 above its origin at -1, so its top is at -1 + 1.2 + 0.5 =
            // 0.7, where the player comes to rest.
            GameObject crate = new GameObject("Crate");
            crate.transform.position = new Vector3(0f, -1f, -8.7f);
            crate.AddComponent<BoxCollider>().center = new Vector3(0f, 1.2f, 0f);
            Engine.RunSeconds(0.3f);
            Assert.Equal(0.7f, Player.Instance.transform.position.y, 2);

            Tap();
            // The player on the crate can jump again, so the count goes from 1 to 2.
            Assert.Equal(2, Player.Instance.jumpCount);
        }
    }
}
