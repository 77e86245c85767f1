/*
 * Settings screen that shows the SFX and music mixer settings on two toggles and forwards toggle
 * changes to them. It also opens the store page for this app's bundle identifier and the social
 * media links.
 */
using UnityEngine;
using System.Collections;
using Alrenix.Framework.Interface;
using Alrenix.Framework.Stats;
using UnityEngine.UI;
using UnityEngine.Audio;
using UI;

using Alrenix.Framework.Utility;

namespace Alrenix.Framework.Menu{
	public class MenuSettings : MenuScreenBase
	{
		public AudioMixerGroupSettings SFX_mixerGroupSettings;
		public AudioMixerGroupSettings Music_mixerGroupSettings;

		[Header("Sound Toggles")]
		public Toggle SFX_toggle;
		public Toggle Music_toggle;

		[Header("Social Media")]
		public string TwitterURL;
		public string TwitterPage;
		public string FacebookURL;
		public string FacebookPage;
		private bool hasLeftApp;


		void Start ()
		{
			DoStart();
			// The toggles take their starting state from the mixer settings, so the UI matches
			// them when the screen starts.
			SFX_toggle.isOn = SFX_mixerGroupSettings.isOn;
			Music_toggle.isOn = Music_mixerGroupSettings.isOn;
		}

		public void OnButtonPressedSound(bool value)
		{
			SFX_mixerGroupSettings.ValueChanged (value);
		}

		public void OnButtonPressedMusic(bool value)
		{
			Music_mixerGroupSettings.ValueChanged (value);
		}

		public void OnButtonPressedRateUs()
		{
			NPBinding.Utility.OpenStoreLink( NPBinding.Utility.GetBundleIdentifier());
		}

		public void OnButtonPressedLikeUs()
		{
			StartCoroutine (OpenFacebookPage ());
		}

		IEnumerator OpenFacebookPage()
		{
			Application.OpenURL (FacebookPage);
			yield return new WaitForSeconds (0.3f);
			Application.OpenURL (FacebookURL);
		}

		/// <summary>
		/// Opens the page link, then after one second opens the web link only if OnApplicationPause
		/// did not run in between. hasLeftApp is cleared only here, so a pause from any earlier
		/// moment also skips the web link once.
		/// </summary>
		IEnumerator OpenTwitterPage()
		{
			Application.OpenURL (TwitterPage);
			yield return new WaitForSeconds (1f);
			if (hasLeftApp) {
				hasLeftApp = false;
			}
			else{
				Application.OpenURL (TwitterURL);
			}
		}

		public void OnButtonPressedFollowUs()
		{
			StartCoroutine (OpenTwitterPage ());
		}

		public void OnButtonPressedRemoveAds()
		{
			CloseMenu ();
		}

		public void OnButtonPressedRestorePurchases()
		{
		}



		void FadeAudioMixerGroup(AudioMixerGroup group)
		{
		}


		void OnApplicationPause()
		{
			hasLeftApp = true;
		}
	}
}
