using System;

namespace Alrenix.Module.Challenge
{
	public enum ChallengeConditionType
	{
		None,
		During,
		Failure,
		Required
	}

	/// <summary>
	/// A run condition: During lets progress count only between the active and the expire event,
	/// Failure voids the run when its event happens, Required needs its event in the run.
	/// </summary>
	[Serializable]
	public class ChallengeCondition
	{
		public string name;
		public ChallengeConditionType conditionType;
		public string activeEvent;
		public string expireEvent;
		public string conditionEvent;

		public ChallengeConditionType GetConditionType()
		{
			return conditionType;
		}

		public string GetActiveEvent()
		{
			return activeEvent;
		}

		public string GetExpireEvent()
		{
			return expireEvent;
		}

		public string GetConditionEvent()
		{
			return conditionEvent;
		}
	}
}
