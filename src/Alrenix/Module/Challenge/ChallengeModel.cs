/*
 * Tracks one challenge from X, Y and Z values that ChallengeData derives from the iteration and a
 * dynamic value. When Z is above 1, per-run secondary progress is tested against X and Y, and each
 * qualifying run adds one toward a primary target of Z; otherwise primary progress is tested
 * against X directly. UpdateProgress feeds gameplay amounts in. CompletionCheck settles each run:
 * it keeps or resets progress, sends OnChallengeCompleted or progress events, and restores the
 * default condition and progress-allowed flags.
 */
using Alrenix.Framework.Progress;
using Alrenix.Framework.Saving;
using UnityEngine;

namespace Alrenix.Module.Challenge
{
	public class ChallengeModel : IChallengeModel
	{
		private ChallengeData challengeData;
		private int challengeIndex;
		private int challengeIteration;
		private int challengeNumber;
		private int dynamicValue;

		private int primaryTarget;
		private int secondaryTarget;

		private string challengeText;
		private int valueX;
		private int valueY;
		private int valueZ;

		private bool defaultConditionValue;
		private bool defaultProgressAllowed;

		private int primaryProgressValue;
		private int secondaryProgressValue;

		private bool primaryProgressAllowed;
		private bool secondaryProgressAllowed;

		private bool primaryTargetReached;
		private bool secondaryTargetReached;
		private bool conditionalTargetReached;

		private bool challengeCompleted;
		private static bool firstTime=true;

		public ChallengeModel( ChallengeData challengeData , int index, int challengeNumber, int iteration, int progressValue, int dynamicValue )
		{
			// firstTime is static, so only the first model built in the process replaces the
			// dynamicValue argument with the saved one, and only when a save exists. Every later
			// model writes its own argument to the save instead, so the stored value is the one
			// passed to the most recent construction.
			if (firstTime) { 
				firstTime = false;

				if (SaveManager.Exists ("MGTChallengeDynamic")) { 
					dynamicValue = SaveManager.Load<int> ("MGTChallengeDynamic");	
				}
				Debug.Log ("CHALLENGE-DYNAMIC: LOADED dynamicValue " + dynamicValue);
			} else {
				SaveManager.Save (dynamicValue, "MGTChallengeDynamic");
				Debug.Log ("CHALLENGE-DYNAMIC: SAVED dynamicValue " + dynamicValue);
			}
			this.challengeData = challengeData;
			this.dynamicValue = dynamicValue;
			this.challengeIndex = index;
			this.challengeNumber = challengeNumber;
			this.challengeIteration = iteration;

			Debug.Log ("CHALLENGE-DYNAMIC: Initializing challenge with number " + challengeNumber + ", dynamicValue " + dynamicValue + ", iteration " + iteration);

			if (this.challengeData != null) {
				this.valueX = this.challengeData.GetValueX (iteration, dynamicValue);
				this.valueY = this.challengeData.GetValueY (iteration, valueX);
				this.valueZ = this.challengeData.GetValueZ (iteration);

				Debug.Log ("CHALLENGE-DYNAMIC: DynamicValue " + dynamicValue + " result: X=" + valueX + "; Y=" + valueY+ "; Z=" + valueZ);
				this.challengeText = this.challengeData.GetFilteredChallengeText(valueX,valueY,valueZ);
			}

			this.primaryProgressValue = progressValue;
			this.secondaryProgressValue = 0;

			this.defaultConditionValue = true;
			this.defaultProgressAllowed = true;

			this.primaryProgressAllowed = true;
			this.secondaryProgressAllowed = true;

			this.primaryTargetReached = false;
			this.secondaryTargetReached = false;
			// Starts true, so unless SetConditionReached(false) is called, only the primary target
			// decides completion.
			this.conditionalTargetReached = true;

			// Above 1, Z is the count of qualifying runs and X is the per-run goal: X=9, Z=3 gives
			// primaryTarget 3 and secondaryTarget 9. Otherwise the target is X and secondaryTarget
			// stays 0.
			if( valueZ > 1 )
			{
				this.primaryTarget = valueZ;
				this.secondaryTarget = valueX;
			}
			else
			{
				this.primaryTarget = valueX;
			}
		}


		public void StartChallenge()
		{
			Framework.Events.GameEventManager.Instance.Notify( "OnChallengeCreatedEvent" , new Framework.Events.GameEventArgs( challengeIndex , challengeIteration, dynamicValue, primaryProgressValue , challengeNumber , challengeText ) );

			Framework.Events.GameEventManager.Instance.Notify( "OnProgressChangedEvent" , new Framework.Events.GameEventArgs( primaryProgressValue , primaryTarget , true ) );

			SetConditionReached(defaultConditionValue);
			ToggleProgressAllowed(defaultProgressAllowed);
		}


