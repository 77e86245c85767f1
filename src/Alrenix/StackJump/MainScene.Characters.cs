/*
 * The characters' part of the scene: the character menu with its character and theme tabs, the character-select
 * carousel, the unlock machine, the unlock popups (character, theme) and the requirement popup, the currency
 * widgets of the menu, the main menu's buttons that open them, and the character ID registry.
 */
using System.Collections.Generic;
using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Module.Character;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using DG.Tweening;
using DG.Tweening.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alrenix.StackJump
{
    public static partial class MainScene
    {
        /// <summary>
        /// Fills in the character menu, popups, carousel and unlock machine. The scene must already
        /// hold a MainMenu, a CharacterThemeMenu and a CharacterManager, and an object named
        /// Canvas.
        /// </summary>
        static void BuildCharacters()
        {
            Transform canvas = GameObject.Find("Canvas").transform;
            MainMenu mainMenu = Object.FindObjectOfType<MainMenu>();
            CharacterThemeMenu menu = Object.FindObjectOfType<CharacterThemeMenu>();
            // The category list used to build the unlock machine's strips.
            CharacterSettings settings = Object.FindObjectOfType<CharacterManager>().CharacterSettings;

            // The editor's ID registry over the character assets.
            CharacterIDManager ids = ScriptableObject.CreateInstance<CharacterIDManager>();
            ids.name = "CharacterIDManager";
            ids.Characters = new List<CharacterIDManager.CharacterIDPair>();
            // Each loaded CharacterItem not yet listed is added, and its ID is replaced by what
            // AddCharacter returns for the ID that CheckIDConflict settles on.
            foreach (CharacterItem c in Resources.FindObjectsOfTypeAll(typeof(CharacterItem)))
                if (!ids.CharacterExistsInList(c))
                    c.ID = ids.AddCharacter(ids.CheckIDConflict(c.ID, c), c);

            // The character menu: a tab of character tiles and a tab of theme tiles.
            Transform holder = menu.holder;
            // The scroll view starts on the character grid; the theme grid is hidden until its tab
            // is chosen.
            menu.scroll = Child(holder, "CharacterMenuScroll", Rect, typeof(ScrollRect)).GetComponent<ScrollRect>();
            menu.tileHolder = Grid(menu.scroll.transform, "CharacterTiles");
            menu.rowLayout = menu.tileHolder.GetComponent<GridLayoutGroup>();
            menu.scroll.content = (RectTransform)menu.tileHolder;
            menu.themeHolder = Grid(menu.scroll.transform, "ThemeTiles");
            menu.themeHolder.gameObject.SetActive(false);
            // Rows alternate between 10% and 20% white.
            menu.alternateRowColors = new[] { new Color(1, 1, 1, 0.1f), new Color(1, 1, 1, 0.2f) };
            menu.lockFillColor = new Color(0.5f, 0.5f, 0.5f, 1);
            menu.grayScaleUI = new Material(Shader.Find("UI/Default")) { name = "GrayScaleUI" };
            menu.characterCounter = Label(holder, "CharacterCounter", "");
            // The title is a button wired to menu.DebugTap.
            MakeButton(holder, "CharacterMenuTitle", "Characters", menu.DebugTap);
            menu.closeButton = MakeButton(holder, "CloseCharacters", "Back", () => { menu.CloseMenu(); menu.OpenMainMenu(); });

            // A character tile's button selects it; a tile for sale has a Buy button instead.
            menu.characterTile = Engine.CreatePrefab("CharacterTile");
            // The array sets menu.randomTile before the loop, so the comparison can label the
            // random tile's button "RandomCharacter" and the prefab's button "Select".
            foreach (CharacterMenuTile tile in new[] { Tile<CharacterMenuTile>(menu.characterTile.transform), menu.randomTile = Tile<CharacterMenuTile>(Child(menu.tileHolder, "RandomCharacterTile", Rect).transform) })
                tile.MainButton = MakeButton(tile.transform, tile == menu.randomTile ? "RandomCharacter" : "Select", "", tile.OnPress);
            // The same tile as the prefab's in the loop above; only the prefab gets a Buy mark, so
            // the random tile has none.
            CharacterMenuTile forSale = menu.characterTile.GetComponent<CharacterMenuTile>();
            forSale.BuyMark = Child(forSale.transform, "BuyMark", Rect).transform;
            forSale.BuyText = Label(forSale.BuyMark, "BuyPrice", "");
            // Buy calls the same OnPress as the tile's main button.
            MakeButton(forSale.BuyMark, "Buy", "Buy", forSale.OnPress);
            menu.themeTileObject = Engine.CreatePrefab("ThemeTile");
            menu.randomThemeTile = Tile<CharacterThemeMenuTile>(Child(menu.themeHolder, "RandomThemeTile", Rect).transform);
            // Theme tiles get a button, but unlike character tiles it is not stored on the tile.
            foreach (CharacterThemeMenuTile tile in new[] { Tile<CharacterThemeMenuTile>(menu.themeTileObject.transform), menu.randomThemeTile })
                MakeButton(tile.transform, tile == menu.randomThemeTile ? "RandomTheme" : "SelectTheme", "", tile.OnPress);

            // The indices 0 and 1 match the order of the tabs array below.
            Button characters = MakeButton(holder, "CharactersTab", "Characters", () => menu.SwitchTab(0));
            Button themes = MakeButton(holder, "ThemesTab", "Themes", () => menu.SwitchTab(1));
            menu.tabNewUnlocks = Label(characters.transform, "NewCharactersBadge", "!").transform;
            menu.tabNewThemeUnlocks = Label(themes.transform, "NewThemesBadge", "!").transform;
            // Passing true to GetComponentInChildren finds each tab's label even while it is
            // inactive.
            menu.tabs = new[]
            {
                new CharacterThemeMenu.TabProperties { enableOnActive = new[] { menu.tileHolder }, scrollContent = (RectTransform)menu.tileHolder, textOnActive = characters.GetComponentInChildren<Text>(true) },
                new CharacterThemeMenu.TabProperties { enableOnActive = new[] { menu.themeHolder }, scrollContent = (RectTransform)menu.themeHolder, textOnActive = themes.GetComponentInChildren<Text>(true) }
            };

            // The menu's currency: the balance and what the next random unlock still needs.
            CurrencyCounter counter = Label(holder, "CharacterMenuCurrency", "0").gameObject.AddComponent<CurrencyCounter>();
            // The scale is then raised to 1.2, so the counter eases from 1.2 times its size rather
            // than from zero.
            counter.Animation = ScaleAnimator(counter.gameObject, ToOrFrom.FROM, 0.2f, 0f);
            counter.Animation.animationWrapper.scale = Vector3.one * 1.2f;
            // The label is found again by name to hand its Text to the widget.
            Label(holder, "CoinsNeeded", "").gameObject.AddComponent<CharacterWidget>().CurrencyValue = holder.Find("CoinsNeeded").GetComponent<Text>();

            // The requirement popup of a locked character that is not for sale.
            ChallengePopup requirement = Child(canvas, "ChallengePopup", Rect).AddComponent<ChallengePopup>();
            requirement.holder = Child(requirement.transform, "ChallengePopupHolder", Rect).transform;
            // Opening and going back share one array holding a single pop-in tween.
            requirement.animations = requirement.backAnimations = new[] { PopIn(requirement.holder.gameObject) };
            requirement.previewImage = Picture(requirement.holder, "RequirementPreview");
            requirement.requirementText = Term(requirement.holder, "RequirementText");
            requirement.currValueText = Label(requirement.holder, "RequirementProgress", "");
            requirement.closeButton = MakeButton(requirement.holder, "CloseRequirement", "OK", requirement.ClosePrompt);
            requirement.holder.gameObject.SetActive(false);

            // The unlock popups; the queue of notices starts whenever the main menu opens.
            CharacterUnlockPopup popup = UnlockPopup(canvas, "CharacterUnlockPopup", false);
            UnlockPopup(canvas, "ThemeUnlockPopup", true);
            EventSubscriber queue = popup.gameObject.AddComponent<EventSubscriber>();
            UnityEvent onMenuOpened = new UnityEvent();
            // On each OnMenuOpened event the subscriber calls the popup's ClosePrompt.
            onMenuOpened.AddListener(popup.ClosePrompt);
            Set(queue, "eventName", "OnMenuOpened");
            Set(queue, "onEvent", onMenuOpened);

            // The character-select carousel: 3D copies of the models under the holder, a strip of panels to drag.
            CharacterSelect select = Child(canvas, "CharacterSelect", Rect).AddComponent<CharacterSelect>();
            select.holder = Child(select.transform, "CharacterSelectHolder", Rect);
            CharacterSelectPanel panel = select.panel = Child(select.holder.transform, "CharacterSelectPanel", Rect).AddComponent<CharacterSelectPanel>();
            panel.menuCharacter = select;
            panel.scrollBar = Child(panel.transform, "CharacterStrip", Rect);
            select.scroll = panel.scrollBar.AddComponent<CharacterSelectScroll>();
            Child(select.holder.transform, "CharacterHolder").AddComponent<CharacterHolder>();
            // The prefab for one carousel panel with its image, name, unlock value, like panel and
            // description.
            panel.characterPrefab = Engine.CreatePrefab("CharacterPanel");
            CharacterPanelItem item = panel.characterPrefab.AddComponent<CharacterPanelItem>();
            item.Image = Picture(item.transform, "CharacterPanelImage");
            item.nameText = Label(item.transform, "CharacterPanelName", "");
            item.unlockValueText = Label(item.transform, "CharacterPanelValue", "");
            item.LikePanel = Child(item.transform, "LikePanel", Rect);
            item.description = Term(item.transform, "CharacterPanelDescription");
            panel.dividerPrefab = Engine.CreatePrefab("CategoryDivider");
            panel.CharacterNameTag = Engine.CreatePrefab("CharacterNameTag");
            Term(panel.CharacterNameTag.transform, "challengeText");
            Child(panel.CharacterNameTag.transform, "progressBar");
            panel.unlockedCharacterMaterial = new Material(Shader.Find("Standard")) { name = "UnlockedCharacter" };
            // Locked characters are drawn solid black with an unlit shader; unlocked ones use
            // Standard.
            panel.lockedCharacterMaterial = new Material(Shader.Find("Unlit/Color")) { name = "LockedCharacter", color = Color.black };
            panel.challengeOverview = Child(panel.transform, "ChallengeOverview", Rect);
            Term(panel.challengeOverview.transform, "challengeText");
            GameObject bar = Child(panel.challengeOverview.transform, "progressBar", Rect);
            Label(bar.transform, "progressText", "");
            Picture(bar.transform, "progressBarFill");
            // Scaling up grows the panel to 1.3 over 0.2 s and scaling back returns it to 1; the
            // overview fades by scaling to 1 or to zero.
            panel.objectsToScale = new[] { panel.challengeOverview.transform };
            panel.scaleUpAnimation = Tween(panel.gameObject, "", DOTweenAnimationType.Scale, Vector3.one * 1.3f, 0.2f);
            panel.scaleBackAnimation = Tween(panel.gameObject, "", DOTweenAnimationType.Scale, Vector3.one, 0.2f);
            panel.challengeFadeIn = Tween(panel.challengeOverview, "", DOTweenAnimationType.Scale, Vector3.one, 0.2f);
            panel.challengeFadeIn.endValueFloat = 1f;
            panel.challengeFadeOut = Tween(panel.challengeOverview, "", DOTweenAnimationType.Scale, Vector3.zero, 0.2f);
            // Closing the carousel reopens the main menu.
            MakeButton(select.holder.transform, "CloseSelect", "Back", () => { select.CloseMenu(); mainMenu.Open(); });
            select.holder.SetActive(false);

            // The unlock machine: the category strip spins to the unlocked character's category, a present opens on it.
            CharacterUnlockMachine machine = Child(canvas, "CharacterUnlockMachine", Rect).AddComponent<CharacterUnlockMachine>();
            GameObject screen = Child(machine.transform, "UnlockMachineScreen", Rect);
            machine.childTransform = screen.transform;
            // The machine's screen moves by (0, -100, 0) over 0.3 s when shown or hidden.
            machine.MoveInOutAnimations = new[] { Tween(screen, "", DOTweenAnimationType.Move, new Vector3(0, -100, 0), 0.3f) };
            // Two strips are built from the same categories, the second under the name
            // CategoryStripCopy.
            machine.CategoryTransform = Strip(screen.transform, "CategoryStrip", settings);
            machine.CategoryTransformDuplicate = Strip(screen.transform, "CategoryStripCopy", settings);
            machine.categoryText = Label(screen.transform, "UnlockCategory", "");
            machine.characterText = Label(screen.transform, "UnlockedCharacterName", "");
            machine.CharacterTextAnimation = PopIn(machine.characterText.gameObject);
            machine.PresentTransform = Child(screen.transform, "Present", Rect).transform;
            PopIn(machine.PresentTransform.gameObject);
            machine.PresentParticles = new[] { Particles(screen, "PresentParticles").gameObject };
            machine.PlayerHolder = Child(screen.transform, "UnlockedCharacterHolder").transform;
            machine.PlayerImage = Picture(screen.transform, "UnlockedPreview");
            machine.PlayerImageText = Label(screen.transform, "UnlockedPreviewText", "?");
            machine.CharacterImage = Picture(screen.transform, "UnlockedCharacterImage").gameObject;
            machine.CirclePrefab = Engine.CreatePrefab("WheelSlice");
            // Each wheel slice made from this prefab draws with an Image.
            machine.CirclePrefab.AddComponent<Image>();
            machine.CircleFillTransform = Child(screen.transform, "Wheel", Rect).transform;
            machine.CirclePinTransform = Child(screen.transform, "WheelPin", Rect).transform;
            // The screen stays hidden until the machine shows it.
            screen.SetActive(false);

            // The main menu's buttons.
            MakeButton(mainMenu.menuScreen.transform, "Characters", "Characters", () => { mainMenu.Close(); menu.OpenMenu(); });
            MakeButton(mainMenu.menuScreen.transform, "SelectCharacter", "Choose", () => { mainMenu.Close(); select.OpenMenu(); });
        }

        // A scrolled grid of tiles, three to a row.
        static Transform Grid(Transform parent, string name)
        {
            // A content-size fitter and a grid layout on one new child.
            GameObject grid = Child(parent, name, Rect, typeof(ContentSizeFitter), typeof(GridLayoutGroup));
            grid.GetComponent<GridLayoutGroup>().constraintCount = 3;
            return grid.transform;
        }

        // A tile's images and marks, found by their field names.
        static T Tile<T>(Transform tile) where T : Component
        {
            // Images and marks are assigned to the tile's fields by name, so each string must
            // match a field of T.
            T t = tile.gameObject.AddComponent<T>();
            foreach (string part in new[] { "RowBG", "BG", "PreviewImage", "PreviewFill", "InfoIcon" })
                Set(t, part, Picture(tile, part));
            foreach (string mark in new[] { "DropShadow", "SelectedMark", "NewMark" })
                Set(t, mark, Child(tile, mark, Rect).transform);
            // The NEW label sits under NewMark and shows only when that mark is enabled.
            Set(t, "NewText", Label(tile.Find("NewMark"), "NewText", "NEW"));
            tile.Find("NewMark").gameObject.SetActive(false);
            // NewMark and SelectedMark start hidden, while DropShadow stays visible.
            tile.Find("SelectedMark").gameObject.SetActive(false);
            return t;
        }

        static Image Picture(Transform parent, string name)
        {
            return Child(parent, name, Rect, typeof(Image)).GetComponent<Image>();
        }

        static DOTweenAnimation PopIn(GameObject go)
        {
            DOTweenAnimation tween = Tween(go, "", DOTweenAnimationType.Scale, Vector3.one, 0.3f);
            // Not relative, so the tween always ends at full size whatever the scale it starts
            // from.
            tween.isRelative = false;
            return tween;
        }

        /// <summary>
        /// Builds one unlock popup; the name prefixes each child, as in
        /// "CharacterUnlockPopupHolder". With includeTheme it also gets a theme preview and theme
        /// particles.
        /// </summary>
        static CharacterUnlockPopup UnlockPopup(Transform canvas, string name, bool includeTheme)
        {
            CharacterUnlockPopup popup = Child(canvas, name, Rect).AddComponent<CharacterUnlockPopup>();
            popup.includeTheme = includeTheme;
            popup.holder = Child(popup.transform, name + "Holder", Rect).transform;
            popup.animations = popup.backAnimations = new[] { PopIn(popup.holder.gameObject) };
            popup.unlockText = Term(popup.holder, name + "Text");
            popup.qText = Label(popup.holder, name + "Question", "?");
            popup.previewImage = Picture(popup.holder, name + "Preview");
            popup.revealParticles = Particles(popup.holder.gameObject, name + "Particles");
            if (includeTheme)
            {
                popup.themeImage = Picture(popup.holder, name + "ThemePreview");
                popup.themeRevealParticles = Particles(popup.holder.gameObject, name + "ThemeParticles");
            }
            // One second before the preview is shown.
            popup.previewVisibleDelay = 1f;
            popup.closeButton = MakeButton(popup.holder, "Close" + name, "OK", popup.ClosePrompt);
            popup.holder.gameObject.SetActive(false);
            return popup;
        }

        // The machine's category strip: a 200-unit row per category with its title.
        static Transform Strip(Transform parent, string name, CharacterSettings settings)
        {
            // An empty category list gives an empty strip.
            Transform strip = Child(parent, name, Rect).transform;
            for (int i = 0; i < settings.Categories.Length; i++)
            {
                Text row = Label(strip, name + "Row" + i, "");
                // Rows sit 200 units apart going down: row 2 is placed at y = -400.
                row.rectTransform.anchoredPosition = new Vector2(0, -200 * i);
                // Each row's CategoryTitle gets the row's category index.
                row.gameObject.AddComponent<CategoryTitle>().id = i;
            }
            return strip;
        }
    }
}
