/*
 * Animates a wrapper's value by turning its settings into a setter and driving that setter through
 * one timed loop. Apply picks the setter from animationType, then from the position or colour
 * type, and reads the start and end values already stored in the wrapper. Lerp steps progress from
 * 0 to 1 (1 to 0 backwards) by frame time over duration, passes it through Ease, and ends on the
 * exact final value. Only a run with isFirst set calls the animator's FinishAnimation. SetupLerp
 * applies the first value at once, before any coroutine runs.
 */
namespace Alrenix.Framework {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Runs the animations: each coroutine moves its value from the start to the end value over the wrapper's duration
	/// (the other way round when backwards) and then hands the wrapper back to the animator's FinishAnimation.
	/// </summary>
	public class AlrenixAnimationHandler : Utility.Singleton<AlrenixAnimationHandler> {
		/// <summary>
		/// Puts the object at the first value of the animation in that direction.
		/// </summary>
		public void SetupLerp(AlrenixAnimationWrapper wrapper, bool isBackwards) {
			// Apply returns null for the force types, so nothing is set up for them here.
			Action<float> apply = Apply(wrapper);
			if (apply != null) {
				apply(Ease(wrapper, isBackwards ? 1 : 0));
			}
		}

		/// <summary>
		/// Each of these goes through Apply, so the wrapper's type settings, not which method is
		/// called, decide what gets animated.
		/// </summary>
		public IEnumerator Scale(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator LerpRotationVectorTo(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator LerpPositionPointToPoint(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator LerpPositionFromObjectTo(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator LerpPositionToTargetWithOffset(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator LerpUIPositionPointToPoint(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator ColorShift(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator ColorShiftText(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator ColorShiftImage(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator HueShift(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator HueShiftText(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }
		public IEnumerator HueShiftImage(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) { return Lerp(animator, wrapper, isBackwards, true, Apply(wrapper)); }

		/// <summary>
		/// Pushes the rigidbody with the force (against it backwards) for the duration.
		/// </summary>
		public IEnumerator LerpPositionWithForce(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) {
			// The eased progress is ignored: the velocity stays at force, or at -force backwards,
			// on every frame.
			return Lerp(animator, wrapper, isBackwards, true, t => wrapper.rigid.velocity = isBackwards ? -wrapper.force : wrapper.force);
		}

		/// <summary>
		/// Pushes the rigidbody with the force scaled by the curve.
		/// </summary>
		public IEnumerator LerpPositionWithForceCurve(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards) {
			// The velocity follows the eased progress, so backwards, as progress falls from 1 to
			// 0, the negated force dies away.
			return Lerp(animator, wrapper, isBackwards, true, t => wrapper.rigid.velocity = (isBackwards ? -wrapper.force : wrapper.force) * t);
		}

		public IEnumerator FadeImage(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards, bool isFirst, Graphic image) {
			// Only alpha changes; the colour's red, green and blue are read back on each frame and
			// kept.
			return Lerp(animator, wrapper, isBackwards, isFirst, t => image.color = Fade(wrapper, image.color, t));
		}

		public IEnumerator FadeText(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards, bool isFirst, Text text) {
			return Lerp(animator, wrapper, isBackwards, isFirst, t => text.color = Fade(wrapper, text.color, t));
		}

		public IEnumerator FadeOtherMaterial(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards, bool isFirst, Material material, GameObject lerpChild) {
			return Lerp(animator, wrapper, isBackwards, isFirst, t => MaterialColorHelper.SetColor(material, Fade(wrapper, MaterialColorHelper.GetColor(material, wrapper.materialId), t), wrapper.materialId));
		}

		IEnumerator Lerp(AlrenixAnimator animator, AlrenixAnimationWrapper wrapper, bool isBackwards, bool isFirst, Action<float> apply) {
			// Time starts at 0, so the first frame shows the start value; e.g. duration 1 with
			// frames of 0.25 applies progress 0, 0.25, 0.5 and 0.75 here, then 1 below, and a
			// duration of 0 or less skips the loop.
			for (float time = 0; time < wrapper.duration; time += Time.deltaTime) {
				apply(Ease(wrapper, isBackwards ? 1 - time / wrapper.duration : time / wrapper.duration));
				yield return null;
			}
			// The loop stops short of the end, so the final value is set exactly here before the
			// animation is reported done.
			apply(Ease(wrapper, isBackwards ? 0 : 1));
			if (isFirst) {
				animator.FinishAnimation(wrapper, isBackwards);
			}
		}

		static float Ease(AlrenixAnimationWrapper wrapper, float progress) {
			// With curve keys, progress is mapped onto the curve from curveOffset to 1: offset 0.2
			// and progress 0.5 evaluate the curve at 0.6; with no curve or no keys, progress is
			// used as it is.
			return wrapper.curve != null && wrapper.curve.length > 0 ? wrapper.curve.Evaluate(wrapper.curveOffset + progress * (1 - wrapper.curveOffset)) : progress;
		}

		static Color Fade(AlrenixAnimationWrapper wrapper, Color color, float t) {
			// Unclamped, so a curve value above 1 pushes alpha past endAlpha.
			color.a = Mathf.LerpUnclamped(wrapper.startAlpha, wrapper.endAlpha, t);
			return color;
		}

		/// <summary>
		/// What sets the animated value of the wrapper at a point t (0 start, 1 end) of the animation; null for forces.
		/// </summary>
		static Action<float> Apply(AlrenixAnimationWrapper w) {
			Transform transform = w.objectToLerp.transform;
			switch (w.animationType) {
				case AnimationType.Scale:
					return t => transform.localScale = Vector3.LerpUnclamped(w.startScale, w.endScale, t);
				case AnimationType.Rotation:
					return t => transform.localEulerAngles = Vector3.LerpUnclamped(w.startRotation, w.endRotation, t);
				case AnimationType.Color:
					if (w.animationColorType.Equals(AnimationColorType.Fade)) {
						return t => Paint(w, true, true, true, c => Fade(w, c, t));
					}
					// Material colours only materials, Text only texts, and Image everything else:
					// images and raw images.
					bool materials = w.animationColorShiftType.Equals(AnimationColorShiftType.Material), texts = w.animationColorShiftType.Equals(AnimationColorShiftType.Text);
					// ColorShift runs over two colours; HueShift passes through hueColors between
					// the start and end colour.
					List<Color> colors = new List<Color> { w.startColor };
					if (w.animationColorType.Equals(AnimationColorType.HueShift)) {
						colors.AddRange(w.hueColors);
					}
					colors.Add(w.endColor);
					Color[] path = colors.ToArray();
					// The current colour is ignored, so alpha is replaced too.
					return t => Paint(w, materials, texts, !materials && !texts, c => Path(path, t, Color.LerpUnclamped));
			}
			// Reached for the Position type; Force and ForceWithCurve match no case and get null.
			switch (w.animationPositionType) {
				case AnimationPositionType.PointToPoint:
					return t => transform.position = Path(w.points, t, Vector3.LerpUnclamped);
				case AnimationPositionType.UI_PointToPoint:
					// The path holds Vector3 points; anchoredPosition keeps only their x and y.
					return t => w.rectTransform.anchoredPosition = Path(w.points, t, Vector3.LerpUnclamped);
				case AnimationPositionType.UI_Point:
					return t => w.rectTransform.anchoredPosition = Vector2.LerpUnclamped(w.UI_StartPosition, w.UI_EndPosition, t);
				case AnimationPositionType.Point:
				case AnimationPositionType.ObjectWithOffset:
					return t => transform.position = Vector3.LerpUnclamped(w.startPos, w.endPos, t);
			}
			return null;
		}

		/// <summary>
		/// The point at t along a path of values.
		/// </summary>
		static T Path<T>(T[] path, float t, Func<T, T, float, T> lerp) {
			// t is clamped to 0..1 and spread over the segments: three points with t 0.75 give at
			// 1.5, so segment 1 at halfway; t 1 gives at 2, i is capped at 1 with fraction 1,
			// which is the last point.
			float at = Mathf.Clamp(t, 0, 1) * (path.Length - 1);
			int i = Mathf.Min((int)at, path.Length - 2);
			return path.Length < 2 ? path[0] : lerp(path[i], path[i + 1], at - i);
		}

		static void Paint(AlrenixAnimationWrapper w, bool materials, bool texts, bool images, Func<Color, Color> paint) {
			// Each flag is part of its loop condition, so an unselected list is not touched.
			for (int i = 0; materials && i < w.lerpChildMaterials.Count; i++) {
				// Each material's colour is read under materialId, changed by paint, and written
				// back under the same name.
				MaterialColorHelper.SetColor(w.lerpChildMaterials[i], paint(MaterialColorHelper.GetColor(w.lerpChildMaterials[i], w.materialId)), w.materialId);
			}
			for (int i = 0; texts && i < w.lerpChildTexts.Count; i++) {
				w.lerpChildTexts[i].color = paint(w.lerpChildTexts[i].color);
			}
			for (int i = 0; images && i < w.lerpChildImages.Count; i++) {
				w.lerpChildImages[i].color = paint(w.lerpChildImages[i].color);
			}
			for (int i = 0; images && i < w.lerpChildRawImages.Count; i++) {
				w.lerpChildRawImages[i].color = paint(w.lerpChildRawImages[i].color);
			}
		}
	}
}
