/*
 * Runs a timed revive prompt. On opening it reads the time limit and price from ReviveManager,
 * restarts the opening tweens and counts down in unscaled time, draining the fill of whichever
 * revive button is active. A timeout refuses the revive, while paying or a watched reward ad
 * accepts it. Each outcome raises a game event, asks ReviveManager to close the menu and clears
 * menuIsOpen. The countdown is frozen while an ad plays, and ad results arrive either as direct
 * callbacks or as subscribed events routed to the same handlers.
 */
#region
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Gameplay;
using Alrenix.Framework.Menu;
using Alrenix.Framework.Analytics;
using Ad = Alrenix.StackJump.Ads.Ad;
#endregion

namespace Alrenix.Module.Revive
{
	public class ReviveScreen : MenuScreenBase
	{
		/// <summary>
		/// Divisor for the button fill ratio; OnMenuOpen sets it to the full revive time.
		/// </summary>
		float maxTime = 1f;
		/// <summary>
		/// OnClickVideoButton ignores clicks until nonResponsiveTimer exceeds this many seconds
		/// after opening.
		/// </summary>
		public float nonResponsiveTime = .5f;
		
		
		void Start()
		{
			DoStart();
			GameEventManager.Instance.Subscribe("OnReviveAdWatched", OnAdWatched);
			GameEventManager.Instance.Subscribe("OnReviveAdClosedEarly", OnAdClosedEarly);
		}

		[SerializeField] GameObject VideoButton;
		[SerializeField] GameObject YesButton;
		public GameObject countdownAnimation;
		public Text YesButtonPrice;

		public override void CloseMenu()
		{
			Singleton<LoadingIndicatorController>.Instance.HideIndicator();

			GetComponent<CanvasGroup>().interactable = false;
			GetComponent<CanvasGroup>().blocksRaycasts = false;

			DOTween.PlayBackwards("OpenReviveScreen");

			// The screen-only tween is reversed and step 2 paused only when more than half a
			// second remains. After a timeout, time is 0, so only OpenReviveScreen plays back.
			if (time > .5f)
			{
				DOTween.Pause("OpenReviveScreenStep2");
				DOTween.PlayBackwards("OpenReviveScreenOnly");
			}

			// Delaying base.CloseMenu by 0.6 s lets the reversed tweens play before the base close
			// runs.
			Invoke("CloseLater", .6f);
		}



		/// <summary>
		/// Hides itself after GameManager's reviveResetTime through the scheduled
		/// DisableCountDownObject.
		/// </summary>
		void EnableCountDownObject()
		{
			Invoke("DisableCountDownObject", GameManager.instance.reviveResetTime);
			countdownAnimation.SetActive(true);
			var all = countdownAnimation.GetComponentsInChildren<DOTweenAnimation>();
			foreach (var a in all)
				a.DOPlayForward();
		}

		void DisableCountDownObject()
		{
			// Rewinding before deactivating means the next EnableCountDownObject plays the tweens
			// from their start.
			var all = countdownAnimation.GetComponentsInChildren<DOTweenAnimation>();
			Debug.Log("DisableCountDownObject resseting animations:" + all.Length);
			foreach(var a in all)
				a.DORewind();
			countdownAnimation.SetActive(false);
		}

		void CloseLater()
		{
			base.CloseMenu();
		}

		#region On Enable

		protected override void OnMenuOpen()
		{
			base.OnMenuOpen();
			
			// Setting both to the revive time makes the button fill start at 1 and fall to 0.
			maxTime = time = ReviveManager.Instance.GetReviveTime();
			if (YesButtonPrice != null)
			{
				YesButtonPrice.text = ReviveManager.Instance.GetRevivePrice().ToString();
			}

			DOTween.Restart("OpenReviveScreen", true);
			DOTween.Restart("OpenReviveScreenOnly", true);

			AudioController.Play("secondChance");
			
			menuIsOpen = true;
			GetComponent<CanvasGroup>().interactable = true;
			GetComponent<CanvasGroup>().blocksRaycasts = true;

			// The click guard restarts on every opening.
			nonResponsiveTimer = 0;
			responsive = false;
		}

		#endregion

		float time;
		float nonResponsiveTimer;

		void Update()
		{
			if (menuIsOpen && waitingForAdToFinish == false)
			{
				// The guard timer uses scaled time but the countdown uses unscaled time, so with a
				// time scale of 0 the countdown still runs while the video button never becomes
				// responsive.
				nonResponsiveTimer += Time.deltaTime;
				if (nonResponsiveTimer > nonResponsiveTime)
					responsive = true;
				
				time -= Time.unscaledDeltaTime;
				if (time < 0f)
				{
					// OnClickRefuseRevive clears menuIsOpen, so the timeout path runs once per
					// opening.
					time = 0f;
					OnClickRefuseRevive();
				}

				if (VideoButton != null && VideoButton.activeInHierarchy)
				{
					// Fill is remaining over total time, e.g. 3 s left of 5 gives 0.6.
					VideoButton.GetComponentInChildren<Image>().fillAmount = time / maxTime;
				}

				if (YesButton != null && YesButton.activeInHierarchy)
				{
					YesButton.GetComponentInChildren<Image>().fillAmount = time / maxTime;
				}
				
			}
		}

