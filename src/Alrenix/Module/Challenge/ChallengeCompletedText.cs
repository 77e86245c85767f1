/*
 * Fills the challenge-completed panel each time it becomes active. It sets the two heading terms,
 * copies the text of the previous and current challenge models from ChallengeManager's controller
 * into the Text components behind the Localize targets, and shows the reward as a plus-prefixed
 * number. On disable it sets the reward's parent scale back to one.
 */
using I2.Loc;
using Alrenix.Framework;
using Alrenix.Framework.Progress;
using Alrenix.Framework.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Module.Challenge
{
	public class ChallengeCompletedText : MonoBehaviour
	{
		public Localize completedChallengeText;
		public Localize descriptionCompletedText;
		public Localize newChallengeText;
		public Localize descriptionNewText;
		public Text textReward;

		void OnEnable()
		{
			int challengeNumber = Singleton<ChallengeManager>.Instance.GetChallengeNumber();

			completedChallengeText.SetTerm (ScriptLocalization.challenge_completed);
			newChallengeText.SetTerm (ScriptLocalization.challenge_new);

			ChallengeModel completedModel = Singleton<ChallengeManager>.Instance.challengeController.GetPreviousModel () as ChallengeModel;
			if( completedModel != null )
			{
				(descriptionCompletedText.mTarget as Text).text = completedModel.GetText();
			}

			ChallengeModel newChallengeModel = Singleton<ChallengeManager>.Instance.challengeController.GetCurrentModel () as ChallengeModel;
			if( newChallengeModel != null )
			{
				(descriptionNewText.mTarget as Text).text = newChallengeModel.GetText();
			}




			// For a reward value of 25 this shows "+25".
			textReward.text = string.Format( "+{0}" , Singleton<ChallengeManager>.Instance.challengeRewardValue );
		}


		void OnDisable()
		{
			textReward.transform.parent.localScale = Vector3.one;
		}
	}
}
