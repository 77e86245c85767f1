/*
 * Names the event queued when a challenge reward is granted.
 */
namespace Alrenix.Module.Challenge
{
  public class ChallengeEvent
  {
    public const string OnChallengeRewardEarned = "ChallengeRewardEarned";
  }
}
