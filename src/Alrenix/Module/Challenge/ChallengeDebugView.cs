/*
 * Implements ChallengeView by writing each call to the Unity console instead of drawing UI. Only
 * ToggleEnabled has a visible effect, activating or deactivating the GameObject. For example,
 * SetProgress(3, 10, false) logs "Progress: 3 out of 10" and ignores the instant flag.
 */
using UnityEngine;

namespace Alrenix.Module.Challenge
{
	public class ChallengeDebugView : ChallengeView
	{
		public override void ToggleEnabled( bool value )
		{
			this.gameObject.SetActive( value );
		}


		public override void ToggleSkipButton( bool value )
		{
			Debug.Log( "Skip available: " + value );
		}


		public override void SetProgress( int challengeProgress , int challengeTarget , bool instant )
		{
			Debug.Log( "Progress: " + challengeProgress + " out of " + challengeTarget );
		}


		public override void SetChallenge( string challengeText , int challengeNumber )
		{
			Debug.Log( "Challenge " + challengeNumber + " : " + challengeText );
		}


		public override void ShowInGameChallengeComplete()
		{
			Debug.Log( "Challenge Complete (In-Game)" );
		}


		public override void ShowChallengeComplete()
		{
			Debug.Log( "Challenge Complete (End Run)" );
		}


		public override void ShowAllChallengesComplete()
		{
			Debug.Log( "All Challenges Complete" );
		}
	}
}
