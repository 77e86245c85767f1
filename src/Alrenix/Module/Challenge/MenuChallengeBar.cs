/*
 * Shows the current challenge on a menu bar that has a small and a large variant, and animates a
 * slider toward a target progress value. SetProgress sets the slider bounds and stores the target
 * in progressValue. Update then waits out a delay after each enable, lerps the slider toward the
 * target every frame, refreshes the "x/y" text and picks the text color by whether the slider is
 * past half. If SetProgress runs while the object is inactive, a sound is queued and played on the
 * first animated frame after it is shown. Unless alwaysActive is set, Open and Close follow menu
 * events, and Close deactivates the object after the longest reversed tween.
 */
using UnityEngine;
using UnityEngine.UI;
using Alrenix.StackJump.Themes;
using UnityEngine.UI.Extensions;
using I2.Loc;
using Alrenix.Framework.Events;

namespace Alrenix.Module.Challenge
{
    public class MenuChallengeBar : ChallengeView
    {

        /// <summary>
        /// ShowAllChallengesComplete switches these two sets of objects off and on.
        /// </summary>
        public GameObject[] disableOnAllChallengesComplete;
        public GameObject[] enableOnAllChallengesComplete;

        [SerializeField] private Button skipButton;
        public Transform smallBar;
        public Transform largeBar;

        public Localize challengeNumberText;
        public Localize smallChallengeNumberText;

        public Localize challengeDescriptionText;
        public Localize smallChallengeDescriptionText;

        [SerializeField] private Text challengeProgressText;
        [SerializeField] private UnityEngine.UI.Slider progressBar;
        [SerializeField] private Image progressFill;

        #region deprecated
        /// <summary>
        /// Reads the active theme's levelCompleteColor on every access and falls back to
        /// transparent when no theme is active; the progress text uses it while the slider is at or
        /// below half.
        /// </summary>
        [SerializeField] private Color progressTextColor1 { get { return ThemeBuilder.instance.getActiveTheme() ? ThemeBuilder.instance.getActiveTheme().levelCompleteColor : Color.clear; } }
        #endregion
        [SerializeField] private Color progressTextColor2 = Color.white;

        [SerializeField] private float progressBarSpeed = 1f;
        public float progressBarDelay = 0.5f;
        /// <summary>
        /// Countdown copied from progressBarDelay on each enable; until it reaches zero, Update
        /// does nothing beyond the color refresh.
        /// </summary>
        private float _progressBarDelay;

        /// <summary>
        /// Integer target the slider lerps toward, in slider units, as set by SetProgress.
        /// </summary>
        private int progressValue;

        /// <summary>
        /// Chooses which bar OnDisable hides: when true the small bar is deactivated, when false
        /// the large one.
        /// </summary>
        private bool largeBarEnabled = true;
        /// <summary>
        /// Requests a one-off color refresh in Update; starting true makes the first frame with an
        /// active theme set the text color.
        /// </summary>
        private bool updateColor = true;

        public DG.Tweening.DOTweenAnimation[] openAnimations;

        /// <summary>
        /// Sound to play the next time the slider animates, recorded by SetProgress while the
        /// object is inactive.
        /// </summary>
        enum playOnActive
        {
            None,
            Increase,
            Decrease
        }
        private playOnActive shouldPlayOnActive = playOnActive.None;

        public bool alwaysActive;

        /// <summary>
        /// If challenges are disabled the object is destroyed before anything subscribes. Otherwise
        /// it listens for menu open and close unless alwaysActive is set, fires the small bar's
        /// click listeners once, and removes the Button component from the large bar so it cannot
        /// be clicked.
        /// </summary>
        void Start()
        {
            if (!Alrenix.StackJump.Gameplay.GameManager.instance.challengesEnabled)
            {
                Destroy(this.gameObject);
                return;
            }

            if(!alwaysActive)
            {
                Framework.Utility.SingletonClass<GameEventManager>.Instance.Subscribe("OnMenuClosed", Close);
                Framework.Utility.SingletonClass<GameEventManager>.Instance.Subscribe("OnMenuOpened", Open);
            }

            
            smallBar.GetComponent<Button>().onClick.Invoke();
            Destroy(largeBar.GetComponent<Button>());
        }

        /// <summary>
        /// Restarts the delay, so the bar holds still for progressBarDelay seconds each time it is
        /// shown.
        /// </summary>
        void OnEnable()
        {
            _progressBarDelay = progressBarDelay;
        }

        void OnDisable()
        {
            if (!largeBarEnabled)
            {
                largeBar.gameObject.SetActive(false);
            }
            else
            {
                smallBar.gameObject.SetActive(false);
            }
        }

