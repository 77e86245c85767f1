using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.LevelManager;
using UnityEngine;

namespace Alrenix.StackJump.UI
{
    // The level picker: choosing a level of a category starts it; a level's end comes back here.
    public class LevelSelectMenu : MonoBehaviour
    {
        public static LevelSelectMenu instance;

        public GameObject menuScreen;

        [HideInInspector]
        public bool isOpen;

        void Awake()
        {
            instance = this;
            isOpen = menuScreen.activeSelf;
        }

        public void OpenMenu()
        {
            menuScreen.SetActive(true);
            isOpen = true;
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
