/*
 * Decides what follows a game end. After a completed challenge it unlocks a random character when
 * one can be unlocked. Otherwise it opens the main menu in endless mode or the level select menu,
 * and then it reports back through NotifyCallback.
 */
using UnityEngine;
using Alrenix.Framework.Utility;
using Alrenix.Framework.Events;
using Alrenix.StackJump.UI;
using Alrenix.Module.Character;

namespace Alrenix.StackJump.Gameplay{
	public class CharacterUnlockStarter:MonoBehaviour
	{
		bool OpenPrompt;
		void Start()
		{
			GameEventManager.Instance.Subscribe("OnChallengeCompleted", EnablePrompt);
			GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", OpenEndScreen,2);
		}

		void EnablePrompt(object sender,GameEventArgs args)
		{
			OpenPrompt = true;
		}

		void OpenEndScreen(object sender, GameEventArgs args)
		{
			// The flag stays set when no character can be unlocked, so it carries over to a later
			// game end.
			if (OpenPrompt && 
				Singleton<CharacterManager>.Instance.CanUnlockRandomCharacter())
			{
				OpenPrompt = false;
				Singleton<CharacterManager>.Instance.UnlockRandomCharacter();
			}
			else
			{
				if (GameManager.instance.isEndless())
				{
					MainMenu.instance.Open();
				}
				else
				{
					LevelSelectMenu.instance.OpenMenu();
				}
			}
			GameEventManager.Instance.NotifyCallback("OnGameEnd", args);
		}
	}
}
