using Alrenix.Framework;
using UnityEngine;
using Xunit;

namespace StackJump.Tests
{
    public class AnimationTests : EngineTest
    {
        static AlrenixAnimator ScaleAnimator(string name, float duration, float delay)
        {
            GameObject go = new GameObject(name);
            AlrenixAnimator animator = go.AddComponent<AlrenixAnimator>();
            animator.animationWrapper = new AlrenixAnimationWrapper { objectToLerp = go, animationType = AnimationType.Scale, scale = new Vector3(2, 2, 2), duration = duration, startDelay = delay };
            return animator;
        }

        static void Handler() => new GameObject("AnimationHandler").AddComponent<AlrenixAnimationHandler>();

        [Fact]
        public void AnimatorTakesItsObjectToTheEndValueInItsDurationAndBack()
        {
            AlrenixAnimator animator = null;
            Engine.LoadScene(() => { Handler(); animator = ScaleAnimator("Box", 0.5f, 0); });
            int started = 0, finished = 0;
            animator.animationWrapper.OnStarted.AddListener(() => started++);
            animator.animationWrapper.OnFinished.AddListener(() => finished++);

            animator.DoAnimate();
            Engine.RunSeconds(0.25f);
            Assert.InRange(animator.transform.localScale.x, 1.4f, 1.6f);
            Engine.RunSeconds(0.3f);
            Assert.Equal(2f, animator.transform.localScale.x, 3);
            Assert.Equal(1, finished);

            animator.DoAnimateBackwards();
            Engine.RunSeconds(0.25f);
            Assert.InRange(animator.transform.localScale.x, 1.4f, 1.6f);
            Engine.RunSeconds(0.3f);
            Assert.Equal(1f, animator.transform.localScale.y, 3);
            Assert.Equal(2, started);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void StartDelayIsWaitedInElapsedTime()
        {
            AlrenixAnimator animator = null;
            Engine.LoadScene(() => { Handler(); animator = ScaleAnimator("Box", 0.5f, 1f); });

            animator.DoAnimate();
            Engine.RunSeconds(0.95f);
            Assert.Equal(1f, animator.transform.localScale.x, 3);
            Engine.RunSeconds(0.6f);
            Assert.Equal(2f, animator.transform.localScale.x, 3);
            Assert.Equal(1.5f, animator.TotalDuration(true), 3);
        }

        [Fact]
        public void ReverseLoopPlaysThereAndBack()
        {
            AlrenixAnimator animator = null;
            Engine.LoadScene(() => { Handler(); animator = ScaleAnimator("Box", 0.5f, 0); });
            animator.animationWrapper.loopType = LoopType.Reverse;
            animator.animationWrapper.amountOfLoops = 2;

            animator.DoAnimate();
            Engine.RunSeconds(0.55f);
            Assert.InRange(animator.transform.localScale.x, 1.8f, 2f);
            Engine.RunSeconds(0.5f);
            Assert.Equal(1f, animator.transform.localScale.x, 3);
            Engine.RunSeconds(0.5f);
            Assert.Equal(1f, animator.transform.localScale.x, 3);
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
            Assert.Equal(1f, multi.animator.transform.localScale.x, 3);

            multi.AnimateBackwardsWithNewDelay(target, 0.5f);
            Engine.RunSeconds(0.45f);
            Assert.Equal(2f, target.transform.localScale.x, 3);
            Engine.RunSeconds(0.6f);
            Assert.Equal(1f, target.transform.localScale.x, 3);
        }

        [Fact]
        public void StoppingATargetStopsItsOwnForce()
        {
            AlrenixMultiAnimator multi = null;
            Rigidbody body = null;
            Engine.LoadScene(() =>
            {
                Handler();
                multi = new GameObject("Multi").AddComponent<AlrenixMultiAnimator>();
                multi.animator = ScaleAnimator("Base", 1f, 0);
                multi.animator.animationWrapper.animationType = AnimationType.Position;
                multi.animator.animationWrapper.animationPositionType = AnimationPositionType.Force;
                multi.animator.animationWrapper.force = new Vector3(0, 3, 0);
                body = new GameObject("Target").AddComponent<Rigidbody>();
                body.useGravity = false;
            });

            multi.Animate(body.gameObject);
            Engine.RunSeconds(0.2f);
            Assert.Equal(3f, body.velocity.y, 3);

            multi.StopAnimating(body.gameObject);
            Assert.True(multi.GetAnimation(body.gameObject).isDone);
            Assert.Equal(0f, body.velocity.y, 3);
            float y = body.position.y;
            Engine.RunSeconds(0.3f);
            Assert.Equal(y, body.position.y, 3);
        }
    }
}
