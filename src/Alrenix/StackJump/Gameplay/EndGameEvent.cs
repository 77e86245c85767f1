/*
 * Handles the game end. In endless mode it opens the main menu if it is closed and asks the RateUs
 * singleton for a rating prompt. Otherwise it exits the level through the level select menu. In
 * both cases it reports back through NotifyCallback.
 */
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.RateUs;
using Alrenix.StackJump.UI;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{

    /// <summary>
    /// Classe contenete invocazioni che avvengono alla fine del giocco
    /// </summary>
    public class EndGameEvent : MonoBehaviour
    {



        private void Start()
        {
            GameEventManager.Instance.SubscribeWithPriority("OnGameEnd", OpenEndScreen, 2);
        }

        private void OpenEndScreen(object sender, GameEventArgs args)
        {
            if (GameManager.instance.isEndless())
            {
                if (!MainMenu.instance.isOpen)
                {
                    MainMenu.instance.Open();
                }

                // RateUs is optional: without an instance, only a warning is logged.
                if (RateUs.RateUs.instance)
                    RateUs.RateUs.instance.OnRateRequest();
                else
                    Debug.LogWarning("Tried to call RateUs, but no instance of RateUs exists!");
            }
            else
            {
                LevelSelectMenu.instance.OnLevelExit();
            }
            GameEventManager.Instance.NotifyCallback("OnGameEnd", args);

        }

		

    }


}
