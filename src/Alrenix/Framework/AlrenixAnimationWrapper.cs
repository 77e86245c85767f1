namespace Alrenix.Framework {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;

	/// <summary>
	/// One animation's settings (serialized) and its run-time state (not serialized).
	/// </summary>
	[Serializable]
	public class AlrenixAnimationWrapper {
		#region Settings
		public bool startOnEnable;
		public ToOrFrom animationToOrFrom;
		public AnimationType animationType;
		public AnimationPositionType animationPositionType;
		public AnimationColorType animationColorType;
		public AnimationColorShiftType animationColorShiftType;
		public MaterialColorName materialPropertyName;
		public string materialId = "_Color";
		public GameObject objectToLerp;
		public bool applyToChildren;
		public bool isRelative;
		public Vector3 position;
		public Vector2 UI_Position;
		public Vector3 scale = Vector3.one;
		public Vector3 rotation;
		public Color color = Color.white;
		public float alpha;
		/// <summary>The points of a (UI) point to point path.</summary>
		public Vector3[] points = new Vector3[0];
		/// <summary>The colours a hue shift passes between its start and end colour.</summary>
		public Color[] hueColors = new Color[0];
		/// <summary>The velocity a force animation gives the rigidbody.</summary>
		public Vector3 force;
		public GameObject target;
		public Vector3 targetOffset;
		public float duration = 1f;
		public float startDelay;
		/// <summary>The easing curve over the animation (linear without keys); curveOffset is where in the curve it starts.</summary>
		public AnimationCurve curve = new AnimationCurve();
		public float curveOffset;
		public LoopType loopType;
		/// <summary>How many times the animation plays; -1 is endless.</summary>
		public int amountOfLoops = 1;
		public bool loopWithDelay;
		public AlrenixAnimator[] StartAnimations = new AlrenixAnimator[0];
		public AlrenixAnimator[] FinishAnimations = new AlrenixAnimator[0];
		public UnityEvent OnStarted = new UnityEvent();
		public UnityEvent OnFinished = new UnityEvent();
		#endregion Settings

		#region Run-time state
		[NonSerialized] public Rigidbody rigid;
		[NonSerialized] public RectTransform rectTransform;
		[NonSerialized] public Vector3 startPos, endPos, startScale, endScale, startRotation, endRotation;
		[NonSerialized] public Vector2 UI_StartPosition, UI_EndPosition;
		[NonSerialized] public Color startColor, endColor, startHueColor;
		[NonSerialized] public float startAlpha, endAlpha;
		[NonSerialized] public bool didSetUp, isDone;
		[NonSerialized] public int currentLoops;
		[NonSerialized] public List<Coroutine> currentLerps = new List<Coroutine>();
		[NonSerialized] public Renderer renderer;
		[NonSerialized] public ParticleSystemRenderer particleSystem;
		/// <summary>The objects of lerpChildMaterials, index by index.</summary>
		[NonSerialized] public List<GameObject> lerpChilds = new List<GameObject>();
		[NonSerialized] public List<Material> lerpChildMaterials = new List<Material>();
		[NonSerialized] public List<Image> lerpChildImages = new List<Image>();
		[NonSerialized] public List<RawImage> lerpChildRawImages = new List<RawImage>();
		[NonSerialized] public List<Text> lerpChildTexts = new List<Text>();
		#endregion Run-time state

		public AlrenixAnimationWrapper() {
		}

		/// <summary>
		/// A copy of the settings of source for another object, with its own timing and fresh run-time state.
		/// </summary>
		public AlrenixAnimationWrapper(float duration, float curveOffset, float startDelay, GameObject objectToLerp, AlrenixAnimationWrapper source) {
			foreach (FieldInfo field in typeof(AlrenixAnimationWrapper).GetFields()) {
				if (!field.IsDefined(typeof(NonSerializedAttribute), false)) {
					field.SetValue(this, field.GetValue(source));
				}
			}
			this.duration = duration;
			this.curveOffset = curveOffset;
			this.startDelay = startDelay;
			this.objectToLerp = objectToLerp;
			OnStarted = new UnityEvent();
			OnFinished = new UnityEvent();
		}

		/// <summary>
		/// Collects what the animation colours from the object (and its children with applyToChildren).
		/// </summary>
		public void Init() {
			Collect(applyToChildren);
		}

		public void InitApplyToChildren() {
			Collect(true);
		}

		void Collect(bool children) {
			if (currentLerps == null) {
				currentLerps = new List<Coroutine>();
			}
			renderer = objectToLerp.GetComponent<Renderer>();
			particleSystem = objectToLerp.GetComponent<ParticleSystemRenderer>();
			lerpChildImages = new List<Image>(children ? objectToLerp.GetComponentsInChildren<Image>() : objectToLerp.GetComponents<Image>());
			lerpChildRawImages = new List<RawImage>(children ? objectToLerp.GetComponentsInChildren<RawImage>() : objectToLerp.GetComponents<RawImage>());
			lerpChildTexts = new List<Text>(children ? objectToLerp.GetComponentsInChildren<Text>() : objectToLerp.GetComponents<Text>());
			lerpChilds = new List<GameObject>();
			lerpChildMaterials = new List<Material>();
			foreach (Renderer r in children ? objectToLerp.GetComponentsInChildren<Renderer>() : objectToLerp.GetComponents<Renderer>()) {
				lerpChilds.Add(r.gameObject);
				lerpChildMaterials.Add(r.material);
			}
		}

		/// <summary>
		/// Starts each animator of a start or finish sequence.
		/// </summary>
		public void PlayAnimationSequence(AlrenixAnimator[] sequence) {
			for (int i = 0; i < sequence.Length; i++) {
				sequence[i].DoAnimate();
			}
		}
	}
}
