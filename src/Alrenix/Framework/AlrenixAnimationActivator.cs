/*
 * Plays every listed multi-animator's shared animation on this GameObject, either automatically
 * when the object is enabled or through the DoAnimate overrides. It also relays the wrappers'
 * start and finish events to its own inspector events. Each DoAnimate variant first asks each
 * multi-animator for this object's wrapper, passing the override fields, then starts it in the
 * matching direction. The multi-animator caches one wrapper per GameObject, so whichever call
 * creates it first fixes its timing.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Alrenix.Framework
{
    public class AlrenixAnimationActivator : AlrenixAnimation
    {
        [Serializable]
        public class customEvent : UnityEngine.Events.UnityEvent { }

        /*=========== Basic Properties ===========*/
        [Tooltip("The multiplied animations you want to use for this gameObject."), SerializeField]
        public AlrenixMultiAnimator[] multiAnimations;
        /// <summary>
        /// A value of zero or less keeps the base animation's value, because CreateAnimation
        /// overrides only values above zero; the same rule holds for delay and duration below.
        /// </summary>
        [Tooltip("The curve offset you want to use for this game object's animation, when using this it will override the curve offset of the base animation."), SerializeField]
        public float curveOffset;
        [Tooltip("The delay you want to use for this game object's animation, when using this it will override the delay of the base animation."), SerializeField]
        public float delay;
        [Tooltip("The duration you want to use for this game object's animation, when using this it will override the duration of the base animation."), SerializeField]
        public float duration;

        /// <summary>
        /// If both this and OnEnabledBackwards are set, OnEnable starts each animation forward and
        /// then immediately backwards.
        /// </summary>
        [Tooltip("Whether to start the animation when this gameObject is activated"), SerializeField]
        public bool OnEnabledForward;
        [Tooltip("Whether to start the animation backwards when this gameObject is activated"), SerializeField]
        public bool OnEnabledBackwards;

        [SerializeField]
        public customEvent OnStarted;
        [SerializeField]
        public customEvent OnFinished;

        private AlrenixAnimationWrapper tempLerp;
        /// <summary>
        /// One slot per multiAnimations entry, holding this object's wrapper from that
        /// multi-animator; OnEnable and each DoAnimate call fill every slot.
        /// </summary>
        private AlrenixAnimationWrapper[] tempLerps;

        /// <summary>
        /// Start runs once, after the first OnEnable, which has filled tempLerps. The multi-animators
        /// keep these wrappers for this object, so every later call animates the wrappers that
        /// get the relay listeners here.
        /// </summary>
        void Start()
        {
            if (OnStarted != null)
            {
                for (int i = 0; i < tempLerps.Length; i++)
                {
                    if (tempLerps[i] != null && tempLerps[i].OnStarted != null)
                    {
                        tempLerps[i].OnStarted.AddListener(LerpStarted);
                    }
                }
            }
            if (OnFinished != null)
            {
                for (int i = 0; i < tempLerps.Length; i++)
                {
                    if (tempLerps[i] != null && tempLerps[i].OnFinished != null)
                    {
                        tempLerps[i].OnFinished.AddListener(LerpFinished);
                    }
                }
            }
        }
        private void OnEnable()
        {
            // Creating the wrappers here, before Start and before OnDisable or the OnEnabled
            // animations reach GetAnimation, gives them the override fields.
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];
            for (int i = 0; i < multiAnimations.Length; i++)
            {
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, delay, duration);
                if (OnEnabledForward)
                {
                    multiAnimations[i].Animate(this.gameObject);
                }
                if (OnEnabledBackwards)
                {
                    multiAnimations[i].AnimateBackwards(this.gameObject);
                }
            }
        }
        private void OnDisable()
        {
            // Disable also resolves through GetAnimation, so it creates a wrapper for this object
            // if none exists yet.
            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Stop all animations for this game object
                multiAnimations[i].Disable(this.gameObject);
            }
        }
        /// <summary>
        /// Called when the lerp has started.
        /// </summary>
        private void LerpStarted()
        {
            // Runs once for each subscribed wrapper that starts, so with three wrappers OnStarted
            // is raised three times; LerpFinished relays OnFinished the same way.
            OnStarted.Invoke();
        }
        /// <summary>
        /// Called when the lerp has ended.
        /// </summary>
        private void LerpFinished()
        {
            OnFinished.Invoke();
        }
        public override void DoAnimate()
        {
            // If a wrapper for this object already exists, CreateAnimation returns it unchanged
            // and the override values passed here are ignored; the same holds for the other
            // DoAnimate variants.
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];

            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Get the animation from the multi lerp
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, delay, duration);
                // Start the animation
                multiAnimations[i].Animate(this.gameObject);
            }
        }
        public override void DoAnimateBackwards()
        {
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];

            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Get the animation from the multi lerp
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, delay, duration);
                // Start the animation
                multiAnimations[i].AnimateBackwards(this.gameObject);
            }
        }
        public override void DoAnimateWithoutDelay()
        {
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];

            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Get the animation from the multi lerp
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, delay, duration);
                // Start the animation
                multiAnimations[i].AnimateWithoutDelay(this.gameObject);
            }
        }
        public override void DoAnimateBackwardsWithoutDelay()
        {
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];

            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Get the animation from the multi lerp
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, delay, duration);
                // Start the animation
                multiAnimations[i].AnimateBackwardsWithoutDelay(this.gameObject);
            }
        }
        /// <summary>
        /// The parameter delay shadows the field. The field this.delay is used only as the creation
        /// override, while the parameter is the delay actually handed to the animation.
        /// </summary>
        public override void DoAnimateBackwardsWithNewDelay(float delay)
        {
            tempLerps = new AlrenixAnimationWrapper[multiAnimations.Length];

            for (int i = 0; i < multiAnimations.Length; i++)
            {
                // Get the animation from the multi lerp
                tempLerps[i] = multiAnimations[i].CreateAnimation(this.gameObject, curveOffset, this.delay, duration);
                // Start the animation
                multiAnimations[i].AnimateBackwardsWithNewDelay(this.gameObject, delay);
            }
        }
    }
}
