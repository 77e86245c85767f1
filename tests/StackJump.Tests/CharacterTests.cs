/*
 * Exercises characters and themes through the game's scene: buying with coins, unlocking on stats,
 * the unlock machine after a challenge, category rewards, choices in the menu and carousel, and
 * the ID registry. Tile finds a menu tile by character ID, and Pick, Buy and PickTheme press its
 * buttons through Press, which sends a pointer click and advances one frame. DragStrip moves the
 * carousel the way a finger would. Most tests then restart and load again to check what was saved.
 */
using System.Linq;
using Alrenix.Framework.Events;
using Alrenix.Framework.Rewards;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    /// <summary>Characters, themes and their unlocks through the game's scene.</summary>
    public class CharacterTests : EngineTest
    {
        static CharacterThemeMenu Menu => CharacterThemeMenu.instance;
        static CharacterManager Characters => CharacterManager.Instance;
        /// <summary>
        /// UnlockData is indexed by character ID, the same IDs the tiles and UnlockSpecific use.
        /// </summary>
        static bool Unlocked(int id) => Characters.UnlockData[id].CharacterUnlocked;
        static int Coins => RoundTests.Stat("TotalCurrency");
        /// <summary>
        /// Sends a value event straight to the event manager, e.g. "UpdateCurrency" to add coins or
        /// "UpdateRuns" to add runs.
        /// </summary>
        static void Notify(string name, int value) => GameEventManager.Instance.Notify(name, new GameEventArgs(value));
        static CharacterUnlockMachine Machine => Object.FindObjectOfType<CharacterUnlockMachine>();
        static Text Text(string name) => GameObject.Find(name).GetComponent<Text>();
        static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);

        static void Press(Button button)
        {
            // Calling OnPointerClick directly skips raycasting, so the button reacts wherever it
            // sits; default pointer data counts as a left click.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Engine.Frame();
        }

        /// <summary>
        /// Tiles without a Character are skipped, so only character tiles match; First throws when
        /// no tile has the ID.
        /// </summary>
        static CharacterMenuTile Tile(int id) => Menu.Tiles.First(t => t.Character != null && t.Character.ID == id);
        static void Pick(int id) => Press(Tile(id).MainButton);
        static void Buy(int id) => Press(Tile(id).BuyMark.GetComponentInChildren<Button>());
        static void PickTheme(int id) => Press(Menu.themeTiles.First(t => t.Theme != null && t.Theme.ID == id).GetComponentInChildren<Button>());

        /// <summary>Drags the carousel's strip by dx over ten frames, as a finger would, then lets go.</summary>
        static void DragStrip(float dx)
        {
            CharacterSelectScroll scroll = CharacterSelect.instance.scroll;
            var data = new PointerEventData(EventSystem.current);
            // The drag needs its begin, steps and end in this order for the scroll to track and
            // then snap.
            scroll.OnBeginDrag(data);
            for (int i = 0; i < 10; i++)
            {
                // dx is split into ten equal steps with a frame after each, e.g. -450 moves 45 per
                // frame.
                data.position += new Vector2(dx / 10f, 0);
                scroll.OnDrag(data);
                Engine.Frame();
            }
            scroll.OnEndDrag(data);
            // The 1.5 seconds let the snap after release settle before the caller reads positions.
            Engine.RunSeconds(1.5f);
        }

        /// <summary>
        /// The strip's left offset reads -400 for each character scrolled past, e.g. -400 for the
        /// second.
        /// </summary>
        static float StripX => CharacterSelect.instance.panel.scrollBar.GetComponent<RectTransform>().offsetMin.x;

        [Fact]
        public void ABoughtCharacterIsUnlockedAndPaidForAcrossStartsAndNotBoughtWithoutTheCoins()
        {
            RoundTests.Load("Currency");
            RoundTests.Click("Characters");
            int coins = Coins;
            // The starting balance must be under 100, so CoinsNeeded shows the shortfall to the
            // first price of 100 and Buy does nothing.
            Assert.True(coins < 100);
            Assert.Equal((100 - coins).ToString(), Text("CoinsNeeded").text);
            Buy(2);
            Assert.False(Unlocked(2));
            Assert.Equal(coins, Coins);

            // Adding 100 then paying 100 leaves the balance where it started, which the next lines
            // check.
            Notify("UpdateCurrency", 100);
            Buy(2);
            Assert.True(Unlocked(2));
            Assert.Equal(coins, Coins);
            Assert.Equal(coins.ToString(), Text("CharacterMenuCurrency").text);
            Assert.True(Tile(2).IsSelected);
            // The bought character is selected and counted as 2 of 9 unlocked.
            Assert.Equal("2/9", Menu.characterCounter.text);

            Restart();
            RoundTests.Load("Currency");
            Assert.True(Unlocked(2));
            Assert.False(Unlocked(3));
            Assert.Equal(coins, Coins);
            RoundTests.Click("Characters");
            // After the restart the next character's price is 150, so the shortfall becomes 150
            // minus the balance.
            Assert.Equal((150 - coins).ToString(), Text("CoinsNeeded").text);
        }

        [Fact]
        public void StatCharactersUnlockAtTheGameEndThatMeetsThemAndTheirNoticesQueueWithTheTheme()
        {
            RoundTests.Load();
            // 19 runs plus the one game below make 20, which meets both the 5-game and the 20-game
            // conditions at that game's end.
            Notify("UpdateRuns", 19);
            Assert.False(Unlocked(7));
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.True(Unlocked(7));
            Assert.True(Unlocked(9));
            Assert.False(Unlocked(8));

            // Both notices queue: the first also unlocks the Heroes theme and shows in the theme popup, the next alone.
            Assert.True(Engine.RunUntil(() => Shown("ThemeUnlockPopupHolder"), 5f));
            // The first notice appears in the theme popup, since it also unlocked theme 2.
            Assert.Equal("Play 5 games", Text("ThemeUnlockPopupText").text);
            Assert.True(ThemeManager.Instance.UnlockedTheme(2));
            Engine.RunSeconds(1.5f);
            RoundTests.Click("CloseThemeUnlockPopup");
            // The second notice opens only once the theme popup has gone, so the notices show one
            // at a time.
            Assert.True(Engine.RunUntil(() => Shown("CharacterUnlockPopupHolder") && !Shown("ThemeUnlockPopupHolder"), 2f));
            Assert.Equal("Play 20 games", Text("CharacterUnlockPopupText").text);
            Engine.RunSeconds(1.5f);
            RoundTests.Click("CloseCharacterUnlockPopup");
            Assert.True(Engine.RunUntil(() => !Shown("CharacterUnlockPopupHolder"), 2f));
            // Once both notices have closed, the cross promo's sub object is active.
            Assert.True(Alrenix.StackJump.CrossPromoPlacer.Instance.sub.gameObject.activeSelf);
        }

        [Fact]
        public void AfterAChallengeTheUnlockMachineUnlocksARandomEligibleCharacter()
        {
            RoundTests.Load();
            Player player = Player.Instance;
            // A completed challenge before the run makes the next game end start the unlock
            // machine.
            GameEventManager.Instance.Notify("OnChallengeCompleted", new GameEventArgs());
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.True(Engine.RunUntil(() => Characters.UnlockedCharacter != null, 5f));

            CharacterItem unlocked = Characters.UnlockedCharacter;
            Assert.Equal(1, unlocked.CategoryInt);
            Assert.True(Unlocked(unlocked.ID));
            Assert.True(Shown("UnlockMachineScreen"));
            // The machine's text reaches the unlocked name within eight seconds, and the player
            // object is still the same instance.
            Assert.True(Engine.RunUntil(() => Machine.characterText.text == unlocked.Name, 8f));
            Assert.Equal(player, Player.Instance);
            Engine.RunSeconds(1.2f);
            // The tap comes after a wait and closes the machine screen back to the menu.
            RoundTests.Tap();
            Assert.True(Engine.RunUntil(() => !Shown("UnlockMachineScreen"), 2f));
            Assert.True(MainMenu.instance.isOpen);

            // The wheel, built on first use, stops on the category's slice (Classic and Animals hold three each).
            Machine.SpinPin(unlocked.CategoryInt);
            Assert.True(Engine.RunUntil(() => Machine.CharacterImage.activeSelf, 10f));
            Assert.Equal(3, Machine.CircleFillTransform.childCount);
            // The pin's rotation ends between 180 and 360 degrees on z.
            Assert.InRange(Machine.CirclePinTransform.localEulerAngles.z, 180f, 360f);

            Restart();
            RoundTests.Load();
            Assert.True(Unlocked(unlocked.ID));
        }

        [Fact]
        public void ACategoryLeftWithOnlyStatCharactersCountsAsAllUnlocked()
        {
            Alrenix.StackJump.MainScene.Load();
            // Category 2 is included in the machine before unlocking IDs 2 to 6, leaving only
            // stat-unlocked characters locked.
            Characters.CharacterSettings.Categories[2].IncludeInUnlockingMachine = true;
            for (int id = 2; id <= 6; id++)
                Characters.UnlockSpecific(id, false);
            Engine.Frame();
            // The all-unlocked flag is saved one frame after the unlocks.
            Assert.True(Alrenix.Framework.Saving.SaveManager.Load<bool>("CharacterModule__allPurchasableCharactersUnlocked"));
        }

        [Fact]
        public void TheChosenCharacterIsThePlayerOfTheNextRunAndStartAndRandomIsKept()
        {
            RoundTests.Load();
            Characters.UnlockSpecific(4, false);
            RoundTests.Click("Characters");
            Pick(4);
            RoundTests.Click("CloseCharacters");
            // Closing the menu swaps the player to the chosen character at once, before Play.
            Assert.StartsWith("Cat", Player.Instance.name);
            Assert.True(MainMenu.instance.isOpen);
            RoundTests.Click("Play");
            Assert.StartsWith("Cat", Player.Instance.name);

            Restart();
            RoundTests.Load();
            Assert.StartsWith("Cat", Player.Instance.name);

            // Ten taps on the title then the random tile (the debug path): random is picked, and kept.
            RoundTests.Click("Characters");
            // Ten taps on the title reveal the random tile used below.
            for (int i = 0; i < 10; i++)
                RoundTests.Click("CharacterMenuTitle");
            RoundTests.Click("RandomCharacter");
            Assert.True(Menu.SelectRandomCharacter);
            RoundTests.Click("CloseCharacters");
            // With random chosen, closing the menu makes the player a Cube.
            Assert.StartsWith("Cube", Player.Instance.name);
            Restart();
            RoundTests.Load();
            Assert.True(Menu.SelectRandomCharacter);
        }

        [Fact]
        public void ThemeUnlocksFollowCharacterUnlocksAndAThemeChoiceRecoloursTheWorldAndIsKept()
        {
            RoundTests.Load();
            Characters.UnlockSpecific(2, false);
            Characters.UnlockSpecific(4, false);
            // Theme unlocks are checked on the restarted load: with characters 2 and 4 unlocked,
            // theme 1 opens and theme 2 does not.
            Restart();
            RoundTests.Load();
            Assert.True(ThemeManager.Instance.UnlockedTheme(1));
            Assert.False(ThemeManager.Instance.UnlockedTheme(2));

            Theme animals = ThemeBuilder.instance.themes[1];
            RoundTests.Click("Characters");
            RoundTests.Click("ThemesTab");
            // On the themes tab the counter counts themes, 2 of 3 here.
            Assert.Equal("2/3", Menu.characterCounter.text);
            PickTheme(1);
            Assert.Equal(animals, ThemeBuilder.instance.getActiveTheme());
            Assert.Equal(1, ThemeBuilder.instance.getTheme());
            // Choosing a theme applies its fog colour and score counter colour to the scene at
            // once.
            Assert.Equal(animals.fogColor, RenderSettings.fogColor);
            Assert.Equal(animals.scoreCounterColor, ThemeBuilder.instance.scoreCounter.color);

            Restart();
            RoundTests.Load();
            Assert.Equal(animals.name, ThemeBuilder.instance.getActiveTheme().name);
            // With the theme at index 1 active, {X} becomes 2, giving "theme2Cheer".
            Assert.Equal("theme2Cheer", ThemeBuilder.ThemeString("theme{X}Cheer"));
            Assert.Equal(animals.fogColor, RenderSettings.fogColor);
            RoundTests.Click("Characters");
            RoundTests.Click("ThemesTab");
            // After the restart exactly one theme tile is selected.
            Assert.Single(Menu.themeTiles, t => t.IsSelected);
            RoundTests.Click("RandomTheme");
            Assert.True(Menu.SelectRandomTheme);
            // The random theme chosen is always one already unlocked.
            Assert.True(ThemeManager.Instance.UnlockedTheme(ThemeBuilder.instance.getActiveTheme().ID));
        }

        [Fact]
        public void TheCarouselSnapsToTheNearestCharacterShowsLockedOnesAndWritesTheSelectionBack()
        {
            RoundTests.Load();
            RoundTests.Click("SelectCharacter");
            Engine.RunSeconds(0.5f);
            CharacterSelectPanel panel = CharacterSelect.instance.panel;
            CharacterItem[] all = Characters.CharacterSettings.Characters.ToArray();
            // The carousel opens on the selected character, here the first.
            Assert.Equal(all[0], panel.GetCurrentCharacterItem());

            // Snapping rounds to the nearest step of 400: -450 / 400 = 1.125, so the strip stops
            // at -400 on the second character.
            DragStrip(-450);
            Assert.Equal(-400f, StripX, 0);
            Assert.Equal(all[1], panel.GetCurrentCharacterItem());
            // The character holder moves to x = -3, scales the centred model to 1.3 and leaves the
            // other at 1.
            Assert.Equal(-3f, CharacterHolder.instance.transform.position.x, 1);
            Assert.Equal(1.3f, CharacterHolder.instance.transform.GetChild(1).localScale.x, 2);
            Assert.Equal(1f, CharacterHolder.instance.transform.GetChild(0).localScale.x, 2);
            Assert.Equal(panel.lockedCharacterMaterial, panel.scrollBar.transform.GetChild(1).GetComponent<CharacterPanelItem>().Image.material);
            Assert.Equal(panel.unlockedCharacterMaterial, panel.scrollBar.transform.GetChild(0).GetComponent<CharacterPanelItem>().Image.material);
            // The second character is locked, so browsing to it leaves the selection on the first.
            Assert.Equal(all[0], CharacterSelect.instance.SelectedCharacter);
            Assert.False(panel.challengeOverview.transform.Find("progressBar").gameObject.activeSelf);

            // From -400, a drag of -2150 reaches -2550; -2550 / 400 = 6.375 rounds to item 6, a
            // locked character whose 5-game condition and 0/5 progress show.
            DragStrip(-2150);
            Assert.Equal(all[6], panel.GetCurrentCharacterItem());
            Assert.Equal("Play 5 games", Text("challengeText").text);
            Assert.Equal("0 / 5", Text("progressText").text);

            CharacterSelect.instance.scroll.DisableScroll();
            // With scrolling disabled, even a drag of 2600 leaves the strip on item 6.
            DragStrip(2600);
            Assert.Equal(all[6], panel.GetCurrentCharacterItem());

            RoundTests.Click("CloseSelect");
            Assert.Equal(ThemeBuilder.instance.themes[0], ThemeBuilder.instance.getActiveTheme()); // the chosen theme, not the browsed one
            Characters.UnlockSpecific(2, false);
            RoundTests.Click("SelectCharacter");
            Engine.RunSeconds(0.5f);
            // Reopened, the strip is back at 0 on the still-selected first character.
            Assert.Equal(0f, StripX, 0);
            // -350 / 400 = 0.875 rounds to item 1, now unlocked, so the selection follows the
            // strip.
            DragStrip(-350);
            Assert.Equal(all[1], CharacterSelect.instance.SelectedCharacter);
            RoundTests.Click("CloseSelect");
            Assert.StartsWith("Block", Player.Instance.name);
            RoundTests.Click("Play");
            RoundTests.RefuseRevive();
            Assert.Equal(1, RoundTests.Stat("TotalRuns")); // the carousel's copies leave one player to end the run
            Restart();
            RoundTests.Load();
            Assert.StartsWith("Block", Player.Instance.name);
        }

        [Fact]
        public void TheCategoryRewardUnlocksACharacterOfItsCategoryWithoutTheMachine()
        {
            RoundTests.Load();
            // A fixed CharacterCategory reward built in code; its intValue names the category.
            Reward reward = ScriptableObject.CreateInstance<Reward>();
            reward.isFixed = true;
            reward.rewardType.RewardTypeString = "CharacterCategory";
            RewardType type = RewardType.GetRewardTypeFromName("CharacterCategory");
            reward.intValue = 2;
            // Category 2 gives no available reward and category 1 does.
            Assert.False(type.IsRewardAvailable(reward));
            reward.intValue = 1;
            Assert.True(type.IsRewardAvailable(reward));

            reward.GrantReward();
            // Granting it unlocks exactly one category-1 character, without opening the machine
            // screen.
            Assert.Equal(1, Characters.GetUnlockedCharacters().Count(c => c.CategoryInt == 1));
            Assert.False(Shown("UnlockMachineScreen"));
        }

        [Fact]
        public void TheIdRegistryHoldsEveryCharacterAndHandsOutFreshIdsOnConflicts()
        {
            RoundTests.Load();
            CharacterIDManager ids = CharacterIDManager.Instance;
            Assert.All(Characters.CharacterSettings.Characters, c => Assert.True(ids.CharacterExistsInList(c)));
            // Every character is registered and IDs up to 9 are taken, so the fresh ID is 10.
            Assert.Equal(10, ids.GetFreshID());

            CharacterItem added = ScriptableObject.CreateInstance<CharacterItem>();
            // A taken ID (3) is replaced with the fresh 10, while a free one (12) is returned
            // unchanged.
            Assert.Equal(10, ids.CheckIDConflict(3, added));
            Assert.Equal(12, ids.CheckIDConflict(12, added));
            ids.AddCharacter(10, added);
            // Registering 10 moves the fresh ID on to 11.
            Assert.Equal(11, ids.GetFreshID());
        }
    }
}