		public void UpdateProgress( int amount )
		{
			// The mode chosen in the constructor decides which counter receives gameplay amounts;
			// only the primary path sends a progress event.
			if( valueZ > 1 )
				IncreaseSecondaryProgress( amount );
			else
				IncreasePrimaryProgress( amount );
		}


		private void IncreasePrimaryProgress( int amount )
		{
			if( primaryProgressAllowed )
			{
				primaryProgressValue += amount;

				CheckProgress( primaryProgressValue , ref primaryTargetReached , true );

				Framework.Events.GameEventManager.Instance.Notify( "OnProgressChangedEvent" , new Framework.Events.GameEventArgs( primaryProgressValue , primaryTarget , false ) );
			}
		}


		private void IncreaseSecondaryProgress( int amount )
		{
			if( secondaryProgressAllowed )
			{
				secondaryProgressValue += amount;

				CheckProgress( secondaryProgressValue , ref secondaryTargetReached , false );
			}
		}


		/// <summary>
		/// The first matching rule sets the flag passed by ref, so one routine serves both
		/// counters; when no rule matches, the flag keeps its value.
		/// </summary>
		private void CheckProgress( int progressValue , ref bool targetReached , bool isPrimary )
		{
			//===========================================================================
			// Exact remaining value e.g. "Collect 9 more coins"
			//===========================================================================
			if( isPrimary && valueZ > 1 )
			{
				// Here the primary counter counts qualifying runs; with Z=3 the target is reached
				// at 3.
				if( progressValue >= valueZ )
					targetReached = true;
			}

			//===========================================================================
			// Exact cumulative value e.g. "Walk 9 metres"
			//===========================================================================
			else if( !isPrimary && valueZ > 1 && primaryProgressValue < valueZ - 1 )
			{
				// Applies only while primary is at least two short of Z; nearer the end, secondary
				// checks fall through to the rules below. A value passes from X upward and is
				// capped at Y only when Y exceeds X: with X=5 and Y=10, 7 passes but 12 does not.
				if( progressValue >= valueX && ( valueY <= valueX || progressValue <= valueY ) )
					targetReached = true;
				else
					targetReached = false;
			}

			//===========================================================================
			// Amount in a single goal e.g. "Collect between 5 and 10 in a single run"
			//===========================================================================
			else if( valueY >= 1 )
			{
				// Both bounds are inclusive, so X=5, Y=10 accepts 5 and 10; a later value outside
				// the range clears the flag again.
				if( progressValue >= valueX && progressValue <= valueY )
				{
					targetReached = true;
				}
				else
				{
					targetReached = false;
				}
			}

			//===========================================================================
			// Amount in a single goal e.g. "Jump 5 times in one go"
			//===========================================================================
			else if( challengeData.IsExactValue() )
			{
				// Overshooting clears the flag: with X=5, a progress of 6 counts as not reached.
				if( progressValue == valueX )
				{
					targetReached = true;
				}
				else
				{
					targetReached = false;
				}
			}

			//===========================================================================
			// Back to old ways e.g. "Hit 459 targets in total"
			//===========================================================================
			else if( progressValue >= valueX )
			{
				// The in-game event fires only on the first crossing. The flag is never cleared
				// here, so dropping below X later leaves it set.
				if( !targetReached )
				{
					Framework.Events.GameEventManager.Instance.Notify( "OnInGameChallengeCompleteEvent" , new Framework.Events.GameEventArgs() );
				}
				targetReached = true;
			}
		}


