// Stand-in for DOTween (DG.Tweening): Tween/Tweener, the DOTween static calls by id or target, eases,
// and the chain and shortcut extensions the game calls. A hidden driver steps the tweens on the engine's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A frame-driven imitation of DOTween. Ease has only OutQuad and INTERNAL_Custom, a small
    /// subset of DOTween's eases, and OutQuad is the default as in DOTween. Tweens register
    /// themselves on creation, and a hidden driver steps them once per frame.
    /// </summary>
    public enum Ease
    {
        OutQuad, INTERNAL_Custom
    }

    /// <summary>
    /// LoopType has no Incremental value here, unlike DOTween, so only Restart and Yoyo loops are
    /// possible.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        public object id;
        public object target;
        internal float duration, delay, position, delayElapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool autoKill = true, independentUpdate, playing = true, backwards, started, killed, complete;

        internal abstract void Startup();
        internal abstract void Apply(float eased);

        float Full { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        // Sets the target for the current position (nothing before the first start-up).
        internal void Render()
        {
            if (!started) return;
            float t;
            int loop;
            if (position >= Full) { loop = loops - 1; t = 1f; }
            else if (duration <= 0f) { loop = 0; t = 0f; }
            else { loop = (int)(position / duration); t = (position - loop * duration) / duration; }
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            Apply(EaseCalc.Evaluate(ease, curve, t));
        }

        internal void Step(float dt)
        {
            if (killed || !playing) return;
            if (target is UnityEngine.Object o && !o) { DOTween.KillTween(this, false); return; }
            if (!backwards && delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            EnsureStarted();
            position += backwards ? -dt : dt;
            if (position >= Full) { position = Full; playing = false; complete = true; }
            else if (position <= 0f) { position = 0f; playing = false; }
            Render();
            if (complete && autoKill) DOTween.KillTween(this, false);
        }

        internal void Restart(bool includeDelay)
        {
            position = 0f;
            delayElapsed = includeDelay ? 0f : delay;
            backwards = complete = false;
            Render();
            playing = true;
        }

        internal void Rewind(bool includeDelay)
        {
            position = 0f;
            delayElapsed = includeDelay ? 0f : delay;
            backwards = complete = playing = false;
            Render();
        }

        internal void PlayBackwards()
        {
            backwards = true;
            complete = false;
            playing = position > 0f;
        }

        internal void PlayForward()
        {
            backwards = false;
            playing = position < Full;
        }

        internal void Complete()
        {
            if (float.IsInfinity(Full)) return;
            EnsureStarted();
            position = Full;
            complete = true;
            Render();
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        // setup reads the start value when the tween starts and returns the setter for an eased 0..1 value.
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            DOTween.Add(this);
        }

        internal override void Startup() { apply = setup(); }
        internal override void Apply(float eased) { if (apply != null) apply(eased); }
    }

    public static class DOTween
    {
        static List<Tween> tweens;
        static DOTweenDriver driver;

        static List<Tween> Tweens { get { return tweens ?? (tweens = new List<Tween>()); } }

        internal static DOTweenDriver Driver
        {
            get
            {
                if (!driver)
                {
                    GameObject go = new GameObject("[DOTween]");
                    go.hideFlags = HideFlags.HideAndDontSave;
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    driver = go.AddComponent<DOTweenDriver>();
                }
                return driver;
            }
        }

        internal static void Add(Tween t)
        {
            t.killed = false;
            if (!Tweens.Contains(t)) Tweens.Add(t);
            _ = Driver;
        }

        internal static void KillTween(Tween t, bool complete)
        {
            if (t.killed) return;
            if (complete) t.Complete();
            t.killed = true;
            t.playing = false;
            Tweens.Remove(t);
        }

        internal static void Update()
        {
            foreach (Tween t in Tweens.ToArray())
            {
                try { t.Step(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogWarning("DOTween: tween stopped after an error: " + e.Message); KillTween(t, false); }
            }
        }

        static int Each(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in Tweens.ToArray())
            {
                if (t.killed || !(Equals(t.id, targetOrId) || Equals(t.target, targetOrId))) continue;
                action(t);
                n++;
            }
            return n;
        }

        public static int Restart(object targetOrId, bool includeDelay = true) { return Each(targetOrId, t => t.Restart(includeDelay)); }
        public static int Rewind(object targetOrId, bool includeDelay = true) { return Each(targetOrId, t => t.Rewind(includeDelay)); }
        public static int PlayBackwards(object targetOrId) { return Each(targetOrId, t => t.PlayBackwards()); }
        public static int Pause(object targetOrId) { return Each(targetOrId, t => t.playing = false); }
        public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => KillTween(t, complete)); }

        internal static IEnumerator WaitFor(Tween t)
        {
            while (!t.killed && !t.complete) yield return null;
        }
    }

    internal class DOTweenDriver : MonoBehaviour
    {
        void Update() { DOTween.Update(); }
    }

    internal static class EaseCalc
    {
        /// <summary>
        /// Every ease except INTERNAL_Custom is computed as OutQuad, because this Ease has no other
        /// members.
        /// </summary>
        internal static float Evaluate(Ease e, AnimationCurve curve, float t)
        {
            if (e == Ease.INTERNAL_Custom) return curve != null ? curve.Evaluate(t) : t;
            return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.ease = Ease.INTERNAL_Custom; t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }

        public static YieldInstruction WaitForCompletion(this Tween t)
        {
            return DOTween.Driver.StartCoroutine(DOTween.WaitFor(t));
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                Vector3 start = target.localScale;
                return k => target.localScale = start + (endValue - start) * k;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}
