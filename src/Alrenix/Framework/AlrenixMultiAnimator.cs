/*
 * Lets one configured AlrenixAnimator drive the same animation on many GameObjects by keeping a
 * separate AlrenixAnimationWrapper per target in a dictionary. CreateAnimation builds a target's
 * wrapper from the animator's own wrapper, applies optional timing overrides and stores it.
 * GetAnimation returns the stored wrapper or creates one with no overrides. Every Animate, Disable
 * and Stop method resolves the target's wrapper through GetAnimation and hands it to the animator,
 * so the first call for a target decides the timing it keeps.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alrenix.Framework.Utility;
using UnityEngine.UI;

namespace Alrenix.Framework
{
    public class AlrenixMultiAnimator : MonoBehaviour
    {
        [Tooltip("The animation you wish to multiply"), Header("Animation To Multiply")]
        public AlrenixAnimator animator;

        /// <summary>
        /// One wrapper per target GameObject; nothing in this class removes entries, so a target's
        /// wrapper is reused by every later call.
        /// </summary>
        Dictionary<GameObject, AlrenixAnimationWrapper> animations = new Dictionary<GameObject, AlrenixAnimationWrapper>();

        /// <summary>
        /// Creates a new copied animation for the specified gameObject, using the animator as the animation base for this copy.
        /// </summary>
        /// <param name="ObjectToAnimate"> The gameObject to create the animation for. </param>
        /// <param name="curveOffset"> OPTIONAL - Set this if you wish to use a custom curve through the code. </param>
        /// <param name="delay"> OPTIONAL - Set this if you wish to use a custom delay through the code. </param>
        /// <param name="duration"> OPTIONAL - Set this if you wish to use a custom duration through the code. </param>
        /// <returns></returns>
        public AlrenixAnimationWrapper CreateAnimation(GameObject ObjectToAnimate, float curveOffset = 0, float delay = 0, float duration = 0)
        {
            // An existing wrapper is returned as is, even when new overrides are passed: a second
            // call with duration 2 keeps the duration chosen on the first call.
            if (animations.ContainsKey(ObjectToAnimate))
            {
                return animations[ObjectToAnimate];
            }

            // Each override applies only when it is above zero. Duration 0 takes the base
            // duration, while 1.5 uses 1.5; curve offset and delay follow the same test, so a zero
            // delay cannot be forced through here.
            AlrenixAnimationWrapper animation = new AlrenixAnimationWrapper(duration > 0 ? duration : animator.animationWrapper.duration,
                                                                              curveOffset > 0 ? curveOffset : animator.animationWrapper.curveOffset,
                                                                              delay > 0 ? delay : animator.animationWrapper.startDelay,
                                                                              ObjectToAnimate,
                                                                              animator.animationWrapper);

            // SetAnimationData runs once on each new wrapper before it is stored. The overloads
            // with setAnimationData can run it again on a cached wrapper.
            animator.SetAnimationData(animation);

            animations.Add(ObjectToAnimate, animation);

            return animation;

        }

        /// <summary>
        /// Gets the animation for the specified gameObject. If no animation exists it will create it using <b> CreateAnimation(). </b>
        /// </summary>
        /// <param name="objectToAnimate"> The gameObject you wish to animate for. </param>
        /// <returns></returns>
        public AlrenixAnimationWrapper GetAnimation(GameObject objectToAnimate)
        {
		    // A miss falls through to CreateAnimation with all overrides zero, so a target first
		    // reached here gets the base animation's timing.
		    foreach (KeyValuePair<GameObject, AlrenixAnimationWrapper> entry in animations) 
		    {
                if(entry.Key.Equals(objectToAnimate))
			    return(entry.Value);
		    }

		    return CreateAnimation(objectToAnimate, 0, 0, 0);
        }

        /// <summary>
        /// Animate the game object backwards.
        /// </summary>
        /// <param name="objectToAnimate"></param>
        public void AnimateBackwards(GameObject objectToAnimate)
        {
            // The activity check is on the animator's GameObject, not on the target; the target
            // itself may be inactive.
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToAnimate);
                // The start methods differ only in the arguments to DOAnimate. Animate passes
                // (true, false), AnimateWithoutDelay (false, false), AnimateBackwards (true, true)
                // and AnimateBackwardsWithoutDelay (false, true). AnimateBackwardsWithNewDelay
                // passes (true, true) together with its delay and true.
                animator.DOAnimate(true, true, 0, false, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToAnimate + "' because animation is inactive.");
            }
        }

        public void AnimateBackwards(GameObject objectToAnimate, bool setupLerp, bool setAnimationData)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToAnimate);
                // The order is setup on the handler singleton, then animation data, then start.
                // The backward overload passes true to SetupLerp and the forward overload passes
                // false.
                if(setupLerp)
                    Singleton<AlrenixAnimationHandler>.Instance.SetupLerp(animation, true);
                if(setAnimationData)
                    animator.SetAnimationData(animation);
                animator.DOAnimate(true, true, 0, false, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToAnimate + "' because animation is inactive.");
            }
        }
        /// <summary>
        /// Animate the game object backwards without a delay.
        /// </summary>
        /// <param name="objectToAnimate"></param>
        public void AnimateBackwardsWithoutDelay(GameObject objectToAnimate)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToAnimate);
                animator.DOAnimate(false, true, 0, false, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToAnimate + "' because animation is inactive.");
            }
        }
        /// <summary>
        /// Starts animation for the objectToLerp.
        /// </summary>
        /// <param name="objectToLerp"></param>
        public void Animate(GameObject objectToLerp)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                // Only this overload checks for a Button. A target whose Button is not
                // interactable is skipped with no warning, while targets without a Button always
                // animate.
                Button button = objectToLerp.GetComponent<Button>();
                if (button == null || button.IsInteractable())
                {
                    AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
                    animator.DOAnimate(true, false, 0, false, animation);
                }
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToLerp + "' because animation is inactive.");
            }
        }

        public void Animate(GameObject objectToLerp, bool setupLerp, bool setAnimationData)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
                if(setupLerp)
                    Singleton<AlrenixAnimationHandler>.Instance.SetupLerp(animation, false);
                if(setAnimationData)
                    animator.SetAnimationData(animation);
                animator.DOAnimate(true, false, 0, false, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToLerp + "' because animation is inactive.");
            }
        }

        /// <summary>
        /// Starts animation for the objectToLerp without a delay.
        /// </summary>
        /// <param name="objectToLerp"></param>
        public void AnimateWithoutDelay(GameObject objectToLerp)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
                animator.DOAnimate(false, false, 0, false, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToLerp + "' because animation is inactive.");
            }
        }
        /// <summary>
        /// Animate the game object backwards with a new delay.
        /// </summary>
        /// <param name="objectToLerp"></param>
        /// <param name="delay"></param>
        public void AnimateBackwardsWithNewDelay(GameObject objectToLerp, float delay)
        {
            if (animator.gameObject.activeInHierarchy)
            {
                AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
                // The delay is passed through as given, including zero or negative values.
                animator.DOAnimate(true, true, delay, true, animation);
            }
            else
            {
                Debug.LogWarning("AlrenixMultiAnimator '" + this.gameObject + "' could not start the animation for '" + objectToLerp + "' because animation is inactive.");
            }
        }
        /// <summary>
        /// Forces a disable on the object you supply.
        /// </summary>
        /// <param name="objectToLerp"></param>
        public void Disable(GameObject objectToLerp)
        {
            // Disable and StopAnimating create a wrapper for an unseen target first, because
            // GetAnimation never returns null.
            AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
            animator.MultiLerpDisable(animation);
        }
        /// <summary>
        /// Will stop animating the gameObject
        /// </summary>
        /// <param name="objectToLerp"> The gameObject you want to stop. </param>
        public void StopAnimating(GameObject objectToLerp)
        {
            AlrenixAnimationWrapper animation = GetAnimation(objectToLerp);
            animator.StopAnimation(animation);
        }
        /// <summary>
        /// Stops all animations for all gameObjects on this multi animator.
        /// </summary>
        public void StopAllAnimations()
        {
            foreach (AlrenixAnimationWrapper animation in animations.Values)
            {
                animator.StopAnimation(animation);
            }
        }
    }
}
