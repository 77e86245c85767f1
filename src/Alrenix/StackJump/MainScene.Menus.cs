/*
 * The menus' part of the scene: the front menu in the main menu (current and best score, progress, currency,
 * settings and leaderboard buttons, the audio toggle), the settings menu with its sound and music switches over
 * the mixer, the progress screen, the leaderboards, the HUD's currency panel, the back button, the rate prompt
 * and the cross-promo widget. Its buttons ignore a second tap within their ignore time.
 */
using Alrenix.Framework;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Progress;
using Alrenix.Module.Character;
using Alrenix.Module.Leaderboard;
using Alrenix.StackJump.UI;
using Dalmevan.Sauce;
using DG.Tweening;
using DG.Tweening.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Alrenix.StackJump
{
    public static partial class MainScene
    {
        /// <summary>
        /// The same product id is listed as non-consumable on the SDK behaviour and passed to the
        /// Remove ads purchase, so both sides refer to one product.
        /// </summary>
        const string RemoveAdsProduct = "removeads";

        /// <summary>
        /// The settings, progress and leaderboard parts are built before the front menu because the
        /// front menu's buttons add listeners to settings.OpenMenu and progress.OpenMenu. MainMenu
        /// and the SDK behaviour come from Build.
        /// </summary>
        static void BuildMenus()
        {
            Transform canvas = GameObject.Find("Canvas").transform;
            MainMenu main = Object.FindObjectOfType<MainMenu>();
            Transform mainScreen = main.menuScreen.transform;
            // The handler is added only when the scene has none yet, so repeated setup never
            // leaves two of them.
            if (!Object.FindObjectOfType<AlrenixAnimationHandler>())
                Add<AlrenixAnimationHandler>("AlrenixAnimationHandler");
            Add<BackButton>("BackButton");
            Add<RateUs.RateUs>("RatePrompt").requestsBeforePrompt = 3;
            // The SDK behaviour comes from the first step of Build. Without it, FindObjectOfType
            // returns null and this assignment throws.
            Object.FindObjectOfType<DalmevanSauceBehaviour>().NonConsumableProducts = new[] { RemoveAdsProduct };
            CrossPromoPlacer crossPromo = Child(canvas, "CrossPromo", Rect).AddComponent<CrossPromoPlacer>();
            crossPromo.sub = Child(crossPromo.transform, "CrossPromoWidget", Rect).transform;

            // The HUD's balance: it counts the pickups of the run and reads the bank when the stat changes.
            CurrencyPanel panel = Child(canvas, "CurrencyPanel", Rect).AddComponent<CurrencyPanel>();
            // The panel gets a relative move of (0, -60, 0) over 0.3 s under the id
            // "CurrencyPanel". It does not play automatically, so something has to start it by
            // that id.
            Tween(panel.gameObject, "CurrencyPanel", DOTweenAnimationType.Move, new Vector3(0, -60, 0), 0.3f);
            CurrencyCounter counter = Label(Child(panel.transform, "CurrencyDisplay", Rect).transform, "Currency", "0").gameObject.AddComponent<CurrencyCounter>();
            counter.Animation = ScaleAnimator(counter.gameObject, ToOrFrom.FROM, 0.2f, 0f);
            // The scale of 1.2 is set on the wrapper after ScaleAnimator returns, so it replaces
            // whatever scale the animator started with.
            counter.Animation.animationWrapper.scale = Vector3.one * 1.2f;
            counter.gameObject.AddComponent<AudioStatEventTrigger>();

            // The mixer's SFX and Music groups, each switched on or off and saved.
            AudioMixer mixer = new AudioMixer("Mixer");
            AudioMixerGroup master = new AudioMixerGroup(mixer, "Master");
            Add<AudioMixerGroupSettingsManager>("AudioMixerGroupSettingsManager");
            AudioMixerGroupSettings[] groups = new AudioMixerGroupSettings[2];
            string[] names = { "SFX", "Music" };
            for (int i = 0; i < names.Length; i++)
            {
                // Each exposed volume parameter, "SFXVolume" and "MusicVolume", starts at 0.
                mixer.SetFloat(names[i] + "Volume", 0f);
                groups[i] = Add<AudioMixerGroupSettings>(names[i] + "Settings");
                // Each group is made a child of Master. Index 0 is SFX and index 1 is Music, and
                // the settings menu below takes them by those indexes.
                groups[i].mixerGroup = new AudioMixerGroup(mixer, names[i], master);
            }

            // The settings menu.
            MenuSettings settings = MenuScreen<MenuSettings>(canvas, "Settings");
            Transform settingsScreen = settings.menuScreen.transform;
            settings.SFX_mixerGroupSettings = groups[0];
            settings.Music_mixerGroupSettings = groups[1];
            // Each switch starts on. Its callback is the settings menu's handler for that group.
            settings.SFX_toggle = MenuSwitch(settingsScreen, "SoundSwitch", settings.OnButtonPressedSound);
            settings.Music_toggle = MenuSwitch(settingsScreen, "MusicSwitch", settings.OnButtonPressedMusic);
            settings.FacebookPage = "fb://page";
            settings.FacebookURL = "https://www.facebook.com";
            settings.TwitterPage = "twitter://timeline";
            settings.TwitterURL = "https://twitter.com";
            GuardedButton(settingsScreen, "RateUs", "Rate us", settings.OnButtonPressedRateUs);
            GuardedButton(settingsScreen, "LikeUs", "Like us", settings.OnButtonPressedLikeUs);
            GuardedButton(settingsScreen, "FollowUs", "Follow us", settings.OnButtonPressedFollowUs);
            // The purchase listener is added first, so a tap starts the purchase, then runs the
            // settings handler, then opens the main menu.
            Button removeAds = GuardedButton(settingsScreen, "RemoveAds", "Remove ads", () => DalmevanSauce.Purchase(RemoveAdsProduct));
            removeAds.onClick.AddListener(settings.OnButtonPressedRemoveAds);
            removeAds.onClick.AddListener(main.Open);
            // A tap asks the SDK to restore purchases before the settings menu's handler runs.
            GuardedButton(settingsScreen, "RestorePurchases", "Restore purchases", DalmevanSauce.RestorePurchases).onClick.AddListener(settings.OnButtonPressedRestorePurchases);
            // Back closes the settings menu and then reopens the main menu; the progress screen's
            // Back below works the same way.
            GuardedButton(settingsScreen, "SettingsBack", "Back", settings.CloseMenu).onClick.AddListener(main.Open);

            // The progress screen: a bar per progress item, the ring of their shares with the total, the player's stats.
            ProgressScreen progress = MenuScreen<ProgressScreen>(canvas, "ProgressScreen");
            Transform progressScreen = progress.menuScreen.transform;
            // These are three fixed colours for the progress screen's stats.
            progress.StatColors = new[] { new Color(0.95f, 0.6f, 0.1f), new Color(0.2f, 0.7f, 0.95f), new Color(0.5f, 0.85f, 0.3f) };
            Transform prefabs = Engine.CreatePrefab("ProgressPrefabs").transform;
            // StatBar and CircleBar hang under the ProgressPrefabs holder, not under the canvas;
            // the screen uses them as templates.
            progress.StatBarPrefab = Child(prefabs, "StatBar", Rect, typeof(Image));
            // Each stat bar plays its scale animation from the start whenever it is enabled.
            ScaleAnimator(progress.StatBarPrefab, ToOrFrom.FROM, 0.2f, 0f).animationWrapper.startOnEnable = true;
            Text statName = Label(progress.StatBarPrefab.transform, "StatName", "");
            // Localize is pointed at the label on its own object, so the text it localizes is the
            // stat name.
            statName.gameObject.AddComponent<Localize>().mTarget = statName;
            Label(progress.StatBarPrefab.transform, "StatProgress", "");
            progress.CircleBarPrefab = Child(prefabs, "CircleBar", Rect, typeof(Image));
            progress.StatBarHolder = Child(progressScreen, "StatBars", Rect).transform;
            progress.CircleBarHolder = Child(progressScreen, "ProgressRing", Rect).transform;
            progress.TotalPercentageText = Label(progress.CircleBarHolder, "ProgressTotal", "");
            progress.StatsPanel = Child(progressScreen, "StatsPanel", Rect).transform;
            foreach (string stat in new[] { "TopScore", "TotalRuns", "TotalJumps", "TotalPerfectJumps" })
                Label(progress.StatsPanel, stat, "").gameObject.AddComponent<ProgressStatItem>().StatName = stat;
            GuardedButton(progressScreen, "ProgressBack", "Back", progress.CloseMenu).onClick.AddListener(main.Open);

            // The leaderboards: the best score and the shares of challenges and characters done.
            Leaderboards leaderboards = Add<Leaderboards>("Leaderboards");
            // The leaderboards read the same StatsData object that Build loaded and gave to the
            // CharacterSettings. This needs the CharacterManager created in Build.
            leaderboards.stats = Object.FindObjectOfType<CharacterManager>().CharacterSettings.StatsData;
            // TopScore reports the stat's value. The other two report a percentage with 2
            // decimals, built from the "Challenge" and "Character" stat prefixes.
            leaderboards.leaderboards = new[]
            {
                new ChimpLeaderBoard("TopScore", "TopScore"),
                new ChimpLeaderBoard("Challenges", LeaderboardValue.Percentage, "Challenge") { decimals = 2 },
                new ChimpLeaderBoard("Characters", LeaderboardValue.Percentage, "Character") { decimals = 2 }
            };

            // The front menu in the main menu.
            Toggle audio = main.audioToggle = Child(mainScreen, "Audio", Rect, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            // The toggle is set on before its listener is added, so this first value never reaches
            // MuteAudio.
            audio.isOn = true;
            audio.onValueChanged.AddListener(Add<AudioVolumizer>("AudioVolumizer").MuteAudio);
            MenuCurrency balance = Child(mainScreen, "MenuCurrency", Rect).AddComponent<MenuCurrency>();
            balance.currencyStatName = "TotalCurrency";
            balance.currencyText = Label(balance.transform, "MenuCurrencyText", "0");
            // The balance text starts at "0" and is then driven by MenuCurrency from the
            // TotalCurrency stat.
            balance.currencyText.gameObject.AddComponent<NumbersUpdate>();
            // The front menu is made inside the main menu's screen, so it is shown and hidden
            // together with that screen.
            MenuFront front = MenuScreen<MenuFront>(mainScreen, "FrontMenu");
            Transform frontScreen = front.menuScreen.transform;
            front.scoreCurrent = Label(frontScreen, "ScoreCurrent", "");
            front.scoreBest = Label(frontScreen, "ScoreBest", "");
            // Progress closes the main menu and then opens the progress screen.
            Button progressButton = GuardedButton(frontScreen, "Progress", "Progress", main.Close);
            progressButton.onClick.AddListener(progress.OpenMenu);
            progressButton.gameObject.AddComponent<ProgressMenuButton>().progressText = Label(progressButton.transform, "ProgressValue", "0");
            // "ProgressValue" is the label created on the previous line; Find fetches it by that
            // name to add NumbersUpdate.
            progressButton.transform.Find("ProgressValue").gameObject.AddComponent<NumbersUpdate>();
            GuardedButton(frontScreen, "Settings", "Settings", main.Close).onClick.AddListener(settings.OpenMenu);
            // With a null callback MakeButton adds no listener, so the only handler is OnPress
            // from the LeaderboardButton added next.
            Button leaderboard = GuardedButton(frontScreen, "Leaderboard", "Leaderboard", null);
            leaderboard.onClick.AddListener(leaderboard.gameObject.AddComponent<LeaderboardButton>().OnPress);
        }

        // A menu screen (with the CanvasGroup it requires) whose content starts hidden.
        static T MenuScreen<T>(Transform parent, string name) where T : MenuScreenBase
        {
            // The CanvasGroup goes on the outer object. The content goes on a child named name +
            // "Screen", for example "Settings" and "SettingsScreen", and starts inactive until the
            // menu is opened.
            T menu = Child(parent, name, Rect, typeof(CanvasGroup)).AddComponent<T>();
            menu.menuScreen = Child(menu.transform, name + "Screen", Rect);
            menu.menuScreen.SetActive(false);
            // Both events exist from the start, so listeners can be added to them without a null
            // check.
            menu.menuOpened = new UnityEvent();
            menu.menuClosed = new UnityEvent();
            return menu;
        }

        // A button in a CanvasGroup that ignores taps for a moment after each click.
        static Button GuardedButton(Transform parent, string name, string label, UnityAction onClick)
        {
            // The CanvasGroup and the spam guard sit on a wrapper object, and the button is its
            // child. For example, "Settings" gives SettingsGuard > Settings > SettingsLabel.
            GameObject guard = Child(parent, name + "Guard", Rect, typeof(CanvasGroup));
            guard.AddComponent<ButtonClickSpamPrevention>();
            return MakeButton(guard.transform, name, label, onClick);
        }

        // A switch that is on, sounds, and fades its panel between green (on) and grey (off) when tapped or dragged.
        static Switch MenuSwitch(Transform parent, string name, UnityAction<bool> onValueChanged)
        {
            GameObject go = Child(parent, name, Rect, typeof(Image));
            Switch toggle = go.AddComponent<Switch>();
            toggle.graphic = go.GetComponent<Image>();
            // Entry 0 is the colour for on and entry 1 the colour for off.
            toggle.PanelColor = new[] { new Color(0.3f, 0.8f, 0.4f), new Color(0.6f, 0.6f, 0.6f) };
            // The switch is set on before the listener is added, so this first value never reaches
            // the callback.
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(onValueChanged);
            go.AddComponent<AudioToggleTrigger>();
            SwitchRecolour recolour = go.AddComponent<SwitchRecolour>();
            recolour.switchObject = toggle;
            // This is the drag distance, 20, at which the recolouring reacts.
            recolour.swipeDistance = 20f;
            return toggle;
        }
    }
}