		void OnDestroy()
		{
			//Unsubscribe on destroy
			GameEventManager.Instance.Unsubscribe("OnReviveAdWatched", OnAdWatched);
			GameEventManager.Instance.Unsubscribe("OnReviveAdClosedEarly", OnAdClosedEarly);
		}
		
		public void OnClickAcceptRevive()
		{
			Alrenix.Framework.Analytics.AnalyticsManager.ReviveActivated(ReviveManager.Instance.GetRevivePrice());
			GameEventManager.Instance.Notify("OnPayEvent", new GameEventArgs(ReviveManager.Instance.GetRevivePrice()));
			GameEventManager.Instance.Notify("OnReviveAccepted", new GameEventArgs());
			ReviveManager.Instance.DoCloseReviveMenu();
			menuIsOpen = false;
		}

		public void OnClickRefuseRevive()
		{
			GameEventManager.Instance.Notify("OnReviveRefused", new GameEventArgs());
			ReviveManager.Instance.DoCloseReviveMenu();
			menuIsOpen = false;
		}

		public Text StatusText;
		public Text StatusBarText;
		public Slider StatusSlider;


		public void OnClickVideoButton()
		{
			// Setting waitingForAdToFinish before the request stops repeat taps and freezes the
			// countdown in Update until an ad handler clears it.
			if (waitingForAdToFinish == false && responsive)
			{
				Singleton<LoadingIndicatorController>.Instance.ShowIndicator();
				Debug.Log("I wanna watch an ad! Sending request for video add.");
				waitingForAdToFinish = true;
				GameEventManager.Instance.Notify("OnReviveAdRequestEvent", new GameEventArgs());
				GameManager.instance.lastInterstitialTime = Time.time;
				// The parameterless overloads serve as callbacks, and the same handlers are also
				// subscribed to the ad events in Start.
				Ad.Instance.PlayRewardAd(OnAdWatched, OnAdClosedEarly);
				AudioController.Stop("secondChance");
			}
		}

		public void OnAdClosedEarly()
		{
			OnAdClosedEarly(null,null);
		}

		public void OnAdClosedEarly(object sender, GameEventArgs args)
		{
			waitingForAdToFinish = false;
			GameEventManager.Instance.Notify("OnReviveUnsuccessful", new GameEventArgs());
			ReviveManager.Instance.DoCloseReviveMenu();
			menuIsOpen = false;
		}



		
		public void OnAdWatched()
		{
			OnAdWatched(null, null);
		}
		
		

		public void OnAdWatched(object sender, GameEventArgs args)
		{
			EnableCountDownObject();
			waitingForAdToFinish = false;
			GameEventManager.Instance.Notify("OnReviveAccepted", new GameEventArgs());
			ReviveManager.Instance.DoCloseReviveMenu();
			menuIsOpen = false;
		}

		public bool menuIsOpen;
		private bool waitingForAdToFinish;
		private bool responsive;

		public void SetVideoButton(bool state)
		{
			VideoButton.SetActive(state);
		}

		/// <summary>
		/// High score and challenge states show "current/required" and a slider clamped to 0..1,
		/// e.g. 45 of 50 gives "45/50" and 0.9.
		/// </summary>
		public void SetStatus(CanDoRevive status)
		{
			switch (status)
			{
				case CanDoRevive.Yes:
					if (StatusText != null)
					{
						StatusText.text = "Revive";
					}

					break;
				case CanDoRevive.YesHighScore:
					StatusText.text = "Almost new highscore";
					int currentScore = ReviveManager.Instance.CurrentScore;
					int highScore = ReviveManager.Instance.HighScore;
					StatusBarText.text = currentScore.ToString() + "/" + highScore.ToString();
					StatusSlider.value = Mathf.Clamp01((float) currentScore / (float) highScore);
					break;
				case CanDoRevive.YesChallenge:
					StatusText.text = "Almost completed challenge";
					int challengeValue = ReviveManager.Instance.CurrentChallengeValue;
					int challengeRequired = ReviveManager.Instance.CurrentChallengeRequired;
					StatusBarText.text = challengeValue.ToString() + "/" + challengeRequired.ToString();
					StatusSlider.value = Mathf.Clamp01((float) challengeValue / (float) challengeRequired);
					break;
			}
		}
	}
}
