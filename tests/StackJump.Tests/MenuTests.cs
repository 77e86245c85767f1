/*
 * Exercises the menu framework: finding screens by type, the screen manager's history of previous
 * screens, how long a transition lasts, and how the highscore screen sits in the game-end event
 * chain. Two tests load the game's scene through RoundTests.Load, and the others build their
 * screens in code inside Engine.LoadScene with the Screen helper. Time is advanced with
 * Engine.RunSeconds after every open, close or back step, because the screens animate and the
 * asserts only hold once a transition has run. Screen gives each built screen a single pop-in
 * animation of a chosen length, so a test can tell which list a computed duration came from.
 */
using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Stats;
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
        static T Screen<T>(string name, float duration) where T : MenuScreenBase
        {
            T menu = new GameObject(name).AddComponent<T>();
            menu.menuScreen = new GameObject(name + "Screen");
            menu.menuScreen.transform.SetParent(menu.transform);
            // The content starts hidden, so a later activeSelf of true shows that the screen was
            // opened.
            menu.menuScreen.SetActive(false);
            menu.menuOpened = new UnityEvent();
            menu.menuClosed = new UnityEvent();
            AlrenixAnimator pop = menu.menuScreen.AddComponent<AlrenixAnimator>();
            pop.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = menu.menuScreen, animationType = AnimationType.Scale, animationToOrFrom = ToOrFrom.FROM, scale = Vector3.zero, duration = duration };
            // Only the in-animations are set here; one test reuses this same array as the
            // out-animations.
            menu.inAnimations = new AlrenixAnimation[] { pop };
            return menu;
        }

        [Fact]
        public void MenuOpensAndClosesAndTheManagerGoesBackToThePreviousOne()
        {
            RoundTests.Load();
            // The front menu opens about a second after the start, so 1.2 seconds gives it time to
            // finish opening.
            Engine.RunSeconds(1.2f);
            MenuScreenManager manager = MenuScreenManager.Instance;
            MenuSettings settings = Object.FindObjectOfType<MenuSettings>();
            ProgressScreen progress = Object.FindObjectOfType<ProgressScreen>();
            // Looking up by type returns the single ProgressScreen in the scene, the same object
            // FindObjectOfType returns.
            Assert.Same(progress, manager.GetMenuScreen(typeof(ProgressScreen)));
            MenuFront front = manager.GetMenuScreen<MenuFront>();
            // Going back right after the start still leaves the front menu current and shown, as
            // the next asserts check.
            manager.GoToPreviousScreen();
            Engine.RunSeconds(0.5f);
            Assert.Same(front, manager.GetCurrentScreen);
            Assert.True(front.menuScreen.activeSelf);

            RoundTests.Click("Settings");
            Engine.RunSeconds(0.5f);
            Assert.True(settings.menuScreen.activeSelf);
            // An interactable canvas group after half a second shows that the opening transition
            // has finished.
            Assert.True(settings.canvasGroup.interactable);
            Assert.Same(settings, manager.GetCurrentScreen);

            RoundTests.Click("SettingsBack");
            Engine.RunSeconds(0.5f);
            Assert.False(settings.menuScreen.activeSelf);
            RoundTests.Click("Progress");
            Engine.RunSeconds(0.5f);
            Assert.Same(progress, manager.GetCurrentScreen);

            // Settings was closed with its own back button before Progress opened, yet going back
            // from Progress reopens Settings, so the manager's history still holds it.
            manager.GoToPreviousScreen();
            // A full second covers both Progress closing and Settings opening.
            Engine.RunSeconds(1f);
            Assert.False(progress.menuScreen.activeSelf);
            Assert.True(settings.menuScreen.activeSelf);
            Assert.Same(settings, manager.GetCurrentScreen);
        }

        [Fact]
        public void ScreenPickingAnimationsByNameBesideAnActivatorJoinsTheManager()
        {
            RoundTests.Load();
            MenuScreenBase menu = Screen<MenuScreenBase>("Popup", 0.3f);
            ((AlrenixAnimator)menu.inAnimations[0]).animationId = "PopIn";
            menu.menuScreen.AddComponent<AlrenixAnimationActivator>();
            menu.inAnimationName = menu.outAnimationName = "pop";
            menu.outAnimations = menu.inAnimations;
            menu.hasDifferentMoveOut = true;
            // A single frame is enough for the new screen to register with the manager.
            Engine.Frame();
            Assert.Same(menu, MenuScreenManager.Instance.GetMenuScreen(typeof(MenuScreenBase)));
        }

        [Fact]
        public void ATransitionLastsAsLongAsTheLongestAnimationOfItsOwnList()
        {
            MenuScreenBase menu = null;
            AlrenixAnimation[] activators = new AlrenixAnimation[2];
            Engine.LoadScene(() =>
            {
                menu = Screen<MenuScreenBase>("Popup", 0.3f);
                AlrenixMultiAnimator multi = new GameObject("Multi").AddComponent<AlrenixMultiAnimator>();
                // The "Base" screen is built only for its 0.5-second animator, which the
                // multi-animator wraps.
                multi.animator = Screen<MenuScreenBase>("Base", 0.5f).inAnimations[0] as AlrenixAnimator;
                for (int i = 0; i < activators.Length; i++)
                {
                    AlrenixAnimationActivator activator = new GameObject("Item" + i).AddComponent<AlrenixAnimationActivator>();
                    activator.multiAnimations = new[] { multi };
                    activators[i] = activator;
                }
            });
            // Both activators lead to the 0.5-second animator, so their list lasts 0.5 and not the
            // menu's own 0.3; the third argument is the precision, three decimal places.
            Assert.Equal(0.5f, menu.CalculateLongestDuration(activators, false), 3);
            Assert.Equal(0.3f, menu.CalculateLongestDuration(menu.inAnimations, false), 3);
        }

        [Fact]
        public void HighscoreScreenOpensOnANewBestAndHandsTheGameEndChainOn()
        {
            // the game's scene places no highscore screen
            MenuHighScore menu = null;
            Engine.LoadScene(() =>
            {
                // No scene is loaded here, so the animation handler, screen manager and stat
                // manager that the screen relies on are created by hand.
                new GameObject("AnimationHandler").AddComponent<AlrenixAnimationHandler>();
                new GameObject("MenuScreenManager").AddComponent<MenuScreenManager>();
                new GameObject("StatManager").AddComponent<StatManager>();
                menu = Screen<MenuHighScore>("HighScore", 0.3f);
                menu.highScoreValueText = new GameObject("HighScoreValue").AddComponent<Text>();
                menu.highScoreText = new GameObject("HighScoreTitle").AddComponent<Text>().gameObject.AddComponent<Localize>();
                // An empty sequence means the screen plays no extra animations after it opens.
                menu.animationSequence = new AlrenixAnimator[0];
            });
            // One frame lets the new components start before events are sent.
            Engine.Frame();
            int next = 0;
            // This counter sits later in the OnGameEnd chain, at priority 2, and records when the
            // chain reaches it.
            GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", (sender, args) => next++, 2);

            // A score of 12 is a new best against fresh stats, so the screen opens and shows "12",
            // and the counter stays at 0 while the screen holds the chain.
            GameEventManager.Instance.NotifyWithPriority("OnGameEnd", new GameEventArgs(12, 5), true);
            Engine.RunSeconds(0.5f);
            Assert.True(menu.menuScreen.activeSelf);
            Assert.Equal("12", menu.highScoreValueText.text);
            Assert.Equal("highscore", menu.highScoreText.Term);
            Assert.Equal(0, next);

            // Closing the screen passes the chain on, so the counter reaches 1.
            menu.CloseMenu();
            Engine.RunSeconds(0.5f);
            Assert.False(menu.menuScreen.activeSelf);
            Assert.Equal(1, next);

            // A score of 3 is below the best of 12, so the screen stays closed and the chain
            // reaches the counter at once, before any time has passed.
            GameEventManager.Instance.NotifyWithPriority("OnGameEnd", new GameEventArgs(3, 5), true);
            Assert.Equal(2, next);
            Engine.RunSeconds(0.5f);
            Assert.False(menu.menuScreen.activeSelf);
        }
    }
}
