/*
 * Open and Close switch the menu screen, keep isOpen in step and announce OnMenuOpened or
 * OnMenuClosed through GameEventManager for other listeners.
 */
using Alrenix.Framework.Events;
using Alrenix.StackJump.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
    // The game's front menu: its Play button starts an endless run and closes it.
    public class MainMenu : MonoBehaviour
    {
        public static MainMenu instance;

        public GameObject menuScreen;
        public Button playButton;
        public Toggle audioToggle;

        [HideInInspector]
        public bool isOpen;

        void Awake()
        {
            instance = this;
            isOpen = menuScreen.activeSelf;
            // Play is wired only when a button is assigned. It stays public, so other code can
            // still call it.
            if (playButton != null)
                playButton.onClick.AddListener(Play);
        }

        public void Play()
        {
            GameManager.instance.GameStart();
            Close();
        }

        public void Open()
        {
            menuScreen.SetActive(true);
            isOpen = true;
            GameEventManager.Instance.Notify("OnMenuOpened", new GameEventArgs());
        }

        public void Close()
        {
            menuScreen.SetActive(false);
            isOpen = false;
            GameEventManager.Instance.Notify("OnMenuClosed", new GameEventArgs());
        }
    }
}
