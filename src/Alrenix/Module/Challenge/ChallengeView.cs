/*
 * Abstract base for challenge displays. Subclasses implement the display calls. Two inspector-set
 * strings name the events that toggle the view and its skip button, and the two getters return
 * those names.
 */
using Alrenix.Framework.Events;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Module.Challenge
{
	public abstract class ChallengeView : MonoBehaviour
	{
		public abstract void ToggleEnabled( bool value );
		public abstract void ToggleSkipButton( bool value );
		public abstract void SetProgress( int challengeProgress , int challengeTarget , bool instant );
		public abstract void SetChallenge( string challengeText , int challengeNumber );
		public abstract void ShowInGameChallengeComplete();
		public abstract void ShowChallengeComplete();
		public abstract void ShowAllChallengesComplete();

		[SerializeField] private string viewEnabledToggleEvent;
		[SerializeField] private string skipButtonToggleEvent;


		public string GetViewEnabledEvent()
		{
			return viewEnabledToggleEvent;
		}


		public string GetSkipButtonEvent()
		{
			return skipButtonToggleEvent;
		}
	}
}