		/// <summary>
		/// Settles a run: adjusts primary progress for the challenge's mode, reports completion or
		/// progress, then clears per-run secondary state and restores the default flags.
		/// </summary>
		private void DoCompletionCheck()
		{
			if( Framework.Utility.Singleton<ChallengeManager>.Instance.AllChallengesComplete() )
				return;

			// Stays 0 unless progress is wiped in a way whose lost amount is reported, negated, in
			// the progress event below.
			int initialProgressValue = 0;

			if( valueZ >= 1 )
			{
				if( valueZ == 1 && ( !primaryTargetReached || !conditionalTargetReached ) )
				{
					primaryProgressValue = 0;
				}
				else if( valueZ > 1 && conditionalTargetReached && secondaryTargetReached )
				{
					// A qualifying run adds one run; this can send its own progress event and can
					// set primaryTargetReached once the count reaches Z.
					IncreasePrimaryProgress( 1 );
				}
				else if( challengeData.IsInARow() )
				{
					initialProgressValue = primaryProgressValue;
					primaryProgressValue = 0;
				}
			}
			else
			{
				if ( challengeData.IsExactValue() )
				{
					if( !primaryTargetReached || !conditionalTargetReached )
						primaryProgressValue = 0;
				}
				else if ( challengeData.InOneRun() )
				{
					if( !primaryTargetReached || !conditionalTargetReached )
					{
						initialProgressValue = primaryProgressValue;
						primaryProgressValue = 0;
					}
				}
				else
				{
					if( valueY >= 1 )
					{
						if( !conditionalTargetReached || !primaryTargetReached )
						{
							primaryProgressValue = 0;
						}
					}
					else
					{
						// Cumulative totals carry over between runs and are lost only when the
						// condition failed.
						if( !conditionalTargetReached )
							primaryProgressValue = 0;
					}
				}
			}


			if( primaryTargetReached && conditionalTargetReached )
			{
				Framework.Events.GameEventManager.Instance.Notify( "OnChallengeCompleted" , new Framework.Events.GameEventArgs( challengeNumber , challengeIndex , challengeIteration , challengeNumber ) );
			}
			else
			{
				// For example, an in-one-run challenge that ends a run at 40 without reaching its
				// target sends -40 here, then 0 in the completion-check event.
				Framework.Events.GameEventManager.Instance.Notify( "OnProgressChangedEvent" , new Framework.Events.GameEventArgs( initialProgressValue == 0 ? primaryProgressValue : -initialProgressValue , primaryTarget , false ) );
				Framework.Events.GameEventManager.Instance.Notify( "OnCompletionCheckEvent" , new Framework.Events.GameEventArgs( challengeIndex , challengeIteration , dynamicValue , primaryProgressValue , challengeNumber ) );
			}

			secondaryProgressValue = 0;
			secondaryTargetReached = false;

			SetConditionReached(defaultConditionValue);
			ToggleProgressAllowed(defaultProgressAllowed);
		}

		public void SetDefaultProgressAllowed( bool value )
		{
			defaultProgressAllowed = value;
		}


		public void ToggleProgressAllowed( bool value )
		{
			if( valueZ > 1 )
				this.secondaryProgressAllowed = value;
			else
				this.primaryProgressAllowed = value;
		}

		public void SetDefaultConditionValue( bool value )
		{
			defaultConditionValue = value;
		}

		public void SetConditionReached( bool value )
		{
			conditionalTargetReached = value;
		}


		public void CompletionCheck()
		{
			DoCompletionCheck();
		}


		public ChallengeData GetChallengeData()
		{
			return challengeData;
		}


		public int GetChallengeIndex()
		{
			return challengeIndex;
		}


		public int GetChallengeIteration()
		{
			return challengeIteration;
		}


		public int GetChallengeNumber()
		{
			return challengeNumber;
		}


		public int GetProgress()
		{
			return primaryProgressValue;
		}


		public int GetTarget()
		{
			return primaryTarget;
		}


		public int GetSecondaryProgress()
		{
			return secondaryProgressValue;
		}


		public int GetSecondaryTarget()
		{
			return secondaryTarget;
		}


		public bool GetTargetsReached()
		{
			return primaryTargetReached && conditionalTargetReached;
		}


		/// <summary>
		/// Reports near completion. With Z above 0, Z=10, progress 9 and zCompletion 0.9 give 0.9,
		/// which is true unless this run's secondary target was reached. Otherwise, X=200, progress
		/// 150 and xCompletion 0.7 give 0.75, which is true. A ratio of 1 or more returns false.
		/// </summary>
		public bool GetPartialCompletion( float xCompletion , float zCompletion )
		{
			if( valueZ > 0 )	// ignore out X threshold if we're after a Z amount (eg 90% complete on dist within one run)
			{
				float progressPerc = (float)primaryProgressValue / (float)valueZ;
				return progressPerc >= zCompletion && progressPerc < 1 && !secondaryTargetReached;
			}
			else
			{
				float progressPerc = (float)primaryProgressValue / (float)valueX;
				return progressPerc >= xCompletion && progressPerc < 1;
			}
		}


		public bool PrimaryTargetAchieved()
		{
			return primaryTargetReached;
		}


		public bool ConditionalTargetReached()
		{
			return conditionalTargetReached;
		}


		public Vector3 GetXYZValues()
		{
			return new Vector3( valueX , valueY , valueZ );
		}


		public string GetText()
		{
			return challengeText;
		}

	}
}
