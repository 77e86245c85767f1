/*
 * Keeps the chosen category and level, passes the category's game mode and the level's data to
 * GameManager and ChunksManager, and stores completion through SaveManager. Analytics events and
 * save keys are built from the pair's positions in the settings arrays.
 */
using Alrenix.Framework.Saving;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Level;
using GameAnalyticsSDK;
using UnityEngine;

namespace Alrenix.StackJump.LevelManager
{
    public class LevelManager : MonoBehaviour
    {
        public static LevelManager instance;

        public LevelSettings levelSettings;

        LevelSettings.LevelCategory activeCategory;
        LevelData activeLevel;

        public int ActiveCategoryID { get; private set; }
        public int ActiveLevelID { get; private set; }

        void Awake()
        {
            instance = this;
        }

        // Starts the active level again (retry).
        public void StartGameWithLevelSettings()
        {
            // Replays the category and level remembered by the last start.
            StartGameWithLevelSettings(activeCategory, activeLevel);
        }

        public void StartGameWithLevelSettings(LevelSettings.LevelCategory category, LevelData data)
        {
            activeCategory = category;
            activeLevel = data;
            // IDs are array positions, and IndexOf gives -1 when the item is not in the array.
            ActiveCategoryID = System.Array.IndexOf(levelSettings.categories, category);
            ActiveLevelID = System.Array.IndexOf(category.levels, data);

            GameManager.instance.gameMode = category.gameMode;
            ChunksManager.instance.levelData = data;
        }

        public void SendLevelFailedAnalytics()
        {
            GameAnalytics.NewDesignEvent("LevelFailed:" + ActiveCategoryID + ":" + ActiveLevelID);
        }

        public bool GetLevelCompleted(int categoryID, int levelID)
        {
            string key = CompletedKey(categoryID, levelID);
            // Checking Exists first makes a level that was never saved read as not completed.
            return SaveManager.Exists(key) && SaveManager.Load<bool>(key);
        }

        public void ActiveLevelCompleted()
        {
            SaveManager.Save<bool>(true, CompletedKey(ActiveCategoryID, ActiveLevelID));
        }

        static string CompletedKey(int categoryID, int levelID)
        {
            // Category 1, level 3 gives "LevelCompleted1-3".
            return "LevelCompleted" + categoryID + "-" + levelID;
        }
    }
}
