/*
 * Holds revive settings as an editor-created asset: the video offer switch, the revive countdown,
 * and score and challenge thresholds for offering a revive.
 */
using UnityEngine;

namespace Alrenix.Module.Revive
{
	[CreateAssetMenu(fileName = "Revive1", menuName = "Alrenix Template/Revive")]
	public class ReviveData : ScriptableObject
	{
		[Header("General Settings")]
		[SerializeField] public bool OfferVideoForRevive;
		[SerializeField] public float ReviveTimer;

		[Header("Highscore Revive")]
		[SerializeField] public bool EnableHighscoreRevive;
		[SerializeField] public int MinimumHighscore;
		[SerializeField] public float PercentFromHighscore;

		[Header("Challenge Revive")]
		[SerializeField] public bool EnableChallengeRevive;
		[SerializeField] public int MinimumChallenge;
		[SerializeField] public float PercentFromXValueChallenge;
		[SerializeField] public float PercentFromZValueChallenge;
	}
}
