/*
 * A ScriptableObject holding one challenge set: the ordered challenges, rewards by challenge
 * number, objective-to-event names, named conditions, the completion-check event, skip pricing and
 * progress-screen options. The lookups scan their arrays linearly by name. A missing objective
 * logs a warning and returns null instead of throwing.
 */
using System;
using System.Collections.Generic;
using Alrenix.Framework.Inventory.Price;
using Alrenix.Framework.Rewards;
using UnityEngine;

namespace Alrenix.Module.Challenge
{
	[CreateAssetMenu( fileName = "ChallengeSettings1", menuName = "Alrenix Template/Challenge Settings" )]
	public class ChallengeSettings : ScriptableObject
	{
		[Serializable]
		public class ChallengeObjective
		{
			public string objective;
			public string eventName;
		}

		[Header( "Challenges" )]
		public List<ChallengeData> challenges;
		public Reward[] rewards;

		[Header( "Events" )]
		public ChallengeObjective[] objectives;
		public ChallengeCondition[] conditions;
		public string completionCheckEvent;

		[Header( "Skip" )]
		public bool EnableSkipChallenge;
		public int MinimumChallengeNumber;
		public int AmountOfTimesChallengeTries;
		public int InARowChallengeTries;
		public int OtherChallengeTries;
		public PriceItem ChallengePriceSettings;

		[Header( "Progress" )]
		public bool IncludeInProgress;
		public int ProgressSortPriority;

		/// <summary>
		/// The reward of challenge number n (1-based); the last reward serves every later challenge.
		/// </summary>
		public Reward GetReward( int challengeNumber )
		{
			if( rewards == null || rewards.Length == 0 )
				return null;
			// With three rewards, challenge 1 gets rewards[0] and challenge 5 clamps to
			// rewards[2]. A challenge number of 0 or below clamps to rewards[0].
			return rewards[Mathf.Clamp( challengeNumber - 1, 0, rewards.Length - 1 )];
		}

		public string GetChallengeObjectiveEvent( string objective )
		{
			for( int i = 0; i < objectives.Length; i++ )
			{
				if( objectives[i].objective == objective )
					return objectives[i].eventName;
			}
			Debug.LogWarning( "No event for challenge objective " + objective );
			// ChallengeEventFactory.CreateEvent skips a null name, so an objective without an
			// event gets no handler there.
			return null;
		}

		/// <summary>
		/// The condition with that name, or one of type None when there is none.
		/// </summary>
		public ChallengeCondition GetChallengeCondition( string condition )
		{
			for( int i = 0; i < conditions.Length; i++ )
			{
				if( conditions[i].name == condition )
					return conditions[i];
			}
			// A new object is built on every call. Its event names are null and its enum field
			// defaults to None.
			return new ChallengeCondition();
		}

		public string GetCompletionCheckEvent()
		{
			return completionCheckEvent;
		}

		public ChallengeData GetChallengeData( int index )
		{
			// There is no bounds check: an index outside 0..Count-1 throws
			// ArgumentOutOfRangeException.
			return challenges[index];
		}

		public int GetChallengesAmount()
		{
			return challenges.Count;
		}

		/// <summary>
		/// The number of challenges in all: every iteration of every challenge.
		/// </summary>
		public int GetMaxChallengeAmount()
		{
			int total = 0;
			for( int i = 0; i < challenges.Count; i++ )
				total += challenges[i].GetValueIterationCount();
			return total;
		}
	}
}
