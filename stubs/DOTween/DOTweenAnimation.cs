// Stand-in for DOTween Pro's DOTweenAnimation component: an inspector-set tween (move, local move, rotate,
// scale, fade, colour) of its target over duration after delay, with the DO* play controls the game calls.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    /// <summary>
    /// DOTweenAnimationType has only the move, rotate, scale, colour and fade kinds, fewer than
    /// DOTween Pro's, which also includes text, punch and shake types. The component below builds a
    /// single Tweener from its inspector fields for whichever kind is chosen.
    /// </summary>
    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public Component target;
        public DOTweenAnimationType animationType;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;
        public LoopType loopType;
        public int loops = 1;
        public float duration = 1f;
        public float delay;
        public bool isRelative;
        public bool isFrom;
        public bool isIndependentUpdate;
        public bool autoPlay = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;

        // Never auto-killed: the component replays it with the values it started from.
        Tweener tween;

        void Awake()
        {
            Ensure();
        }

        void OnDestroy()
        {
            if (tween != null) DOTween.KillTween(tween, false);
        }

        Tweener Ensure()
        {
            if (tween == null)
            {
                if (!target) target = DefaultTarget();
                tween = new Tweener(target, duration, Setup);
                tween.id = string.IsNullOrEmpty(id) ? null : id;
                tween.delay = delay;
                tween.ease = easeType;
                tween.curve = easeCurve;
                tween.loops = loops == 0 ? 1 : loops;
                tween.loopType = loopType;
                // Always false here. In DOTween Pro, autoKill comes from an inspector field on the
                // component that defaults to true.
                tween.autoKill = false;
                tween.independentUpdate = isIndependentUpdate;
                tween.playing = autoPlay;
                if (isFrom) { tween.EnsureStarted(); tween.Render(); }
            }
            else if (tween.killed)
            {
                DOTween.Add(tween);
                tween.playing = false;
            }
            return tween;
        }

        public void DOPause() { if (tween != null) tween.playing = false; }
        public void DOPlayForward() { Ensure().PlayForward(); }
        public void DOPlayBackwards() { Ensure().PlayBackwards(); }
        public void DORewind() { Ensure().Rewind(true); }

        public void DORestart(bool fromHere = false)
        {
            Tweener t = Ensure();
            if (fromHere) { t.started = true; t.Startup(); }
            t.Restart(true);
        }

        // A relative tween takes its current value as the new start (its end moves with it).
        public void ReEvaluateRelativeTweenStart()
        {
            if (isRelative && tween != null && tween.started) tween.Startup();
        }

        Component DefaultTarget()
        {
            if (animationType != DOTweenAnimationType.Fade && animationType != DOTweenAnimationType.Color) return transform;
            Component[] found = { GetComponent<Graphic>(), GetComponent<CanvasGroup>(), GetComponent<SpriteRenderer>(), GetComponent<TextMesh>(), GetComponent<Renderer>() };
            foreach (Component c in found) if (c) return c;
            return transform;
        }

        Action<float> Setup()
        {
            if (!target || target is Transform && (animationType == DOTweenAnimationType.Fade || animationType == DOTweenAnimationType.Color))
                tween.target = target = DefaultTarget();
            Transform tr = target as Transform;
            RectTransform rt = target as RectTransform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    if (rt) return Vector(() => rt.anchoredPosition, v => rt.anchoredPosition = v, false);
                    return Vector(() => tr.position, v => tr.position = v, false);
                case DOTweenAnimationType.LocalMove: return Vector(() => tr.localPosition, v => tr.localPosition = v, false);
                case DOTweenAnimationType.Rotate: return Vector(() => tr.eulerAngles, v => tr.eulerAngles = v, true);
                case DOTweenAnimationType.LocalRotate: return Vector(() => tr.localEulerAngles, v => tr.localEulerAngles = v, true);
                case DOTweenAnimationType.Scale: return Vector(() => tr.localScale, v => tr.localScale = v, false);
                case DOTweenAnimationType.Fade:
                {
                    float s = GetColor().a, e = isRelative ? s + endValueFloat : endValueFloat;
                    if (isFrom) { float f = s; s = e; e = f; }
                    return k => { Color c = GetColor(); c.a = s + (e - s) * k; SetColor(c); };
                }
                case DOTweenAnimationType.Color:
                {
                    Color s = GetColor(), e = endValueColor;
                    if (isRelative) e = new Color(s.r + e.r, s.g + e.g, s.b + e.b, s.a + e.a);
                    if (isFrom) { Color f = s; s = e; e = f; }
                    return k => SetColor(new Color(s.r + (e.r - s.r) * k, s.g + (e.g - s.g) * k, s.b + (e.b - s.b) * k, s.a + (e.a - s.a) * k));
                }
                default: return null;
            }
        }

        Action<float> Vector(Func<Vector3> get, Action<Vector3> set, bool angles)
        {
            Vector3 s = get(), e = isRelative ? s + endValueV3 : endValueV3;
            if (isFrom) { Vector3 f = s; s = e; e = f; }
            Vector3 d = e - s;
            // Angles take the short way round unless the end value itself goes beyond a full turn.
            if (angles && !isRelative) d = new Vector3(Short(d.x, e.x), Short(d.y, e.y), Short(d.z, e.z));
            return k => set(s + d * k);
        }

        static float Short(float d, float end)
        {
            if (Math.Abs(end) >= 360f) return d;
            d %= 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        Color GetColor()
        {
            if (target is Graphic g) return g.color;
            if (target is CanvasGroup cg) return new Color(1f, 1f, 1f, cg.alpha);
            if (target is SpriteRenderer sr) return sr.color;
            if (target is TextMesh tm) return tm.color;
            if (target is Renderer r) return r.material.color;
            return Color.white;
        }

        void SetColor(Color c)
        {
            if (target is Graphic g) g.color = c;
            else if (target is CanvasGroup cg) cg.alpha = c.a;
            else if (target is SpriteRenderer sr) sr.color = c;
            else if (target is TextMesh tm) tm.color = c;
            else if (target is Renderer r) r.material.color = c;
        }
    }
}
