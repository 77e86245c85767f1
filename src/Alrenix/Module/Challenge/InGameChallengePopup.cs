/*
 * Shows an in-game banner when a challenge is completed during a started game. It activates the
 * first child, plays a sound and a success vibration, and runs the move-in animation. After that
 * animation's length, DelaySecond starts the move-out animation, and DelayDisable hides the child
 * disableAfterTime seconds later. ToggleEnabled activates at once but defers deactivation to the
 * next Update; the other view calls do nothing. The object destroys itself when challenges are
 * disabled.
 */
using Alrenix.Framework;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.Hands;

namespace Alrenix.Module.Challenge
{
	public class InGameChallengePopup : ChallengeView
	{
		public AlrenixAnimator moveInAnimation;
		public AlrenixAnimator moveOutAnimation;
		bool disableOnAnimationComplete = false;
		public override void ToggleEnabled(bool value)
		{
			if (!value) {
				disableOnAnimationComplete = true;
			} else {
				this.gameObject.SetActive (true);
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
		}


		public override void ShowInGameChallengeComplete()
		{
			if (!GameManager.instance.gameStarted) {
				return;
			}

			transform.GetChild(0).gameObject.SetActive(true);
			AudioController.Play("ChallengeCompletedTop");
			Framework.Utility.Singleton<VibrationManager>.Instance.Vibrate (VibrationManager.VibrationType.Success);
			if (moveInAnimation != null) {
				moveInAnimation.DOAnimate (true, false, 0, false);
				Invoke ("DelaySecond", moveInAnimation.TotalDuration (true));
			}	
		}
		/// <summary>
		/// Counted from the start of the move-out animation; without a move-out animation the child
		/// stays shown.
		/// </summary>
		public float disableAfterTime = 7.5f;
		void DelaySecond()
		{
			if (moveOutAnimation != null) {
				moveOutAnimation.DOAnimate (true, false, 0, false);
				Invoke ("DelayDisable", disableAfterTime);
			}	
		}
		void DelayDisable()
		{
			transform.GetChild(0).gameObject.SetActive(false);
		}
		public override void ShowChallengeComplete()
		{
		}


		public override void ShowAllChallengesComplete()
		{
		}
		void Start()
		{
			if( !GameManager.instance.challengesEnabled )
			{
				Destroy( this.gameObject );
				return;
			}
		}
		void Update()
		{
			if (disableOnAnimationComplete) {
				this.gameObject.SetActive (false);
				disableOnAnimationComplete = false;
			}
		}
	}
}
