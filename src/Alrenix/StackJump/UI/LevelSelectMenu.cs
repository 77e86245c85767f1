/*
 * Builds the picker once in Start from LevelManager's category list: a title clone per category,
 * then one button clone per level whose click starts that level. Labels are kept in a single flat
 * list in category-then-level order, and UpdateLevels walks the same order to write each level
 * number, with a tick when LevelManager reports it completed. Opening the menu refreshes the
 * ticks. StartLevel closes the menu and hands the chosen category and level to GameManager.
 */
using System.Collections.Generic;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.LevelManager;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    // The level picker: a title per category and a button per level (marked once cleared); choosing one
    // starts it; a level's end comes back here.
    public class LevelSelectMenu : MonoBehaviour
    {
        public static LevelSelectMenu instance;

        public GameObject menuScreen;
        public Transform content;
        public Text categoryTitle;
        public Button levelButton;

        [HideInInspector]
        public bool isOpen;

        /// <summary>
        /// One entry per level button, in build order. UpdateLevels depends on this order to match
        /// index i to category c and level l.
        /// </summary>
        readonly List<Text> levelLabels = new List<Text>();

        void Awake()
        {
            instance = this;
            isOpen = menuScreen.activeSelf;
        }

        void Start()
        {
            LevelSettings.LevelCategory[] categories = LevelManager.LevelManager.instance.levelSettings.categories;
            for (int c = 0; c < categories.Length; c++)
            {
                Text title = Instantiate(categoryTitle, content);
                title.name = categories[c].name + "Title";
                title.text = categories[c].name;
                for (int l = 0; l < categories[c].levels.Length; l++)
                {
                    // Copies the loop variables so each listener keeps its own indices, not the
                    // values the loop ends with.
                    int categoryID = c, levelID = l;
                    Button button = Instantiate(levelButton, content);
                    button.name = categories[c].name + (l + 1);
                    button.onClick.AddListener(() => StartLevel(categoryID, levelID));
                    Text label = button.GetComponentInChildren<Text>(true);
                    label.name = button.name + "Label";
                    levelLabels.Add(label);
                }
            }
            UpdateLevels();
        }

        void UpdateLevels()
        {
            LevelSettings.LevelCategory[] categories = LevelManager.LevelManager.instance.levelSettings.categories;
            int i = 0;
            for (int c = 0; c < categories.Length; c++)
                for (int l = 0; l < categories[c].levels.Length; l++)
                    levelLabels[i++].text = (l + 1) + (LevelManager.LevelManager.instance.GetLevelCompleted(c, l) ? " ✓" : "");
        }

        public void OpenMenu()
        {
            menuScreen.SetActive(true);
            isOpen = true;
            UpdateLevels();
        }

        public void CloseMenu()
        {
            menuScreen.SetActive(false);
            isOpen = false;
        }

        public void StartLevel(int categoryID, int levelID)
        {
            LevelSettings.LevelCategory category = LevelManager.LevelManager.instance.levelSettings.categories[categoryID];
            CloseMenu();
            GameManager.instance.GameStartLevel(category, category.levels[levelID]);
        }

        public void OnLevelExit()
        {
            OpenMenu();
        }
    }
}
