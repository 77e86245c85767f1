/*
 * Reports challenge progress to the progress framework as the current challenge number over the
 * total from ChallengeManager, for example 4 of 20. OnStart enables it only when challenges are on
 * and the settings include it, and it copies the sort priority from those settings.
 */
using Alrenix.Framework.Progress;
using Alrenix.Framework.Utility;

namespace Alrenix.Module.Challenge
{
	public class ChallengeProgress : ProgressItem
	{
		public override string GetName { get { return GetProgressName(); } }
		public static string GetProgressName()
		{
			return "Challenge";
		}

		protected override void OnStart()
		{
			Enabled = Alrenix.StackJump.Gameplay.GameManager.instance.challengesEnabled && Singleton<ChallengeManager>.Instance.challengeSettings.IncludeInProgress;
			SortPriority = Singleton<ChallengeManager>.Instance.challengeSettings.ProgressSortPriority;
		}


		protected override ProgressFraction GetProgress()
		{
			int challengeNumber = Singleton<ChallengeManager>.Instance.GetChallengeNumber();
			int challengeTotal = Singleton<ChallengeManager>.Instance.GetChallengeTotal();

			return new ProgressFraction( challengeNumber , challengeTotal );
		}
	}
}
