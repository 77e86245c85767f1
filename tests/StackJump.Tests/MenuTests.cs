using System.Reflection;
using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace StackJump.Tests
{
    public class MenuTests : EngineTest
    {
        /// <summary>A screen whose content pops in (scale from 0) over the duration.</summary>
        internal static T Screen<T>(string name, float duration) where T : MenuScreenBase
        {
            T menu = new GameObject(name).AddComponent<T>();
            menu.menuScreen = new GameObject(name + "Screen");
            menu.menuScreen.transform.SetParent(menu.transform);
            menu.menuScreen.SetActive(false);
            menu.menuOpened = new UnityEvent();
            menu.menuClosed = new UnityEvent();
            AlrenixAnimator pop = menu.menuScreen.AddComponent<AlrenixAnimator>();
            pop.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = menu.menuScreen, animationType = AnimationType.Scale, animationToOrFrom = ToOrFrom.FROM, scale = Vector3.zero, duration = duration };
            menu.inAnimations = new AlrenixAnimation[] { pop };
            return menu;
        }

        internal static MenuScreenManager Manager()
        {
            new GameObject("AnimationHandler").AddComponent<AlrenixAnimationHandler>();
            return new GameObject("MenuScreenManager").AddComponent<MenuScreenManager>();
        }

        static void Stats()
        {
            new GameObject("ProgressManager").AddComponent<ProgressManager>();
            StatManager stats = new GameObject("StatManager").AddComponent<StatManager>();
            typeof(StatManager).GetField("statsData", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(stats, DataAssets.Load<StatsData>("StatsData"));
        }

        [Fact]
        public void MenuOpensAndClosesAndTheManagerGoesBackToThePreviousOne()
        {
            MenuScreenManager manager = null;
            MenuScreenBase front = null, settings = null;
            Engine.LoadScene(() => { manager = Manager(); front = Screen<MenuScreenBase>("Front", 0.4f); settings = Screen<MenuScreenBase>("Settings", 0.4f); });
            Engine.Frame();
            Assert.Same(front, manager.GetMenuScreen("MenuScreenBase"));

            front.OpenMenu();
            Engine.RunSeconds(0.2f);
            Assert.True(front.menuScreen.activeSelf);
            Assert.False(front.canvasGroup.interactable);
            Assert.InRange(front.menuScreen.transform.localScale.x, 0.2f, 0.8f);
            Engine.RunSeconds(0.3f);
            Assert.True(front.canvasGroup.interactable);
            Assert.Equal(1f, front.menuScreen.transform.localScale.x, 3);
            Assert.Same(front, manager.GetCurrentScreen);

            front.CloseMenu();
            settings.OpenMenuWithDelay();
            Engine.RunSeconds(1f);
            Assert.False(front.menuScreen.activeSelf);
            Assert.True(settings.menuScreen.activeSelf);
            Assert.Same(settings, manager.GetCurrentScreen);

            manager.GoToPreviousScreen();
            Engine.RunSeconds(1f);
            Assert.False(settings.menuScreen.activeSelf);
            Assert.True(front.menuScreen.activeSelf);
            Assert.Equal(1f, front.menuScreen.transform.localScale.x, 3);
            Assert.Same(front, manager.GetCurrentScreen);
        }

        [Fact]
        public void ScreenWithItsOwnOutAnimationClosesWhenThatEnds()
        {
            MenuScreenBase menu = null;
            Engine.LoadScene(() =>
            {
                Manager();
                menu = Screen<MenuScreenBase>("Popup", 1f);
                AlrenixAnimator shrink = menu.menuScreen.AddComponent<AlrenixAnimator>();
                shrink.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = menu.menuScreen, animationType = AnimationType.Scale, scale = Vector3.zero, duration = 0.2f };
                menu.outAnimations = new AlrenixAnimation[] { shrink };
                menu.hasDifferentMoveOut = true;
            });
            Engine.Frame();
            Assert.Equal(0.2f, menu.screenTransitionOutDuration, 3);

            menu.OpenMenu();
            Engine.RunSeconds(1.2f);
            menu.CloseMenu();
            Engine.RunSeconds(0.3f);
            Assert.False(menu.menuScreen.activeSelf);
        }

        [Fact]
        public void HighscoreScreenOpensOnANewBestAndHandsTheGameEndChainOn()
        {
            MenuHighScore menu = null;
            Engine.LoadScene(() =>
            {
                Manager();
                Stats();
                menu = Screen<MenuHighScore>("HighScore", 0.3f);
                menu.highScoreValueText = new GameObject("HighScoreValue").AddComponent<Text>();
                menu.highScoreText = new GameObject("HighScoreTitle").AddComponent<Text>().gameObject.AddComponent<Localize>();
                menu.animationSequence = new AlrenixAnimator[0];
            });
            Engine.Frame();
            int next = 0;
            GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", (sender, args) => next++, 2);

            GameEventManager.Instance.NotifyWithPriority("OnGameEnd", new GameEventArgs(12, 5), true);
            Engine.RunSeconds(0.5f);
            Assert.True(menu.menuScreen.activeSelf);
            Assert.Equal("12", menu.highScoreValueText.text);
            Assert.Equal("highscore", menu.highScoreText.Term);
            Assert.Equal(0, next);

            menu.CloseMenu();
            Engine.RunSeconds(0.5f);
            Assert.False(menu.menuScreen.activeSelf);
            Assert.Equal(1, next);

            GameEventManager.Instance.NotifyWithPriority("OnGameEnd", new GameEventArgs(3, 5), true);
            Assert.Equal(2, next);
            Engine.RunSeconds(0.5f);
            Assert.False(menu.menuScreen.activeSelf);
        }

        [Fact]
        public void CurrencyMenuShowsTheBalanceFromTheStart()
        {
            Text balance = null;
            Engine.LoadScene(() =>
            {
                Stats();
                balance = new GameObject("CurrencyText").AddComponent<Text>();
                balance.gameObject.AddComponent<NumbersUpdate>();
                new GameObject("MenuCurrency").AddComponent<MenuCurrency>().currencyText = balance;
            });
            GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(25));
            Engine.Frame();
            Assert.Equal("25", balance.text);

            GameEventManager.Instance.Notify("UpdateCurrency", new GameEventArgs(10));
            Engine.Frame();
            Assert.Equal("35", balance.text);
        }
    }
}
