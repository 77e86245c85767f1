/*
 * Base for menu screens that sit on a CanvasGroup. Opening and closing run as MEC coroutines that
 * report to MenuScreenManager, block input, play the in animations (or the out animations), wait,
 * and then restore input. Transition lengths are measured from the animations' durations and
 * delays at start. The static MenuScreenManager.moveDelay carries one screen's transition length
 * to the next, so a delayed open or close waits for the other screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Alrenix.Framework.Interface;
using Alrenix.Framework.Sounds;
using UnityEngine.UI;
using UnityEngine.Events;
using Alrenix.Framework.Utility;

using Alrenix.Framework.Events;
using MovementEffects;

namespace Alrenix.Framework.Menu{
	[RequireComponent(typeof(CanvasGroup))]
	public class MenuScreenBase : MonoBehaviour
	{
		[HideInInspector]
		public bool hasDifferentMoveOut = false;
		[HideInInspector]
		public bool removeDelays = false;

		[HideInInspector]
		public CanvasGroup canvasGroup;

		[Header ("Menu Screen GameObject")]
		[HideInInspector]
		public GameObject menuScreen;
		[HideInInspector]
		public float screenTransitionInDuration = 0f;
		[HideInInspector]
		public float screenTransitionOutDuration = 0f;
		[HideInInspector]
		public UnityEvent menuOpened;
		[HideInInspector]
		public UnityEvent menuClosed;

		[HideInInspector]
		public bool isAnimating = false;
		[HideInInspector]
		public AlrenixAnimation[] inAnimations = new AlrenixAnimation[0];
		public string inAnimationName = string.Empty;

		[HideInInspector]
		public AlrenixAnimation[] outAnimations = new AlrenixAnimation[0];
		public string outAnimationName = string.Empty;
		private AlrenixAnimator animator;
		private AlrenixAnimationActivator activator;
		private float longestDuration;
		private float currentDuration;
		private float oldDuration;

		[Header ("History")]
		[HideInInspector]
		public bool includedInBreadcrumbs = true; //If false, will directly return to the last screen when exiting

		[Header ("Android Back Button")]
		[HideInInspector]
		public bool androidBackButtonEnabled = true;

		/// <summary>
		/// Unity calls a subclass's own Start instead of this one, so subclasses call DoStart to
		/// get registration and duration setup.
		/// </summary>
		public void DoStart()
		{
			Start ();
		}

		void Start()
		{
			// Filtering has to run first because the durations below are measured on the filtered
			// lists.
			ScanAnimationLists ();

			canvasGroup = GetComponent<CanvasGroup>();
			if (MenuScreenManager.InstanceExists ()) {
				MenuScreenManager.Instance.AddMenuScreen (this);
			}
			screenTransitionInDuration = CalculateLongestDuration(inAnimations, true);

			// There are three cases. A separate out list is timed with its delays; removeDelays
			// times the out list without delays; otherwise going out is taken to last as long as
			// going in.
			if( hasDifferentMoveOut)
			{
				screenTransitionOutDuration = CalculateLongestDuration(outAnimations, true);
			}else if (removeDelays){
				screenTransitionOutDuration = CalculateLongestDuration(outAnimations, false);
			}else{
				screenTransitionOutDuration = screenTransitionInDuration;
			}
		}

		protected virtual void OnMenuOpen()
		{
		}

		public virtual void OpenMenu()
		{
            Timing.RunCoroutine(OpenMenuDelayed(false),Segment.FixedUpdate);
		}

		public virtual void OpenMenuWithDelay()
		{
            Timing.RunCoroutine(OpenMenuDelayed(true), Segment.FixedUpdate);
		}

		private IEnumerator<float> OpenMenuDelayed(bool withDelay)
		{
            menuOpened.Invoke();

			MenuScreenManager.Instance.VisitScreen(this);

			// With a delay, it first waits whatever moveDelay holds, for example the out-duration
			// a screen closing without delay has just stored. Without a delay, it stores its own
			// in-duration for other screens to wait on.
			if(withDelay)
			{
				yield return Timing.WaitForSeconds(MenuScreenManager.moveDelay);
			}else{
				MenuScreenManager.moveDelay = screenTransitionInDuration;
			}
			isAnimating = true;
			menuScreen.SetActive(true);
            OnMenuOpen();
			DisableInteractibility();
			DoMoveInAnimations();

			// The second wait also reads the shared moveDelay, which another transition can change
			// in the meantime. After it, moveDelay is set back to this screen's in-duration and
			// input returns.
			yield return Timing.WaitForSeconds(MenuScreenManager.moveDelay);

			MenuScreenManager.moveDelay = screenTransitionInDuration;
			EnableInteractibility ();
			isAnimating = false;

		}

		public virtual void CloseMenu()
		{
            Timing.RunCoroutine(CloseMenuDelayed(false), Segment.FixedUpdate);

        }
	
		public virtual void CloseMenuWithDelay()
		{
            Timing.RunCoroutine(CloseMenuDelayed(true), Segment.FixedUpdate);
		}

		private IEnumerator<float> CloseMenuDelayed(bool withDelay)
		{
            menuClosed.Invoke();
			// Input is turned off before any wait, so a closing screen takes no clicks during its
			// delay or its out animations.
			MenuScreenManager.Instance.LeaveScreen(this);

			DisableInteractibility();

			if(withDelay)
			{
				yield return Timing.WaitForSeconds(MenuScreenManager.moveDelay);
			}else{
				MenuScreenManager.moveDelay = screenTransitionOutDuration;
			}

			isAnimating = true;
			DoMoveOutAnimations();

			yield return Timing.WaitForSeconds(MenuScreenManager.moveDelay);

			MenuScreenManager.moveDelay = screenTransitionOutDuration;
			EnableInteractibility();
			menuScreen.SetActive(false);
			isAnimating = false;
		}
		
		public virtual void DisableInteractibility()
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
		}

		public virtual void EnableInteractibility()
		{
			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;
		}
		
		private void DoMoveInAnimations()
		{
			AlrenixAnimation currentAnim = null;

			for(int i =0;i < inAnimations.Length; i++)
			{
				currentAnim = inAnimations[i];
				if( currentAnim != null)
				{
					currentAnim.DoAnimate();
				}
			}
		}
		
		private void DoMoveOutAnimations()
		{
			AlrenixAnimation currentAnim = null;

			if(hasDifferentMoveOut)
			{
				for(int i =0; i < outAnimations.Length; i++)
				{
					currentAnim = outAnimations[i];
					if( currentAnim != null)
					{
						currentAnim.DoAnimate();
					}
				}
			}else{
				// Without a separate out list, the in animations play backwards. Unless
				// removeDelays is set, each one gets a new delay from GetBackwardsDelay so that
				// the stagger runs in reverse.
				for(int i =0; i < inAnimations.Length; i++)
				{
					currentAnim = inAnimations[i];
					if(removeDelays)
					{
						if( currentAnim != null)
						{
							currentAnim.DoAnimateBackwardsWithoutDelay();
						}					
					}else{
						if( currentAnim != null)
						{
							currentAnim.DoAnimateBackwardsWithNewDelay(GetBackwardsDelay(currentAnim));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the largest single length in the list, adding each start delay when withDelay is
		/// true; an activator counts only its first sub-animation. The result is also kept in
		/// longestDuration, which GetBackwardsDelay reads, so that field holds whichever list was
		/// measured last.
		/// </summary>
		public float CalculateLongestDuration(AlrenixAnimation[] animations, bool withDelay)
		{
			longestDuration = 0;
			for (int i = 0; i < animations.Length; i++)
			{
				currentDuration = 0;
				if (animations[i] is AlrenixAnimator)
				{
					animator = ((AlrenixAnimator)animations[i]);
					if (animator != null)
					{
						currentDuration = animator.TotalDuration(withDelay);
					}
				}
				else if (animations[i] is AlrenixAnimationActivator)
				{
					if (animations[i] != null)
					{
						activator = ((AlrenixAnimationActivator)animations[i]);
						if (withDelay)
						{
							currentDuration += activator.multiAnimations[0].animator.animationWrapper.startDelay;
						}
						currentDuration += activator.multiAnimations[0].animator.animationWrapper.duration;
					}
				}
				if (currentDuration > longestDuration)
				{
					longestDuration = currentDuration;
				}
			}
			return longestDuration;
		}

		/// <summary>
		/// Mirrors the in timeline: an animation that finished going in at startDelay plus duration
		/// starts going back at longestDuration minus that sum. For example, with a longest of 1.0,
		/// a duration of 0.4 and a delay of 0.2, this returns 0.4. It then runs back from 0.4 to
		/// 0.8, mirroring its 0.2 to 0.6 run on the way in.
		/// </summary>
		public float GetBackwardsDelay(AlrenixAnimation animation)
		{
			if (animation is AlrenixAnimator)
			{
				animator = (AlrenixAnimator)animation;
				oldDuration = animator.animationWrapper.duration + animator.animationWrapper.startDelay;
			}
			else if (animation is AlrenixAnimationActivator )
			{
				activator = (AlrenixAnimationActivator)animation;
				oldDuration = activator.multiAnimations[0].animator.animationWrapper.duration + activator.multiAnimations[0].animator.animationWrapper.startDelay;
			}
			return longestDuration - oldDuration;
		}

		/// <summary>
		/// When a name filter is set, each listed entry is replaced by every AlrenixAnimator on its
		/// GameObject whose animationId contains the filter, ignoring case; for example, "in" keeps
		/// "SlideIn" and "FadeIN". An empty filter leaves the inspector list as it is. The out list
		/// is filtered only when hasDifferentMoveOut is set.
		/// </summary>
		void ScanAnimationLists()
		{
			if(inAnimations != null && inAnimations.Length > 0)
			{
				if(inAnimationName.Length > 0)
				{
					List<AlrenixAnimation> finalList = new List<AlrenixAnimation>();
					for(int i = 0; i < inAnimations.Length; i++)
					{
						AlrenixAnimation[] list = inAnimations[i].GetComponents<AlrenixAnimation> ();
						for(int j = 0; j < list.Length; j++)
						{
							if( list[j] is AlrenixAnimator && ((AlrenixAnimator)list[j]).animationId.ToLower().Contains(inAnimationName.ToLower()))
							{
								finalList.Add(list[j]);
							}
						}
					}
					inAnimations = finalList.ToArray();
				}
			}
			if(hasDifferentMoveOut && outAnimations != null && outAnimations.Length > 0)
			{
				if(outAnimationName.Length > 0)
				{
	                List<AlrenixAnimation> finalList = new List<AlrenixAnimation>();
					for(int i = 0; i < outAnimations.Length; i++)
					{
						AlrenixAnimation[] list = outAnimations[i].GetComponents<AlrenixAnimation> ();
						for(int j = 0; j < list.Length; j++)
						{
							if(list[j] is AlrenixAnimator && ((AlrenixAnimator)list[j]).animationId.ToLower().Contains(outAnimationName.ToLower()))
							{
								finalList.Add(list[j]);
							}
						}
					}
					outAnimations = finalList.ToArray();
				}
			}
		}
	}
}
