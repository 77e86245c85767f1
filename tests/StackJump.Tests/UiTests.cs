/*
 * Checks the menus, settings switches, progress screen, coin display, leaderboard, store links,
 * purchases and rate prompt against the game's scene. Find looks up active objects by name. TapOn
 * and Slide send pointer events straight to an object's own handler components, in the order a tap
 * or a drag arrives, and run frames between them. LoadFront waits for the front menu, and EndRun
 * plays a run that ends at the first hit. Dialogs, store links and opened URLs are read back
 * through NPBinding and Application, and purchase results through a test delegate.
 */
using System.Collections.Generic;
using System.Linq;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Saving;
using Alrenix.Module.Leaderboard;
using Alrenix.StackJump.UI;
using Alrenix.Framework.Stats;
using Alrenix.StackJump.Ads;
using Alrenix.StackJump.Gameplay;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>The menus, settings, progress, currency display and leaderboards through the game's scene.</summary>
    public class UiTests : EngineTest
    {
        /// <summary>
        /// Skips objects whose hierarchy is inactive; First throws, failing the test, when no such
        /// object exists.
        /// </summary>
        static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(g => g.name == name && g.activeInHierarchy);
        static string Text(string name) => Find(name).GetComponent<Text>().text;
        /// <summary>
        /// Every event made here is for the left button.
        /// </summary>
        static PointerEventData Pointer() => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

        /// <summary>A tap as Unity delivers it to the object: pointer down, up, then click.</summary>
        static void TapOn(string name)
        {
            GameObject go = Find(name);
            PointerEventData data = Pointer();
            // Every handler on the object gets the same event data, in the order down, up, click.
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            Engine.Frame();
        }

        /// <summary>A finger put down on the object, dragged sideways by dx over ten frames and lifted.</summary>
        static void Slide(string name, float dx)
        {
            GameObject go = Find(name);
            PointerEventData data = Pointer();
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (IBeginDragHandler h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
            for (int i = 0; i < 10; i++)
            {
                // The position moves dx / 10 each frame from its default of zero, so a slide of
                // -100 moves left 10 units a frame.
                data.position += new Vector2(dx / 10f, 0);
                foreach (IDragHandler h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
                Engine.Frame();
            }
            // A slide ends with up and sends no click, unlike TapOn.
            foreach (IEndDragHandler h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data);
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            Engine.Frame();
        }

        static void Key(KeyCode key)
        {
            Input.PressKey(key);
            Engine.Frame();
            // A second after the key press lets any close transition finish.
            Engine.RunSeconds(1f);
        }

        /// <summary>Loads the scene and waits for the front menu, which opens a second after the start.</summary>
        static void LoadFront(string cohort = "")
        {
            RoundTests.Load(cohort);
            Engine.RunSeconds(1.2f);
        }

        static void EndRun()
        {
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
        }

        static MenuSettings OpenSettings()
        {
            RoundTests.Click("Settings");
            Engine.RunSeconds(0.5f);
            return Object.FindObjectOfType<MenuSettings>();
        }

        static float Volume(MenuSettings settings, string name)
        {
            float value;
            // Both volumes are read from the mixer behind the SFX group, by parameter name; the
            // assert fails if the mixer has no such parameter.
            Assert.True(settings.SFX_mixerGroupSettings.mixerGroup.audioMixer.GetFloat(name, out value));
            return value;
        }

        [Fact]
        public void EscapeClosesTheTopMostOpenPopupThenTheMenu()
        {
            RoundTests.Load();
            CharacterThemeMenu menu = Object.FindObjectOfType<CharacterThemeMenu>();
            RoundTests.Click("Characters");
            Engine.RunSeconds(1f);
            // A locked character that costs nothing opens the challenge popup when pressed.
            CharacterMenuTile locked = menu.Tiles.First(t => t.Character != null && !t.IsUnlocked && t.BuyPrice == 0);
            locked.OnPress();
            Engine.RunSeconds(0.5f);
            GameObject popup = ChallengePopup.instance.holder.gameObject;
            Assert.True(popup.activeSelf);

            // The first Escape closes only the popup, so the character menu stays open over the
            // main menu.
            Key(KeyCode.Escape);
            Assert.False(popup.activeSelf);
            Assert.True(menu.holder.gameObject.activeSelf);
            Assert.False(MainMenu.instance.isOpen);

            // The second Escape closes the character menu and the main menu opens again.
            Key(KeyCode.Escape);
            Assert.False(menu.holder.gameObject.activeSelf);
            Assert.True(MainMenu.instance.isOpen);

            // with nothing that registers open, Escape leaves the main menu as it is
            Key(KeyCode.Escape);
            Assert.True(MainMenu.instance.isOpen);
        }

        [Fact]
        public void SoundAndMusicSwitchesMuteAndAreKeptAcrossStarts()
        {
            LoadFront();
            MenuSettings settings = OpenSettings();
            Switch sound = (Switch)settings.SFX_toggle, music = (Switch)settings.Music_toggle;
            // Sound starts on, with the first panel colour.
            Assert.True(sound.isOn);
            Assert.Equal(sound.PanelColor[0], sound.graphic.color);

            TapOn("SoundSwitch");
            Engine.RunSeconds(0.25f);
            Assert.False(sound.isOn);
            Assert.True(AudioController.IsPlaying("ToggleOff"));
            Assert.Equal(sound.PanelColor[1], sound.graphic.color);
            // A quarter of a second after switching off, the sound volume is partway through its
            // fade, between -60 and -20 dB, while music stays at 0.
            Assert.InRange(Volume(settings, "SFXVolume"), -60f, -20f);
            Assert.Equal(0f, Volume(settings, "MusicVolume"));

            // a drag to the left turns the music off while the sound still fades, and both fades end;
            // the tap that ends the drag does not flip it back
            Slide("MusicSwitch", -100f);
            Engine.RunSeconds(0.6f);
            Assert.False(music.isOn);
            // Once both fades have finished, both volumes are at -80 dB.
            Assert.Equal(-80f, Volume(settings, "SFXVolume"));
            Assert.Equal(-80f, Volume(settings, "MusicVolume"));

            // the main menu's toggle mutes the sound controller
            RoundTests.Click("SettingsBack");
            TapOn("Audio");
            // The main menu's Audio toggle is a separate control from the settings switches.
            Assert.True(AudioController.IsSoundMuted());

            Restart();
            LoadFront();
            settings = OpenSettings();
            sound = (Switch)settings.SFX_toggle;
            // After a new start both switches, both volumes, the panel colour, the mute and the
            // main menu toggle come back as they were left.
            Assert.False(sound.isOn);
            Assert.False(settings.Music_toggle.isOn);
            Assert.Equal(-80f, Volume(settings, "SFXVolume"));
            Assert.Equal(-80f, Volume(settings, "MusicVolume"));
            Assert.Equal(sound.PanelColor[1], sound.graphic.color);
            Assert.True(AudioController.IsSoundMuted());
            Assert.False(MainMenu.instance.audioToggle.isOn);

            Slide("SoundSwitch", -10f); // a short drag, no swipe
            Assert.False(sound.isOn);
            Slide("SoundSwitch", 100f);
            Engine.RunSeconds(0.6f);
            Assert.True(sound.isOn);
            // A slide of 100 to the right turns the sound back on, and its volume returns to 0 dB.
            Assert.Equal(0f, Volume(settings, "SFXVolume"));
        }

        [Fact]
        public void ProgressScreenShowsEachItemAndTheTotal()
        {
            // The saved challenge number is written before the scene loads, so progress starts
            // from it.
            SaveManager.Save(5, "Challenge_Number");
            LoadFront("Currency");
            RoundTests.Click("Progress");
            Engine.RunSeconds(1f);

            ProgressManager progress = ProgressManager.Instance;
            Assert.Single(progress.ProgressItems);
            string done = progress.ProgressItems[0].Progress.Divident + "/" + progress.ProgressItems[0].Progress.Divisor;
            // With challenge 5 saved, the single item does not read 0 out of 20.
            Assert.NotEqual("0/20", done);
            Assert.Equal(done, Text("StatProgress"));
            Assert.Equal("Challenges", Text("StatName"));
            // The total is shown with no decimals and a percent sign, and the ring's fill equals
            // the item's fraction.
            Assert.Equal(progress.ProgressPercentage.ToString("N0") + "%", Text("ProgressTotal"));
            Assert.Equal(progress.ProgressItems[0].Progress.Fraction, Find("CircleBar(Clone)").GetComponent<Image>().fillAmount);
            Assert.Equal(RoundTests.Stat("TotalRuns").ToString(), Text("TotalRuns"));

            // back in the menu, the progress button shows the same share
            RoundTests.Click("ProgressBack");
            Engine.RunSeconds(1f);
            // The button shows the same percentage rounded to a whole number.
            Assert.Equal(Mathf.RoundToInt(progress.ProgressPercentage).ToString(), Text("ProgressValue"));
        }

        [Fact]
        public void CurrencyCounterFollowsPickupsAndSpending()
        {
            LoadFront("Currency");
            int coins = RoundTests.Stat("TotalCurrency");
            Assert.Equal(coins.ToString(), Text("Currency"));
            // Both labels start at the banked total.
            Assert.Equal(coins.ToString(), Text("MenuCurrencyText"));
            RoundTests.Click("Play");
            for (int i = 0; i < 6 && Player.Instance.currencyCount == 0; i++)
                RoundTests.LandOnNext();
            // In a run the counter already shows the picked-up coin, one more than the total
            // before it is banked.
            Assert.Equal((coins + 1).ToString(), Text("Currency"));
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            Assert.Equal(RoundTests.Stat("TotalCurrency").ToString(), Text("Currency"));

            // Spending 50 goes through the stat itself, and after a second both labels show coins
            // + 1 - 50.
            Assert.True(StatManager.Instance.GetStatFromName("TotalCurrency").TrySpendCurrency(50));
            Engine.RunSeconds(1f);
            Assert.Equal((coins + 1 - 50).ToString(), Text("Currency"));
            Assert.Equal((coins + 1 - 50).ToString(), Text("MenuCurrencyText"));
        }

        [Fact]
        public void LeaderboardReportsANewScoreAndShowsItInTheTopScores()
        {
            LoadFront();
            // Scores are loaded once before the run and again after it, when the new score of 1 is
            // the single entry in the first leaderboard.
            Leaderboards.Instance.LoadScore();
            RoundTests.Click("Play");
            RoundTests.LandOnNext();
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            Assert.Equal("1", Text("ScoreCurrent"));
            Assert.Equal("1", Text("ScoreBest"));

            Leaderboards.Instance.LoadScore();
            Assert.Equal(1, Leaderboards.Instance.leaderboards[0].scores.Single().Value);

            Leaderboards.Instance.TryOpenLeaderboard();
            Engine.Frame();
            // Opening the leaderboard shows a dialog listing the top scores, which is then closed.
            Assert.Equal("Leaderboard", NPBinding.UI.OpenDialog.Title);
            Assert.Contains("TopScore 1. Player 1", NPBinding.UI.OpenDialog.Message);
            Assert.True(NPBinding.UI.Answer("Close"));
        }

        [Fact]
        public void FrontMenuShowsTheLastRunsScoreNotTheSumOfAllRuns()
        {
            LoadFront();
            var scores = new List<int>();
            // Two runs, of two landings and then one, so the last score differs from the best.
            foreach (int landings in new[] { 2, 1 })
            {
                RoundTests.Click("Play");
                for (int i = 0; i < landings; i++)
                    RoundTests.LandOnNext();
                scores.Add(Alrenix.StackJump.Level.ChunksManager.instance.Score);
                RoundTests.RefuseRevive();
                Assert.True(Engine.RunUntil(() => MainMenu.instance.isOpen, 10f));
            }
            // The current score is the last run's, and the best is the higher of the two.
            Assert.Equal(scores[1].ToString(), Text("ScoreCurrent"));
            Assert.Equal(scores.Max().ToString(), Text("ScoreBest"));
        }

        [Fact]
        public void ASecondTapOnAButtonWithinItsIgnoreTimeDoesNothing()
        {
            LoadFront();
            OpenSettings();
            Button rate = Find("RateUs").GetComponent<Button>();
            int clicks = 0;
            rate.onClick.AddListener(() => clicks++);
            RoundTests.Click("RateUs");
            // The second click right after the first is ignored, so only one click is counted, and
            // the store link opened is the bundle identifier.
            RoundTests.Click("RateUs");
            Assert.Equal(1, clicks);
            Assert.Equal(NPBinding.Utility.GetBundleIdentifier(), NPBinding.Utility.LastOpenedStoreLink);

            Engine.RunSeconds(0.3f);
            // After 0.3 seconds the ignore time is over and a click counts again.
            RoundTests.Click("RateUs");
            Assert.Equal(2, clicks);
        }

        /// <summary>
        /// Records purchase failures and initialization failures, so a test can check what the
        /// store reported.
        /// </summary>
        class Purchases : IPurchaseDelegate
        {
            public readonly List<string> Failed = new List<string>();
            public int InitFailures;
            public void OnInitializeFailure(InitializationFailureReason reason) => InitFailures++;
            public void OnInitializeSuccess() { }
            public void OnPurchaseComplete(string productId) { }
            public void OnPurchaseFailure(string productId, PurchaseFailureReason reason) => Failed.Add(productId + " " + reason);
        }

        [Fact]
        public void SettingsOpenTheStoreAndSocialPagesAndBuyingGoesThroughTheUnpaidStore()
        {
            LoadFront();
            MenuSettings settings = OpenSettings();
            Purchases purchases = new Purchases();
            // The delegate is registered before any store button is clicked.
            DalmevanSauce.RegisterPurchaseDelegate(purchases);

            RoundTests.Click("LikeUs");
            // The first URL opened is the app link, and half a second later the web address
            // replaces it; the second button's web address follows after 1.2 seconds.
            Assert.Equal("fb://page", Application.lastOpenedURL);
            Engine.RunSeconds(0.5f);
            Assert.Equal("https://www.facebook.com", Application.lastOpenedURL);
            RoundTests.Click("FollowUs");
            Engine.RunSeconds(1.2f);
            Assert.Equal("https://twitter.com", Application.lastOpenedURL);

            RoundTests.Click("RestorePurchases");
            Engine.RunSeconds(0.5f);
            // Restoring purchases with no working store reports one initialization failure.
            Assert.Equal(1, purchases.InitFailures);

            RoundTests.Click("RemoveAds");
            Engine.RunSeconds(0.5f);
            // The remove-ads purchase fails with PurchasingUnavailable, ads stay on, and the
            // settings screen closes back to the main menu.
            Assert.Equal(new[] { "removeads PurchasingUnavailable" }, purchases.Failed);
            Assert.True(Ad.Instance.AdsEnabled);
            Assert.False(settings.menuScreen.activeSelf);
            Assert.True(MainMenu.instance.isOpen);
        }

        [Fact]
        public void TheRatePromptComesEveryThirdEndOfRunAndRatingOpensTheStore()
        {
            RoundTests.Load("Currency");
            EndRun();
            EndRun();
            // No prompt comes after the first two run ends.
            Assert.Null(NPBinding.UI.OpenDialog);
            EndRun();
            // The third end of a run shows the rate prompt; answering Later opens no store link.
            Assert.Equal("Enjoying the game?", NPBinding.UI.OpenDialog.Title);
            Assert.True(NPBinding.UI.Answer("Later"));
            Assert.Null(NPBinding.Utility.LastOpenedStoreLink);

            Restart();
            RoundTests.Load("Currency");
            EndRun();
            EndRun();
            EndRun();
            // After a new start the prompt comes again on the third end, and Rate opens the store
            // at the bundle identifier.
            Assert.True(NPBinding.UI.Answer("Rate"));
            Assert.Equal(NPBinding.Utility.GetBundleIdentifier(), NPBinding.Utility.LastOpenedStoreLink);
            EndRun();
            EndRun();
            EndRun();
            // Once the player has rated, the next three run ends bring no further prompt.
            Assert.Null(NPBinding.UI.OpenDialog);
        }
    }
}
