/*
 * Event names shared through GameEventManager by the challenge controller, its model handlers and
 * its views. onChallengeCompletedProgress matches the Challenge event that HandleCompletionEvent
 * raises after each completion.
 */
namespace Alrenix.Module.Challenge
{
  public class ChallengeEvents{

  public const string onChallengeCreatedEvent = "OnChallengeCreatedEvent";  
  public const string onProgressChangedEvent = "OnProgressChangedEvent";  
  public const string onInGameChallengeCompleteEvent = "OnInGameChallengeCompleteEvent";
  public const string onChallengeCompleteEvent = "OnChallengeCompleted";
  public const string onCompletionCheckEvent = "OnCompletionCheckEvent";
  public const string onHandleSkipEvent = "OnHandleSkipEvent";
  public const string onChallengeCompletedProgress = "Challenge";

}
}
