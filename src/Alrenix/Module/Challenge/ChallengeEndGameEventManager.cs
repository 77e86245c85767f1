/*
 * Holds back the end-of-game flow after a challenge is completed, so a completion screen can show
 * first. Start subscribes three handlers, or destroys the object when challenges are off.
 * OnChallengeCompleted arms a flag, and OnGameEnd (subscribed with priority 1) then shows
 * endScreen and stores the event args. challengeCompletedAnimationFinish hides the screen, opens
 * the main menu and sends OnGameEnd again with the stored args.
 */
using Alrenix.Framework.Events;
using Alrenix.StackJump.Gameplay;
using Alrenix.StackJump.RateUs;
using Alrenix.StackJump.UI;
using UnityEngine;

namespace Alrenix.Module.Challenge
{
	public class ChallengeEndGameEventManager : MonoBehaviour {

		public GameObject endScreen;
		private bool OpenPrompt = false;
		private GameEventArgs endArgs;
		void Start()
		{
			if( !GameManager.instance.challengesEnabled )
			{
				Destroy( this.gameObject );
				return;
			}

			GameEventManager.Instance.Subscribe( "OnChallengeCompleted" , EnablePrompt);
			GameEventManager.Instance.SubscribeWithPriority( "OnGameEnd" , OpenEndScreen , 1 );
			GameEventManager.Instance.Subscribe( "challengeCompletedAnimationFinish" , CloseEndScreen );
		}

		void EnablePrompt(object sender, GameEventArgs args)
		{
			OpenPrompt = true;
		}
		void OpenEndScreen( object sender , GameEventArgs args )
		{
			if( GameManager.instance.isEndless() )
			{
				if (OpenPrompt) {
					endArgs = args;
					endScreen.SetActive (true);
					// Cleared here so that a later game end with no new completion goes straight
					// to the menu.
					OpenPrompt = false;
				} else {
					if (!MainMenu.instance.isOpen) {
						MainMenu.instance.Open ();
					}
					if (RateUs.instance) {
						RateUs.instance.OnRateRequest ();
					} else {
						Debug.LogWarning ("Tried to call RateUs, but no instance of RateUs exists!");
					}
				}
			}
			else
			{
				LevelSelectMenu.instance.OnLevelExit();
			}
		}


		void CloseEndScreen( object sender , GameEventArgs args )
		{
			endScreen.SetActive( false );

			if( !MainMenu.instance.isOpen )
			{
				MainMenu.instance.Open();
			}
			GameEventManager.Instance.NotifyCallback( "OnGameEnd" , endArgs );
		}
	}
}
