/*
 * Challenge view shown when a run ends, which holds back visual changes until its Animation has
 * finished playing. SetChallenge writes the new text to newChallengeDescription at once but only
 * stores it for challengeDescription, and Update copies it over once no animation is playing.
 * ToggleEnabled(false) likewise waits for the animation to stop before it deactivates the object.
 * The other view calls do nothing here.
 */
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Themes;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Module.Challenge
{
    public class OnRundEndChallengePopup : ChallengeView
    {

        [SerializeField] private Animation animation;

        /// <summary>
        /// Set by ToggleEnabled(false) and cleared by Update once the object has been deactivated.
        /// </summary>
        private bool disableOnAnimationComplete;

        [SerializeField] private Text challengeDescription;
        [SerializeField] private Text newChallengeDescription;

        string newChallengeText;

        void Start()
        {
            // Replaces the serialized reference with the Animation component on this same object.
            animation = GetComponent<Animation>();
        }

        void Update()
        {
            if(disableOnAnimationComplete)
            {
                if(!animation.isPlaying)
                {
                    gameObject.SetActive(false);
                    disableOnAnimationComplete = false;
                }
            }

            // Example: if SetChallenge arrives mid-animation, the old description stays on screen
            // until the animation ends.
            if(newChallengeText != challengeDescription.text)
            {
                if(!animation.isPlaying)
                {
                    challengeDescription.text = newChallengeText;
                }
            }
        }

        /// <summary>
        /// Enabling happens at once; disabling is left to Update.
        /// </summary>
        public override void ToggleEnabled(bool value)
        {
            if(!value)
            {
                disableOnAnimationComplete = true;
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        public override void ToggleSkipButton(bool value)
        {

        }

        public override void SetProgress(int challengeProgress, int challengeTarget, bool instant)
        {

        }

        public override void SetChallenge(string challengeText, int challengeNumber)
        {
            newChallengeText = challengeText;
            newChallengeDescription.text = challengeText;
        }

        public override void ShowInGameChallengeComplete()
        {

        }

        public override void ShowChallengeComplete()
        {
            
        }

        public override void ShowAllChallengesComplete()
        {
            
        }
    }
}
