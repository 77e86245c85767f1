/*
 * Drives the framework's scale animations frame by frame and checks each object's scale at set
 * times. AlrenixAnimator runs one wrapper on its own object. AlrenixMultiAnimator applies its
 * animator's settings to a target it is given. AlrenixAnimationActivator plays its multi animators
 * on itself with its own duration. The first test uses the Currency scene's animators; the other
 * two build a scene in LoadScene from a handler and a base animator that scales to 2.
 */
using System.Linq;
using Alrenix.Framework;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class AnimationTests : EngineTest
    {
        /// <summary>
        /// Builds an animator that scales its own new object to 2 on each axis over duration
        /// seconds, after delay seconds.
        /// </summary>
        static AlrenixAnimator ScaleAnimator(string name, float duration, float delay)
        {
            GameObject go = new GameObject(name);
            AlrenixAnimator animator = go.AddComponent<AlrenixAnimator>();
            animator.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = go, animationType = AnimationType.Scale, scale = new Vector3(2, 2, 2), duration = duration, startDelay = delay };
            return animator;
        }

        /// <summary>
        /// Each scene built in code here creates this object before its animators.
        /// </summary>
        static void Handler() => new GameObject("AnimationHandler").AddComponent<AlrenixAnimationHandler>();

        [Fact]
        public void AnimatorTakesItsObjectToTheEndValueInItsDurationAfterItsDelayAndBack()
        {
            RoundTests.Load("Currency");
            AlrenixAnimator[] all = Object.FindObjectsOfType<AlrenixAnimator>();
            // The reward sits under an inactive parent until the test switches it on.
            // FindObjectsOfType skips inactive objects and cannot see it, but FindObjectsOfTypeAll
            // can.
            AlrenixAnimator counter = all.First(a => a.name == "Currency"), reward = Resources.FindObjectsOfTypeAll(typeof(AlrenixAnimator)).Cast<AlrenixAnimator>().First(a => a.name == "ChallengeReward");
            int started = 0, finished = 0;
            counter.animationWrapper.OnStarted.AddListener(() => started++);
            counter.animationWrapper.OnFinished.AddListener(() => finished++);

            // the currency pop comes down from 1.2 to its size in its 0.2 s, and goes back
            counter.DoAnimate();
            Engine.RunSeconds(0.1f);
            // Halfway through the 0.2 s animation the scale is near 1.1, between the 1.2 start and
            // the 1 end.
            Assert.InRange(counter.transform.localScale.x, 1.05f, 1.15f);
            Engine.RunSeconds(0.15f);
            Assert.Equal(1f, counter.transform.localScale.x, 3);
            Assert.Equal(1, finished);
            counter.DoAnimateBackwards();
            // Playing backwards returns the scale to 1.2 and raises started and finished once
            // more, so each count is 2.
            Engine.RunSeconds(0.25f);
            Assert.Equal(1.2f, counter.transform.localScale.y, 3);
            Assert.Equal(2, started);
            Assert.Equal(2, finished);

            // the challenge reward waits its 1.5 s, then takes 0.5 s
            reward.transform.parent.gameObject.SetActive(true);
            Engine.RunSeconds(1.45f);
            // At 1.45 s the 1.5 s delay still holds the scale at 0. By 2.05 s both the delay and
            // the 0.5 s run are over.
            Assert.Equal(0f, reward.transform.localScale.x, 3);
            Engine.RunSeconds(0.6f);
            Assert.Equal(1f, reward.transform.localScale.x, 3);
            // TotalDuration(true) counts the delay: 1.5 + 0.5 = 2.
            Assert.Equal(2f, reward.TotalDuration(true), 3);
        }

        [Fact]
        public void MultiAnimatorPlaysATargetBackwardsAfterTheNewDelay()
        {
            AlrenixMultiAnimator multi = null;
            GameObject target = null;
            Engine.LoadScene(() =>
            {
                Handler();
                multi = new GameObject("Multi").AddComponent<AlrenixMultiAnimator>();
                multi.animator = ScaleAnimator("Base", 0.5f, 0);
                target = new GameObject("Target");
            });

            multi.Animate(target);
            Engine.RunSeconds(0.55f);
            Assert.Equal(2f, target.transform.localScale.x, 3);
            // The base animator's own object keeps scale 1, because its settings were applied to
            // the target, not to itself.
            Assert.Equal(1f, multi.animator.transform.localScale.x, 3);

            multi.AnimateBackwardsWithNewDelay(target, 0.5f);
            Engine.RunSeconds(0.45f);
            // The new 0.5 s delay holds the target at 2 at 0.45 s. At 1.05 s the delay and the 0.5
            // s way back are both done.
            Assert.Equal(2f, target.transform.localScale.x, 3);
            Engine.RunSeconds(0.6f);
            Assert.Equal(1f, target.transform.localScale.x, 3);

            // stopping all halts the target where it is
            multi.Animate(target);
            Engine.RunSeconds(0.25f);
            multi.StopAllAnimations();
            Engine.RunSeconds(0.5f);
            // Stopped near 1.5 at about halfway, the scale must not reach 2 in the next 0.5 s.
            Assert.InRange(target.transform.localScale.x, 1.1f, 1.9f);
        }

        [Fact]
        public void ActivatorAnimatesWithItsOverridesAndRelaysStartAndFinish()
        {
            AlrenixAnimationActivator onEnable = null, onCall = null;
            Engine.LoadScene(() =>
            {
                Handler();
                AlrenixMultiAnimator multi = new GameObject("Multi").AddComponent<AlrenixMultiAnimator>();
                multi.animator = ScaleAnimator("Base", 0.5f, 0);
                foreach (string name in new[] { "OnEnable", "OnCall" })
                {
                    AlrenixAnimationActivator activator = new GameObject(name).AddComponent<AlrenixAnimationActivator>();
                    activator.multiAnimations = new[] { multi };
                    // Overrides the base animator's 0.5 s, so the checks at 0.25 s pass only with
                    // the shorter time.
                    activator.duration = 0.2f;
                    activator.OnEnabledForward = name == "OnEnable";
                    activator.OnStarted = new AlrenixAnimationActivator.customEvent();
                    activator.OnFinished = new AlrenixAnimationActivator.customEvent();
                    if (name == "OnEnable") onEnable = activator; else onCall = activator;
                }
            });
            Engine.RunSeconds(0.25f);
            // The OnEnable activator scaled itself to 2 with no call, within its 0.2 s.
            Assert.Equal(2f, onEnable.transform.localScale.x, 3);

            // disabled before its first animation, then animated from code
            onCall.gameObject.SetActive(false);
            onCall.gameObject.SetActive(true);
            int started = 0, finished = 0;
            // The listeners are added after the disable and enable, so only DoAnimate's start and
            // finish are counted.
            onCall.OnStarted.AddListener(() => started++);
            onCall.OnFinished.AddListener(() => finished++);
            onCall.DoAnimate();
            Engine.RunSeconds(0.25f);
            Assert.Equal(2f, onCall.transform.localScale.x, 3);
            Assert.Equal(1, started);
            Assert.Equal(1, finished);
        }
    }
}
