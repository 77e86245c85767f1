/*
 * The contract between a running challenge and its event handlers. Handlers push progress and
 * condition changes through it, and views read progress, targets and the X, Y, Z values from it.
 */
using UnityEngine;

namespace Alrenix.Module.Challenge
{
	public interface IChallengeModel
	{
		void StartChallenge();
		void UpdateProgress( int amount );

		void SetDefaultProgressAllowed( bool value );
		void ToggleProgressAllowed( bool value );
		void SetDefaultConditionValue( bool value );
		void SetConditionReached( bool value );
		void CompletionCheck();

		ChallengeData GetChallengeData();
		int GetChallengeIndex();
		int GetChallengeIteration();
		int GetChallengeNumber();

		int GetProgress();
		int GetTarget();
		int GetSecondaryProgress();
		int GetSecondaryTarget();

		Vector3 GetXYZValues();
	}
}