        public void UpdateColors()
        {
            updateColor = true;
        }

        void Update()
        {
            // A color refresh asked for by UpdateColors waits until a theme is active, because
            // progressTextColor1 comes from that theme.
            if (updateColor && ThemeBuilder.instance.getActiveTheme() != null)
            {
                if (progressBar.value > progressBar.maxValue / 2)
                {
                    challengeProgressText.color = progressTextColor2;
                }
                else
                {
                    challengeProgressText.color = progressTextColor1;
                }
                updateColor = false;
            }
            // Example: with progressBarDelay 0.5 at 60 frames per second, about 30 frames pass
            // before the slider starts moving.
            if (_progressBarDelay > 0)
            {
                _progressBarDelay -= Time.deltaTime;
                return;
            }
            // The fill fades to full alpha at a value of 0.2 or above and to 0.1 alpha below that,
            // over 0.1 seconds of unscaled time.
            if(progressBar.value >= 0.2f)
            {
                progressFill.CrossFadeAlpha(1.0f, 0.1f, true);
            }
            else
            {
                progressFill.CrossFadeAlpha(0.1f, 0.1f, true);
            }
            // The slider animates only while it differs from the target and the object is active
            // in the hierarchy; Approximately ends the animation once the lerp has nearly
            // converged.
            if (!Mathf.Approximately(progressBar.value,progressValue) && gameObject.activeInHierarchy)
            {

                if(progressBar.value <= 0.1f)
                {
                    progressFill.gameObject.SetActive(false);
                }
                else
                {
                    if(!progressFill.gameObject.activeSelf)
                    {
                        progressFill.gameObject.SetActive(true);
                    }
                }
                // Exponential approach: each frame closes a deltaTime*speed fraction of the gap.
                // Example: value 2, target 10, speed 1 and deltaTime 0.02 give 2 + 8*0.02 = 2.16.
                progressBar.value = Mathf.Lerp(progressBar.value, progressValue, Time.deltaTime * progressBarSpeed);
                // Shows the rounded current value over the rounded max, so 2.16 of 10 reads
                // "2/10".
                challengeProgressText.text = Mathf.RoundToInt(progressBar.value) + "/" + Mathf.RoundToInt(progressBar.maxValue).ToString();
               
                // The queued sound plays once, on the first animated frame, and is then cleared.
                if (shouldPlayOnActive != playOnActive.None)
                {
                    if(shouldPlayOnActive == playOnActive.Increase)
                    {
                        AudioController.Play("ChallengeBarIncrease");
                    }
                    else if(shouldPlayOnActive == playOnActive.Decrease)
                    {
                        AudioController.Play("ChallengeBarDecrease");
                    }
                    shouldPlayOnActive = playOnActive.None;
                }

                if (progressBar.value > progressBar.maxValue / 2)
                {
                    challengeProgressText.color = progressTextColor2;
                }
                else
                {
                    challengeProgressText.color = progressTextColor1;
                }
                
            }
        }

        /// <summary>
        /// Broadcasts OnHandleSkipEvent with the skip button's GameObject as its only argument.
        /// </summary>
        public void OnSkipPressed()
        {
            Alrenix.Framework.Utility.SingletonClass<GameEventManager>.Instance.Notify("OnHandleSkipEvent", new GameEventArgs( new object[]{skipButton.gameObject}));
        }

        public override void ToggleEnabled(bool value)
        {
            gameObject.SetActive(value);
        }

        public override void ToggleSkipButton(bool value)
        {
            skipButton.gameObject.SetActive(value);
        }

        /// <summary>
        /// A negative challengeProgress means a bar that starts at its magnitude and empties to
        /// zero: the slider jumps to -challengeProgress, the target becomes 0, and instant is
        /// forced off so Update animates the drop. Example: (-3, 10) sets the slider to 3 of 10 and
        /// lerps it to 0. For non-negative input only the bounds and the target change, unless
        /// instant is set, which also snaps the slider.
        /// </summary>
        public override void SetProgress(int challengeProgress, int challengeTarget, bool instant)
        {
            if(challengeProgress < 0)
            {
                instant = false;
                progressBar.minValue = 0;
                progressBar.maxValue = challengeTarget ;
                progressBar.value = -challengeProgress;
                challengeProgress = 0;
                progressValue = 0;
            }
            else
            {
                progressBar.minValue = 0;
                progressBar.maxValue = challengeTarget;
                progressValue = challengeProgress;
            }
            

            if (instant)
            {
                progressBar.value = challengeProgress;
            }

            // Color and text come from the slider's current value, so after a non-instant call
            // they still show the old value until Update moves the slider.
            if (progressBar.value > progressBar.maxValue / 2)
            {
                challengeProgressText.color = progressTextColor2;
            }
            else
            {
                challengeProgressText.color = progressTextColor1;
            }

            challengeProgressText.text = Mathf.RoundToInt(progressBar.value) + "/" + Mathf.RoundToInt(progressBar.maxValue).ToString();

            // Update does not animate while the object is inactive, so the direction of the
            // pending change is recorded here for a sound on reactivation. The negative case above
            // queues Decrease, and equal values leave any earlier queued sound in place.
            if (!gameObject.activeInHierarchy)
            {
                if (progressValue > progressBar.value)
                {
                    shouldPlayOnActive = playOnActive.Increase;
                }
                else if (progressValue < progressBar.value)
                {
                    shouldPlayOnActive = playOnActive.Decrease;
                }
            }
        }

