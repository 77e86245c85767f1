/*
 * The level mode's part of the scene (LevelManager with its settings and levels, the fireball, the level menu and
 * the level reward text), the score indicators in the tower, the revive screen's pay button and the HUD's quit button.
 */
using System.Linq;
using Alrenix.Framework.Utility;
using Alrenix.Module.Revive;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.LevelManager;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump
{
    public static partial class MainScene
    {
        /// <summary>
        /// Every scene object this method looks up by type or by name must already exist. It relies
        /// on Canvas, MainMenu, ThemeBuilder, ReviveScreen and GameManager from Build, so it has to
        /// run after Build has made them. If any is missing, the lookup returns null and the first
        /// member access throws.
        /// </summary>
        static void BuildLevels()
        {
            LevelSettings settings = DataAssets.Load<LevelSettings>("LevelSettings");
            // Category i loads the files numbered from 1 under the prefix "Level" + (i + 1) + "_".
            // For example, category 0 reads Level1_1, Level1_2 and so on, up to the first number
            // whose file is missing.
            for (int i = 0; i < settings.categories.Length; i++)
                settings.categories[i].levels = LoadAll<LevelData>("Level" + (i + 1) + "_").ToArray();
            settings.fireball = Engine.CreatePrefab("Fireball");
            settings.fireball.AddComponent<Level.Platform>();
            // The collider centre and the renderer bounds use the same 8.7 offset along z as the
            // tower blocks in Block, so the fireball sits at a block's distance from the tower
            // axis.
            settings.fireball.AddComponent<SphereCollider>().center = new Vector3(0, 0.5f, 8.7f);
            settings.fireball.GetComponent<SphereCollider>().radius = 0.4f;
            settings.fireball.AddComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0, 0.5f, 8.7f), Vector3.one * 0.8f);
            settings.fireParticles = Engine.CreatePrefab("FireParticles");
            settings.fireParticles.AddComponent<ParticleSystem>();
            Add<LevelManager.LevelManager>("LevelManager").levelSettings = settings;

            Transform canvas = GameObject.Find("Canvas").transform;
            MainMenu menu = Object.FindObjectOfType<MainMenu>();
            LevelSelectMenu select = Child(canvas, "LevelSelect", Rect).AddComponent<LevelSelectMenu>();
            select.menuScreen = Child(select.transform, "LevelSelectScreen", Rect);
            select.content = Child(select.menuScreen.transform, "LevelList", Rect).transform;
            select.categoryTitle = Engine.CreatePrefab("CategoryTitle").AddComponent<Text>();
            GameObject levelButton = Engine.CreatePrefab("LevelButton");
            levelButton.AddComponent<Image>();
            select.levelButton = levelButton.AddComponent<Button>();
            Label(levelButton.transform, "LevelButtonLabel", "");
            // Back closes the level menu and then opens the main menu, because the button runs its
            // listeners in the order they were added.
            MakeButton(select.menuScreen.transform, "LevelsBack", "Back", select.CloseMenu).onClick.AddListener(menu.Open);
            select.menuScreen.SetActive(false);
            // This button goes on the main menu's own screen. Tapping it first closes the main
            // menu, then opens the level menu.
            MakeButton(menu.menuScreen.transform, "Levels", "Levels", menu.Close).onClick.AddListener(select.OpenMenu);

            CurrencyRewardText reward = Child(canvas, "CurrencyReward", Rect).AddComponent<CurrencyRewardText>();
            reward.content = Child(reward.transform, "CurrencyRewardContent", Rect);
            reward.currencyReward = Label(reward.content.transform, "CurrencyRewardAmount", "");
            // SetCurrency restarts this fade, so the amount shows and then goes.
            DOTweenAnimation fade = Tween(reward.currencyReward.gameObject, "", DOTweenAnimationType.Fade, Vector3.zero, 2f);
            // Tween defaults to a relative end value; switching it to absolute makes the zero
            // vector the fade's final value rather than an offset from the current one.
            fade.isRelative = false;
            reward.content.SetActive(false);

            // The markers stand beside the player's column; the one passed is named where the score shows.
            ScoreIndicatorManager indicators = Add<ScoreIndicatorManager>("ScoreIndicators");
            // This sits 2 units to the side of the player, who is spawned at (0, 0, -8.7) in
            // Build, at the same depth.
            indicators.transform.position = new Vector3(2f, 0, -8.7f);
            indicators.passedText = Object.FindObjectOfType<ThemeBuilder>().scoreIndicator;
            string[] titles = { "Average", "Previous", "Today", "Best" };
            for (int i = 0; i < titles.Length; i++)
            {
                ScoreIndicator indicator = Child(indicators.transform, titles[i] + "Indicator").AddComponent<ScoreIndicator>();
                // The cast takes the enum value numbered i. The titles array must therefore list
                // the names in the same order as IndicatorStat, or a marker would show one stat
                // under another stat's title.
                indicator.stat = (ScoreIndicator.IndicatorStat)i;
                indicator.title = titles[i];
                indicator.content = Child(indicator.transform, titles[i] + "Marker", typeof(TextMesh));
                indicator.label = indicator.content.GetComponent<TextMesh>();
                // Only the marker's content is hidden here; the indicator object itself stays
                // active.
                indicator.content.SetActive(false);
            }

            ReviveScreen revive = Object.FindObjectOfType<ReviveScreen>();
            Button pay = MakeButton(revive.menuScreen.transform, "PayRevive", "Revive", revive.OnClickAcceptRevive);
            // YesButton is not public, so Set writes it by reflection. It throws
            // MissingFieldException if ReviveScreen and its base types have no such field.
            Set(revive, "YesButton", pay.gameObject);
            revive.YesButtonPrice = Label(pay.transform, "RevivePrice", "");

            GameManager game = Object.FindObjectOfType<GameManager>();
            game.quitButton = MakeButton(canvas, "Quit", "Quit", game.exitRun).gameObject;
            // The quit button is built hidden.
            game.quitButton.SetActive(false);
        }
    }
}
