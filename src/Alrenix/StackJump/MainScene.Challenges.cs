/*
 * The challenges' part of the scene: ChallengeManager with its settings and progress item, the menu's challenge
 * bar, the in-game toast, the end-of-run popup in the menu and the end screen with its reward.
 */
using System.Linq;
using Alrenix.Framework;
using Alrenix.Framework.Events;
using Alrenix.Framework.Rewards;
using Alrenix.Framework.Utility;
using Alrenix.Module.Challenge;
using Alrenix.StackJump.UI;
using DG.Tweening;
using DG.Tweening.Core;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump
{
    public static partial class MainScene
    {
        /// <summary>
        /// Loads the challenge data, creates the ChallengeManager, and builds every challenge
        /// screen under the object named Canvas, which must exist and be active.
        /// </summary>
        static void BuildChallenges()
        {
            ChallengeSettings settings = DataAssets.Load<ChallengeSettings>("ChallengeSettings");
            // Each challenge is linked back to the shared settings object.
            settings.challenges = LoadAll<ChallengeData>("Challenge");
            foreach (ChallengeData challenge in settings.challenges)
                challenge.settings = settings;
            settings.rewards = LoadAll<Reward>("ChallengeReward").ToArray();

            ChallengeManager manager = Add<ChallengeManager>("ChallengeManager");
            manager.challengeSettings = settings;
            // The progress component goes on the manager's own object under the ID "Challenges".
            manager.gameObject.AddComponent<ChallengeProgress>().ID = "Challenges";
            // Only added when the scene has none, so at most one handler is created here.
            if (!Object.FindObjectOfType<AlrenixAnimationHandler>())
                Add<AlrenixAnimationHandler>("AlrenixAnimationHandler");

            Transform canvas = GameObject.Find("Canvas").transform;

            // The menu's bar opens and closes with the menu; it starts small, and its button shows the large bar.
            MenuChallengeBar bar = Child(canvas, "ChallengeBar", Rect).AddComponent<MenuChallengeBar>();
            GameObject small = Child(bar.transform, "ChallengeBarSmall", Rect, typeof(Image), typeof(Button));
            GameObject large = Child(bar.transform, "ChallengeBarLarge", Rect, typeof(Image), typeof(Button));
            // Pressing the small bar hides it and shows the large one; the large bar starts
            // hidden.
            small.GetComponent<Button>().onClick.AddListener(() => { small.SetActive(false); large.SetActive(true); });
            large.SetActive(false);
            bar.smallBar = small.transform;
            bar.largeBar = large.transform;
            bar.smallChallengeNumberText = Term(small.transform, "ChallengeNumberSmall");
            bar.smallChallengeDescriptionText = Term(small.transform, "ChallengeDescriptionSmall");
            bar.challengeNumberText = Term(large.transform, "ChallengeNumber");
            bar.challengeDescriptionText = Term(large.transform, "ChallengeDescription");
            Text progress = Label(large.transform, "ChallengeProgress", "");
            Slider slider = Child(large.transform, "ChallengeProgressBar", Rect, typeof(Slider)).GetComponent<Slider>();
            Image fill = Child(slider.transform, "ChallengeProgressFill", Rect, typeof(Image)).GetComponent<Image>();
            slider.fillRect = (RectTransform)fill.transform;
            // Starts hidden; the bar is given the event name ChallengeSkipAvailable for toggling
            // it.
            Button skip = MakeButton(large.transform, "SkipChallenge", "Skip", bar.OnSkipPressed);
            skip.gameObject.SetActive(false);
            Text allDone = Label(large.transform, "AllChallengesComplete", "All challenges completed!");
            allDone.gameObject.SetActive(false);
            // These field names are given as strings, so they must match MenuChallengeBar's
            // fields.
            Set(bar, "challengeProgressText", progress);
            Set(bar, "progressBar", slider);
            Set(bar, "progressFill", fill);
            Set(bar, "progressBarSpeed", 5f);
            Set(bar, "skipButton", skip);
            Set(bar, "skipButtonToggleEvent", "ChallengeSkipAvailable");
            // Once all challenges are met these objects are hidden and only the "all done" label
            // is shown.
            bar.disableOnAllChallengesComplete = new[] { progress.gameObject, slider.gameObject, skip.gameObject, bar.challengeDescriptionText.gameObject, bar.smallChallengeDescriptionText.gameObject };
            bar.enableOnAllChallengesComplete = new[] { allDone.gameObject };
            // Opening moves the bar by (0, -20, 0) over 0.3 s.
            bar.openAnimations = new[] { Tween(bar.gameObject, "", DOTweenAnimationType.Move, new Vector3(0, -20, 0), 0.3f) };

            // The toast of a challenge met during the run: child 0 moves in, and out a while later.
            InGameChallengePopup popup = Child(canvas, "InGameChallengePopup", Rect).AddComponent<InGameChallengePopup>();
            GameObject toast = Child(popup.transform, "ChallengeCompleteToast", Rect);
            Label(toast.transform, "ChallengeCompleteToastText", "Challenge complete!");
            // Both moves last 0.3 s: the toast grows from zero at once and shrinks back to zero
            // after a 2 s delay.
            popup.moveInAnimation = ScaleAnimator(toast, ToOrFrom.FROM, 0.3f, 0f);
            popup.moveOutAnimation = ScaleAnimator(toast, ToOrFrom.TO, 0.3f, 2f);
            toast.SetActive(false);

            // The popup in the menu after a run: it plays, then turns to the new challenge's text.
            OnRundEndChallengePopup runEnd = Child(Object.FindObjectOfType<MainMenu>().menuScreen.transform, "RunEndChallengePopup", Rect).AddComponent<OnRundEndChallengePopup>();
            // The clip has only a name and a one-second length, with no curves.
            runEnd.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "RunEndChallengePopup", length = 1f };
            Set(runEnd, "challengeDescription", Label(runEnd.transform, "RunEndChallenge", ""));
            Set(runEnd, "newChallengeDescription", Label(runEnd.transform, "RunEndNewChallenge", ""));

            // The end screen after a completed challenge: the reward pops in, and the end of that animation closes it.
            ChallengeEndGameEventManager endGame = Add<ChallengeEndGameEventManager>("ChallengeEndGameEventManager");
            GameObject end = endGame.endScreen = Child(canvas, "ChallengeEndScreen", Rect);
            ChallengeCompletedText completed = end.AddComponent<ChallengeCompletedText>();
            completed.completedChallengeText = Term(end.transform, "ChallengeCompletedTitle");
            completed.descriptionCompletedText = Term(end.transform, "ChallengeCompletedDescription");
            completed.newChallengeText = Term(end.transform, "NewChallengeTitle");
            completed.descriptionNewText = Term(end.transform, "NewChallengeDescription");
            GameObject reward = Child(end.transform, "ChallengeReward", Rect);
            completed.textReward = Label(reward.transform, "ChallengeRewardText", "");
            // The reward grows from zero over 0.5 s after a 1.5 s delay, and it replays each time
            // the end screen is enabled.
            AlrenixAnimator rewardPop = ScaleAnimator(reward, ToOrFrom.FROM, 0.5f, 1.5f);
            rewardPop.animationWrapper.startOnEnable = true;
            // When the pop ends, the challengeCompletedAnimationFinish event is raised.
            rewardPop.animationWrapper.OnFinished.AddListener(() => GameEventManager.Instance.Notify("challengeCompletedAnimationFinish", new GameEventArgs()));
            end.SetActive(false);

            // The banner's room in the menus (grown when the banner loads) and the SDK's cross-promo panel it moves up.
            Child(canvas, "CrossPromoPanel", Rect).AddComponent<Dalmevan.Sauce.Internal.CrossPromo.Canvas.AFormatManager>();
            ChallengeAdBar adBar = Child(canvas, "ChallengeAdBar", Rect).AddComponent<ChallengeAdBar>();
            LayoutElement adSpace = adBar.gameObject.AddComponent<LayoutElement>();
            // With zero height the bar takes no room until it is grown.
            adSpace.minHeight = 0;
            Set(adBar, "layoutElement", adSpace);
            // A linear curve from (0, 0) to (1, 1).
            adBar.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // The main camera must carry a DOTweenAnimation, which is pointed at the camera's own
            // transform.
            adBar.toMenuRotation = Camera.main.GetComponent<DOTweenAnimation>();
            adBar.toMenuRotation.target = Camera.main.transform;
        }

        /// <summary>
        /// A text label whose Localize component targets that label's Text.
        /// </summary>
        static Localize Term(Transform parent, string name)
        {
            Localize term = Label(parent, name, "").gameObject.AddComponent<Localize>();
            term.mTarget = term.GetComponent<Text>();
            return term;
        }

        // Scales the object from or to nothing.
        static AlrenixAnimator ScaleAnimator(GameObject go, ToOrFrom way, float duration, float delay)
        {
            // Only the wrapper is set up here; when it plays is left to the caller, as the reward
            // pop does with startOnEnable.
            AlrenixAnimator animator = go.AddComponent<AlrenixAnimator>();
            // Zero scale is the far end of the animation: FROM grows from it and TO shrinks into
            // it, with duration and startDelay in seconds.
            animator.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = go, animationType = AnimationType.Scale, animationToOrFrom = way, scale = Vector3.zero, duration = duration, startDelay = delay };
            return animator;
        }
    }
}
