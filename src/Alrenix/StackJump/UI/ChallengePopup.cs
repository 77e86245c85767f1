/*
 * Shows a popup explaining how to unlock a locked character, with its hidden preview and progress,
 * and closes it by playing animations backwards. It registers with BackButton so Escape presses
 * the close button while that button is visible.
 */
using System;
using Alrenix.Framework.Events;
using Alrenix.Framework.Stats;
using Alrenix.Framework.Utility;
using Alrenix.Module.Character;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.StackJump.UI
{
	public class ChallengePopup : MonoBehaviour 
	{
		public static ChallengePopup instance;

		public Transform holder;
		public DOTweenAnimation[] animations;
		public DOTweenAnimation[] backAnimations;
		public Image previewImage;
		public I2.Loc.Localize requirementText;
        public Text currValueText;

        public Button closeButton;
        
		private void Awake()
		{
			instance = this;
            SingletonClass<GameEventManager>.Instance.Subscribe(BackButton.OnBackButton, OnAndroidBackButton);
        }
		
        void OnAndroidBackButton(object sender, GameEventArgs args)
        {
            // Priority 2 is registered only while the close button is active in the hierarchy, so
            // a hidden popup takes no part in the back-button choice.
            if(closeButton.gameObject.activeInHierarchy)
                BackButton.SetPriority(2, OnAndroidBackButtonConfirmed);
        }
        void OnAndroidBackButtonConfirmed(object sender, GameEventArgs args)
        {
            closeButton.onClick.Invoke();
        }
		
		public void OpenPrompt(CharacterItem item)
		{
			holder.gameObject.SetActive(true);
			foreach (var a in animations)
			{
				a.DORestart(false);
			}
			previewImage.sprite = item.GetPreviewLockedImage();
			previewImage.color = item.CharacterSettings.HiddenCharacterColor;
			item.SetUnlockDescription1(ref requirementText);

			// Progress such as "3/10" is shown only for statistic requirements other than
			// TopScore; otherwise the text is cleared.
			if (item.UnlockRequirement && item.Statistic != "TopScore")
				currValueText.text = Singleton<StatManager>.Instance.GetStatValue(item.Statistic).GetValue<int>() + "/" +
				                     item.Value;
            else
                currValueText.text = string.Empty;

		}

		public void ClosePrompt()
		{
			float delay = 0;
			foreach (var a in backAnimations)
			{
				// Hiding waits for the longest backward animation before DoClose deactivates the
				// holder.
				delay = Mathf.Max(a.duration,delay);
				a.DOPlayBackwards();
			}

			Invoke("DoClose", delay);
		}

		void DoClose()
		{
			holder.gameObject.SetActive(false);
		}

	}
}
