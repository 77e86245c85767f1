/*
 * Extends the character menu with a tab for choosing a visual theme, and keeps the choice in ES2
 * under SelectedTheme and SelectRandomTheme. Start loads the saved choice through InitTheme.
 * SwitchTab and the TabProperties entries rebuild the tile grids. GenerateTilesTheme builds one
 * tile per theme after a fixed random-choice tile. Tiles call back through the static instance
 * into SetTheme, which moves the selection marker, clears the new-unlock flag, saves, applies the
 * theme through ThemeBuilder and rebuilds the theme tiles.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    public class CharacterThemeMenu : CharacterMenu
    {
        /// <summary>
        /// Theme tiles reach this menu through this field when pressed.
        /// </summary>
        public static CharacterThemeMenu instance;

        [Header("Character Theme Menu")]
        public MenuTab activeTab = MenuTab.CharacterTab;

        public Transform themeHolder;
        public CharacterThemeMenuTile randomThemeTile;
        public CharacterThemeMenuTile selectedThemeTile;
        public Theme SelectedTheme;

        public List<CharacterThemeMenuTile> themeTiles;

        public GameObject themeTileObject;
        public Transform tabNewThemeUnlocks;

        public bool SelectRandomTheme = false;
        public Material grayScaleUI;

        public TabProperties[] tabs;

        public enum MenuTab { CharacterTab, ThemeTab };

        private void Awake()
        {
            instance = this; //NOTE - 1 Instance assigned to Character Menu, 1 in Theme
            SingletonClass<GameEventManager>.Instance.Subscribe(BackButton.OnBackButton, OnAndroidBackButton);
        }

        private void Start()
        {
            // With theme selection enabled, this menu also takes over the base menu's static
            // instance, so code that uses CharacterMenu.instance reaches this object.
            if (GameManager.instance.enableThemeSelection)
            {
                CharacterMenu.instance = this;
            }

            Init();
            InitTheme();
        }

        public void InitTheme()
        {
            // A missing key counts as not random.
            if (ES2.Exists("SelectRandomTheme"))
                SelectRandomTheme = ES2.Load<bool>("SelectRandomTheme");
            else
                SelectRandomTheme = false;

            // Falls back to the first built theme's ID when nothing is saved, so the themes array
            // must not be empty.
            int theme = ThemeBuilder.instance.themes[0].ID;
            if (ES2.Exists("SelectedTheme"))
                theme = ES2.Load<int>("SelectedTheme");

            // When random is saved, SelectedTheme is left as it is. GenerateTilesTheme later marks
            // tiles using the random flag.
            if (!SelectRandomTheme)
                SelectedTheme = ThemeManager.Instance.GetThemeWithID(theme);
        }

        /* PUBLIC FUNCTIONS */
        public void SwitchTab(int tab)
        {
            // Each tab whose index equals tab is activated and the rest deactivated. Every
            // SetActive call also rebuilds both grids. The branch below rebuilds the active grid
            // again after activeTab is updated, so the counter text matches the new tab.
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].SetActive(this, i == tab);
            }

            // Tab values other than 0 or 1 leave activeTab unchanged.
            if (tab == 0)
            {
                activeTab = MenuTab.CharacterTab;
                GenerateTiles();
            }
            else if (tab == 1)
            {
                activeTab = MenuTab.ThemeTab;
                GenerateTilesTheme();
            }
        }

        /// <summary>
        /// Opens the menu through the base routine, then rebuilds the theme grid so markers reflect
        /// the current unlock data.
        /// </summary>
        public void OpenMenu()
        {
            OpenMenuStandard();
            GenerateTilesTheme();


        }

        /// <summary>
        /// Rebuilds the character and theme grids, then runs the OnRegenerateTiles hook.
        /// </summary>
        protected void RegenerateTiles()
        {
            GenerateTiles();
            GenerateTilesTheme();
            OnRegenerateTiles();
        }

        //NOTE - Just handling theme menu
        private void GenerateTilesTheme()
        {
            // Removes every previous tile except the reusable random tile. Destroy takes effect at
            // the end of the frame, so old tiles are still children until then.
            foreach (Transform oldTile in themeHolder)
            {
                if (oldTile == randomThemeTile.transform)
                    continue;

                Destroy(oldTile.gameObject);
            }

            Theme[] themes = ThemeBuilder.instance.themes;

            themeTiles = new List<CharacterThemeMenuTile>();

            // The random tile always sits at index 0 of themeTiles and is always unlocked. It
            // counts as selected only when the random flag is set.
            themeTiles.Add(randomThemeTile);
            randomThemeTile.IsUnlocked = true;
            randomThemeTile.IsSelected = SelectRandomTheme;
            randomThemeTile.BG.color = ThemeBuilder.instance.getActiveTheme().levelCompleteColor;
            randomThemeTile.RowBG.color = alternateRowColors[0];
            int unlockedTotal = 0;

            // rowCounter starts at 1 because the random tile fills the first cell. With
            // constraintCount 3: i=0 gives 2 (row 0), i=1 gives 3 (row 0), and i=2 gives 4, which
            // wraps to 1 and row 1. The row backgrounds then alternate by rowCount.
            int rowCounter = 1; int rowCount = 0;
            for (int i = 0; i < themes.Length; i++)
            {
                rowCounter++;

                if (rowCounter > rowLayout.constraintCount)
                {
                    rowCounter -= rowLayout.constraintCount;
                    rowCount++;
                }

                Theme theme = themes[i];
                GameObject tileObj = Instantiate(themeTileObject, themeHolder);
                // Resets position and scale after parenting so the layout group places the tile
                // from a neutral state.
                tileObj.transform.localPosition = Vector3.zero;
                tileObj.transform.localScale = Vector3.one;

                CharacterThemeMenuTile tile = tileObj.GetComponent<CharacterThemeMenuTile>();
                //act bg
                Color actBG = ThemeBuilder.instance.getActiveTheme().levelCompleteColor;
                if (tile.BG)
                    tile.BG.color = actBG;

                if (tile.RowBG)
                    tile.RowBG.color = alternateRowColors[rowCount % alternateRowColors.Length];

                if (tile.NewText)
                    tile.NewText.color = actBG;

                // The fill alpha comes from the prefab's fill. BG and NewText above keep the theme
                // color's own alpha.
                actBG.a = tile.PreviewFill.color.a;
                tile.Theme = theme;
                // A theme is shown unlocked when its unlock data says so or when debugUnlock is
                // set.
                if (ThemeManager.Instance.UnlockData[theme.ID].CharacterUnlocked || debugUnlock)
                {
                    unlockedTotal++;
                    // A tile is marked when it matches the stored selection, or when it is the
                    // active theme and random is not chosen. In the second case SelectedTheme is
                    // synced to it.
                    if (theme == SelectedTheme || (theme == ThemeBuilder.instance.getActiveTheme() && !SelectRandomTheme))
                    {
                        SelectedTheme = theme;
                        selectedThemeTile = tile;
                        tile.IsSelected = true;
                    }
                    else tile.IsSelected = false;
                    if (ThemeManager.Instance.UnlockData[theme.ID].NewUnlock)
                    {
                        tile.IsNew = true;
                    }
                    else tile.IsNew = false;
                    if (tile.DropShadow)
                        tile.DropShadow.gameObject.SetActive(true);
                    tile.IsUnlocked = true;
                    tile.PreviewImage.sprite = theme.preview;
                    tile.PreviewFill.color = actBG;
                    tile.PreviewFill.fillAmount = 1.0f;
                }
                else
                {
                    tile.IsNew = false;
                    tile.IsSelected = false;
                    tile.IsUnlocked = false;
                    if (tile.DropShadow)
                        tile.DropShadow.gameObject.SetActive(false);
                    tile.PreviewImage.sprite = theme.preview;
                    // Locked tiles show the preview in grayscale with an empty fill in the lock
                    // color.
                    tile.PreviewImage.material = grayScaleUI;
                    tile.PreviewFill.color = lockFillColor;
                    tile.PreviewFill.fillAmount = 0.0f;
                }
                themeTiles.Add(tile);
            }
            // The counter only changes on the theme tab and leaves out the random tile. For
            // example, 3 unlocked of 10 themes reads "3/10".
            if (activeTab == MenuTab.ThemeTab)
                characterCounter.text = unlockedTotal.ToString() + "/" + themes.Length.ToString();

            CheckThemeUnlockTab();

        }

        /// <summary>
        /// Shows the tab's new-unlock indicator if any theme tile has NewUnlock set, stopping at
        /// the first match. Tiles without a Theme are skipped. Does nothing if no indicator is
        /// assigned.
        /// </summary>
        public void CheckThemeUnlockTab()
        {
            if (!tabNewThemeUnlocks)
                return;

            foreach (CharacterThemeMenuTile tile in themeTiles)
            {
                if (tile.Theme != null && ThemeManager.Instance.UnlockData[tile.Theme.ID].NewUnlock)
                {
                    tabNewThemeUnlocks.gameObject.SetActive(true);
                    return;
                }
            }

            tabNewThemeUnlocks.gameObject.SetActive(false);
        }

        public void OnThemePress(Theme t)
        {
        }

        public void SetTheme(Theme t)
        {
            // Pressing the already selected theme again leaves the selection as is, opens the main
            // menu and closes this one.
            if (SelectedTheme == t && t != null)
            {
                //open the character menu
                MainMenu.instance.Open();
                CloseMenu();
                return;
            }

            //is rnd
            if (t == null)
            {
                // A null theme means the random choice.
                SelectRandomTheme = true;
            }

            // Selected Marker
            if (selectedThemeTile != null)
            {
                selectedThemeTile.IsSelected = false;
                selectedThemeTile = null;
            }

            SelectedTheme = t;
            Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.SelectionChange);

            // Marks the first tile whose Theme equals t and clears its new flag. For null, that is
            // the first tile without a Theme.
            for (int i = 0; i < themeTiles.Count; i++)
            {
                if (t == themeTiles[i].Theme)
                {
                    themeTiles[i].IsNew = false;
                    themeTiles[i].IsSelected = true;
                    selectedThemeTile = themeTiles[i];
                    break;
                }
            }

            // The random flag follows the matched tile, so a null theme selects random only if the
            // random tile was the match.
            SelectRandomTheme = (selectedThemeTile == randomThemeTile);

            //no longer new
            if (t != null)
            {
                ThemeManager.Instance.UnlockData[t.ID].NewUnlock = false;
            }

            // While random is chosen, the last saved theme ID stays in storage.
            if (SelectedTheme != null)
                ES2.Save(SelectedTheme.ID, "SelectedTheme");

            ES2.Save(SelectRandomTheme, "SelectRandomTheme");

            // Set theme
            ThemeBuilder.instance.setTheme(t);

            CheckThemeUnlockTab();
            // The rebuild reads SelectedTheme and the unlock data, so both must be updated before
            // this call.
            GenerateTilesTheme();
        }

        public void OpenPrompt(Theme t)
        {
            //No prompt
        }

        //NOTE- Extra - Character Theme Menu Animation Tabs
        [System.Serializable]
        public struct TabProperties
        {
            public Transform[] enableOnActive;
            public RectTransform scrollContent;
            public Text textOnActive;

            /// <summary>
            /// Activating a tab turns on its objects, whitens its label and points the shared
            /// scroll view at its content. Deactivating turns them off and greys the label. Either
            /// way both grids are rebuilt.
            /// </summary>
            public void SetActive(CharacterThemeMenu _this, bool active)
            {
                if (active)
                {
                    foreach (Transform t in enableOnActive)
                    {
                        t.gameObject.SetActive(true);
                    }
                    textOnActive.color = Color.white;

                    _this.scroll.content = scrollContent;
                }
                else
                {
                    foreach (Transform t in enableOnActive)
                    {
                        t.gameObject.SetActive(false);
                    }
                    textOnActive.color = Color.grey;
                }

                _this.RegenerateTiles();
            }

        }


    }


}