        public override void SetChallenge(string challengeText, int challengeNumber)
        {

            if (Framework.Utility.Singleton<ChallengeManager>.Instance.useLocalization)
            {
                    
                challengeNumberText.SetTerm(ScriptLocalization.challenge_nr);
                smallChallengeNumberText.SetTerm(ScriptLocalization.challenge_nr);
                ChallengeData cData = Framework.Utility.Singleton<ChallengeManager>.Instance.challengeSettings.GetChallengeData(Framework.Utility.Singleton<ChallengeManager>.Instance.challengeController.GetCurrentModel().GetChallengeIndex());
                challengeDescriptionText.SetTerm(cData.challengeDescriptionTerm);
                smallChallengeDescriptionText.SetTerm(cData.challengeDescriptionTerm);
            
            }
            else
            {
                    challengeNumberText.SetTerm(ScriptLocalization.challenge_nr);
                    smallChallengeNumberText.SetTerm(ScriptLocalization.challenge_nr);
                
                // The cast yields null for models of another type, and the description texts are
                // then left unchanged.
                ChallengeModel cModel = Framework.Utility.Singleton<ChallengeManager>.Instance.challengeController.GetCurrentModel() as ChallengeModel;

                if (cModel != null)
                {
                    Vector3 p = cModel.GetXYZValues();   
                    (challengeDescriptionText.mTarget as UnityEngine.UI.Text).text = cModel.GetText();
                    (smallChallengeDescriptionText.mTarget as UnityEngine.UI.Text).text = cModel.GetText();
                }

                
            }
                
        }

        public override void ShowInGameChallengeComplete()
        {
        }

        public override void ShowChallengeComplete()
        {
            
        }

        /// <summary>
        /// Disables before it enables, so an object listed in both arrays ends up active.
        /// </summary>
        public override void ShowAllChallengesComplete()
        {
            foreach(GameObject go in disableOnAllChallengesComplete)
            {
                go.SetActive(false);
            }
            foreach (GameObject go in enableOnAllChallengesComplete)
            {
                go.SetActive(true);
            }
        }

        /// <summary>
        /// Cancels any deactivation scheduled by Close, so a quick close followed by an open leaves
        /// the bar visible. It then shows the bar and restarts every open tween from the beginning.
        /// </summary>
        public void Open(object sender, GameEventArgs args)
        {
            CancelInvoke("ToggleFalse");
            ToggleEnabled(true);
            for (int i = 0; i < openAnimations.Length; i++)
            {
                openAnimations[i].DORestart();
            }
        }

        /// <summary>
        /// Plays each open tween in reverse and schedules deactivation after the longest duration
        /// plus delay. Example: tweens of 0.3+0.1 and 0.5+0 give a 0.5 second wait; with no tweens
        /// the wait is 0.
        /// </summary>
        public void Close(object sender, GameEventArgs args)
        {
            float max = 0f;
            for(int i = 0; i < openAnimations.Length; i++)
            {
                openAnimations[i].DOPlayBackwards();
                if (openAnimations[i].duration + openAnimations[i].delay > max)
                {
                    max = openAnimations[i].duration + openAnimations[i].delay;
                }
            }
            

            // Invoke finds the method by its name, so renaming ToggleFalse breaks both this call
            // and the CancelInvoke in Open.
            Invoke("ToggleFalse", max);
        }

        private void ToggleFalse()
        {
            ToggleEnabled(false);
        }

        /// <summary>
        /// Only records the choice, which takes effect at the next OnDisable.
        /// </summary>
        public void SetLargeBar(bool enabled)
        {
            largeBarEnabled = enabled;
        }
    }
}
