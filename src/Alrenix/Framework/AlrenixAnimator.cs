namespace Alrenix.Framework {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Alrenix animator.
	/// This is the main class which does all the animations.
	/// You simply create a Alrenix Animation Script, set your preferences and assign it to this script. 
	/// You can add multiple scripts to one animator.
	/// You can set your game objects, which can be colored to work dynamically with the animation scripts
	/// Or you can set them static, which is a little bit faster.
	/// </summary>
	public class AlrenixAnimator : AlrenixAnimation {
		#region Variables
		/// <summary>
		/// The animation which needs to be animated.
		/// </summary>
		public AlrenixAnimationWrapper animationWrapper;
		/// <summary>
		/// Is the animator done with loading?
		/// </summary>
		public bool isLoaded;
		/// <summary>
		/// Is animator being used or not.
		/// </summary>
		private bool hasBeenCalled;
		/// <summary>
		/// The color of the animation.
		/// </summary>
		public Color animationColor;
		/// <summary>
		/// The identifier of the animation.
		/// For instance: if you change an animation with a script use Find(animationId) to get the correct script.
		/// </summary>
		public string animationId;
		/// <summary>
		/// Is the Alrenix animator folded or not in the editor.
		/// </summary>
		[HideInInspector]
		public bool isWrapperFolded;

		/// <summary>
		/// Cached wait for seconds, so it is not created on every wait.
		/// </summary>
		private WaitForSeconds waitForSeconds = new WaitForSeconds(0.01f);
		#endregion Variables

		#region MonoBehaviour
		/// <summary>
		/// Awake this instance, try to get the animation data on awake.
		/// </summary>
		void Awake() {
			if (animationWrapper != null && animationWrapper.startOnEnable == false) {
				// Set the animation data since the start on enable is false.
				SetAnimationData(animationWrapper);
				isLoaded = true;
			}
		}

		/// <summary>
		/// Raises the enable event animator enables.
		/// </summary>
		void OnEnable() {
			if (animationWrapper != null) {
				if (animationWrapper.animationToOrFrom.Equals(ToOrFrom.FROM) && animationWrapper.startOnEnable == false) {
					// Set the animation data and set the first position/color/rotation/scale to the From position (since it starts at the current object which might not be correct for the animation)
					SetAnimationData(animationWrapper);
					Framework.Utility.Singleton<AlrenixAnimationHandler>.Instance.SetupLerp(animationWrapper, false);
				}

				if (animationWrapper.startOnEnable == true) {
					// Set the animation data and start the animation immediately.
					SetAnimationData(animationWrapper);
					DOAnimate();
				}
			}
		}

		/// <summary>
		/// Sets the animation data to the correct values set in the wrapper.
		/// </summary>
		/// <param name="wrapper">Wrapper.</param>
		public void SetAnimationData(AlrenixAnimationWrapper wrapper) {
			if (wrapper != null) {
				// Initialise the wrapper.
				wrapper.Init();
				bool isTo = wrapper.animationToOrFrom.Equals(ToOrFrom.TO);

                if (!wrapper.materialPropertyName.Equals(MaterialColorName.Other)) {
                    wrapper.materialId = wrapper.materialPropertyName.ToString();
                }

				if (wrapper.animationType.Equals(AnimationType.Position)) {
					if (wrapper.animationPositionType.Equals(AnimationPositionType.Force)) { // Check if we need a rigidbody.
						wrapper.rigid = wrapper.objectToLerp.GetComponent<Rigidbody>();
					}

					// If the animation type is point to point we dont need to know the start and end position.
					if (!wrapper.animationPositionType.Equals(AnimationPositionType.PointToPoint)) {
						if (wrapper.objectToLerp.transform.position.EqualPosition(wrapper.endPos) && isTo && wrapper.didSetUp) {
							// Need to fix the end position in this case, since it is already equal to the end position.
							wrapper.objectToLerp.transform.position = wrapper.startPos;
						}

						// Get the current position of the object.
						Vector3 objectPosition = wrapper.objectToLerp.transform.position;

						// Calculate the position depending on whether the isRelative is on or not.
						Vector3 fromToPosition = wrapper.isRelative ? new Vector3(wrapper.position.x + objectPosition.x, wrapper.position.y + objectPosition.y, wrapper.position.z + objectPosition.z) : wrapper.position;

						// Set the correct start and end positions.
						wrapper.startPos = isTo ? wrapper.objectToLerp.transform.position : fromToPosition;
						wrapper.endPos = isTo ? fromToPosition : wrapper.objectToLerp.transform.position;
					}

					if (wrapper.animationPositionType.Equals(AnimationPositionType.ObjectWithOffset)) {
						// Get the current position of the target object.
						if (isTo) {
							wrapper.endPos = wrapper.target.transform.position + wrapper.targetOffset;
						}
						else {
							wrapper.startPos = wrapper.target.transform.position + wrapper.targetOffset;
						}
					}

					// Check if there is a rect transform, if so we are animating with a UI position.
					RectTransform rect = wrapper.objectToLerp.GetComponent<RectTransform>();
					if (rect != null) {
						wrapper.rectTransform = rect;
						if (wrapper.animationPositionType.Equals(AnimationPositionType.UI_Point)) {
							if (wrapper.rectTransform.anchoredPosition.EqualPosition(wrapper.UI_EndPosition) && isTo && wrapper.didSetUp) {
								// Need to fix the end position in this case, since it is already equal to the end position.
								wrapper.rectTransform.anchoredPosition = wrapper.UI_StartPosition;
							}

							// Get the current position of the UI object.
							Vector2 uiPosition = wrapper.rectTransform.anchoredPosition;

							// Calculate the position depending on whether the isRelative is on or not.
							Vector2 fromToPosition = wrapper.isRelative ? new Vector2(wrapper.UI_Position.x + uiPosition.x, wrapper.UI_Position.y + uiPosition.y) : wrapper.UI_Position;

							// Set the correct start and end positions.
							wrapper.UI_StartPosition = isTo ? wrapper.rectTransform.anchoredPosition : fromToPosition;
							wrapper.UI_EndPosition = isTo ? fromToPosition : wrapper.rectTransform.anchoredPosition;
						}
					}
				}

				if (wrapper.animationType.Equals(AnimationType.Scale)) {
					if (wrapper.objectToLerp.transform.localScale.EqualPosition(wrapper.endScale) && isTo && wrapper.didSetUp) {
						// Need to fix the end scale in this case, since it is already equal to the end scale.
						wrapper.objectToLerp.transform.localScale = wrapper.startScale;
					}

					// Get the current scale of the object.
					Vector3 objectScale = wrapper.objectToLerp.transform.localScale;

					// Calculate the local scale depending on whether the isRelative is on or not.
					Vector3 fromToScale = wrapper.isRelative ? new Vector3(wrapper.scale.x + objectScale.x, wrapper.scale.y + objectScale.y, wrapper.scale.z + objectScale.z) : wrapper.scale;

					// Set the correct start and end scale.
					wrapper.startScale = isTo ? wrapper.objectToLerp.transform.localScale : fromToScale;
					wrapper.endScale = isTo ? fromToScale : wrapper.objectToLerp.transform.localScale;
				}

				if (wrapper.animationType.Equals(AnimationType.Rotation)) {
					if (wrapper.objectToLerp.transform.localEulerAngles.EqualPosition(wrapper.endRotation) && isTo && wrapper.didSetUp) {
						// Need to fix the end rotation in this case, since it is already equal to the end rotation.
						wrapper.objectToLerp.transform.localEulerAngles = wrapper.startRotation;
					}

					// Get the current object's rotation.
					Vector3 objectRotation = wrapper.objectToLerp.transform.localEulerAngles;

					// Calculate the local rotation depending on whether the isRelative is on or not.
					Vector3 fromToRotation = wrapper.isRelative ? new Vector3(wrapper.rotation.x + objectRotation.x, wrapper.rotation.y + objectRotation.y, wrapper.rotation.z + objectRotation.z) : wrapper.rotation;

					// Set the correct start and end rotation.
					wrapper.startRotation = isTo ? wrapper.objectToLerp.transform.localEulerAngles : fromToRotation;
					wrapper.endRotation = isTo ? fromToRotation : wrapper.objectToLerp.transform.localEulerAngles;
				}

				// Setup the coloring.
				if (wrapper.animationType.Equals(AnimationType.Color)) {
					// We could use graphic for all of these, but not for the materials, so they are simply added to the object's switch statement like below.
					// Since images have priority over materials it could very well be that an object has both an image and a material.
					// So first we check if there are items in the lerp objects, in this case only one is supported.
					Color objectColor = new Color();
					if (wrapper.lerpChildMaterials.Count > 0) {
                        objectColor = MaterialColorHelper.GetColor(wrapper.lerpChildMaterials[0], wrapper.materialId);
					}
					else if (wrapper.lerpChildImages.Count > 0) {
						objectColor = wrapper.lerpChildImages[0].color;
					}
					else if (wrapper.lerpChildRawImages.Count > 0) {
						objectColor = wrapper.lerpChildRawImages[0].color;
					}
					else if (wrapper.lerpChildTexts.Count > 0) { // Text has a color too
						objectColor = wrapper.lerpChildTexts[0].color;
					}

					if (wrapper.animationColorType.Equals(AnimationColorType.Fade)) { // Alpha fading
						if (objectColor.a.EqualPosition(wrapper.endAlpha) && isTo && wrapper.didSetUp) {
							// Need to fix the alpha in this case, since it is already equal to the end color alpha.
							objectColor.a = wrapper.startAlpha;
						}

						wrapper.startAlpha = isTo ? objectColor.a : wrapper.alpha;
						wrapper.endAlpha = isTo ? wrapper.alpha : objectColor.a;
					}
					else { // Color & HueShift
						// Set the correct object color if the object is equal to the end color, and animating the other way around this gives an error above.
						if (objectColor == wrapper.endColor && isTo && wrapper.didSetUp) {
							objectColor = wrapper.startColor;
						}

						// Set the correct start and end colors.
						wrapper.startColor = isTo ? objectColor : wrapper.color;
						wrapper.endColor = isTo ? wrapper.color : objectColor;

						// With the hueshift we must set the starthuecolor too.
						if (wrapper.animationColorType.Equals(AnimationColorType.HueShift)) {
							wrapper.startHueColor = objectColor;
						}
					}
				}

				wrapper.didSetUp = true;
			}
		}

		/// <summary>
		/// Raises the disable event and stops and resets the animation if it has been used.
		/// </summary>
		void OnDisable() {
			if (hasBeenCalled) {
				StopAnimation(animationWrapper);
				ResetAnimation(animationWrapper);
			}
		}

		/// <summary>
		/// Reset this animation, stop until done and do animations.
		/// </summary>
		/// <param name="backwards">If set to <c>true</c> backwards.</param>
		public void Reset(bool backwards = false) {
			StopAnimation(animationWrapper);
			ResetAnimation(animationWrapper);
			FinishAnimation(animationWrapper, backwards);
		}

		/// <summary>
		/// Reset some multi lerp animations.
		/// </summary>
		/// <param name="wrapper">Wrapper.</param>
		public void MultiLerpDisable(AlrenixAnimationWrapper wrapper) {
			FinishAnimation(wrapper, false);
			StopAnimation(wrapper);
			ResetAnimation(wrapper);
		}

		/// <summary>
		/// Resets all lerp animations to their start values, and stop all coroutines so they can not affect the start values of the current object.
		/// </summary>
		public void ResetAnimation(AlrenixAnimationWrapper wrapper) {
			hasBeenCalled = false;
			if (wrapper != null) {
				if (wrapper.objectToLerp == null) { // Eg. exits the level and the object is destroyed, so can't reset it anymore
					return;
				}

				bool isTo = wrapper.animationToOrFrom.Equals(ToOrFrom.TO);
				if (wrapper.animationType.Equals(AnimationType.Position)) {
					if (!wrapper.animationPositionType.Equals(AnimationPositionType.PointToPoint)) { // we dont need to reset this kind of position
						wrapper.objectToLerp.transform.position = isTo ? wrapper.startPos : wrapper.endPos;
					}

					if (wrapper.animationPositionType.Equals(AnimationPositionType.UI_Point)) {
						wrapper.rectTransform.anchoredPosition = isTo ? wrapper.UI_StartPosition : wrapper.UI_EndPosition;
					}
				}

				if (wrapper.animationType.Equals(AnimationType.Rotation)) {
					wrapper.objectToLerp.transform.localEulerAngles = isTo ? wrapper.startRotation : wrapper.endRotation;
				}

				if (wrapper.animationType.Equals(AnimationType.Scale)) {
					wrapper.objectToLerp.transform.localScale = isTo ? wrapper.startScale : wrapper.endScale;
				}

				if (wrapper.animationType.Equals(AnimationType.Color)) {
					// Get which color we need to use for the base color for our current objectColor
					Color objectColor = isTo ? wrapper.startColor : wrapper.endColor;

					// Alpha requires a different coloring method to prevent the objects color channels from being corrupted
					if (wrapper.animationColorType.Equals(AnimationColorType.Fade)) {
						if (wrapper.lerpChildMaterials.Count > 0) {
                            objectColor = MaterialColorHelper.GetColor(wrapper.lerpChildMaterials[0], wrapper.materialId);
						}
						else if (wrapper.lerpChildImages.Count > 0) {
							objectColor = wrapper.lerpChildImages[0].color;
						}
						else if (wrapper.lerpChildRawImages.Count > 0) {
							objectColor = wrapper.lerpChildRawImages[0].color;
						}
						else if (wrapper.lerpChildTexts.Count > 0) {
							objectColor = wrapper.lerpChildTexts[0].color;
						}

						float newAlpha = isTo ? wrapper.startAlpha : wrapper.endAlpha;
						objectColor.a = newAlpha;
					}

					if (wrapper.lerpChildMaterials.Count > 0) {
                        MaterialColorHelper.SetColor(wrapper.lerpChildMaterials[0], objectColor, wrapper.materialId);
					}
					else if (wrapper.lerpChildImages.Count > 0) {
						wrapper.lerpChildImages[0].color = objectColor;
					}
					else if (wrapper.lerpChildRawImages.Count > 0) {
						wrapper.lerpChildRawImages[0].color = objectColor;
					}
					else if (wrapper.lerpChildTexts.Count > 0) {
						wrapper.lerpChildTexts[0].color = objectColor;
					}
				}
			}
		}
		#endregion MonoBehaviour

		#region Animate functions
		/// <summary>
		/// Animates with a delay.
		/// </summary>
		public override void DoAnimate() {
			DOAnimate(true);
		}

		/// <summary>
		/// Does animate backwards with a delay.
		/// </summary>
		public override void DoAnimateBackwards() {
			DOAnimate(true, true);
		}

		/// <summary>
		/// Animates without a delay.
		/// </summary>
		public override void DoAnimateWithoutDelay() {
			DOAnimate(false);
		}

		/// <summary>
		/// Does animate backwards without a delay.
		/// </summary>
		public override void DoAnimateBackwardsWithoutDelay() {
			DOAnimate(false, true);
		}

		/// <summary>
		/// Does animate backwards with a new delay.
		/// </summary>
		/// <param name="delay">Delay.</param>
		public override void DoAnimateBackwardsWithNewDelay(float delay) {
			DOAnimate(true, true, delay, true);
		}

		/// <summary>
		/// This is the main start animate function.
		/// </summary>
		/// <param name="isBackwards">If set to <c>true</c> animation is going from TO to FROM instead of the other way around.</param>
		/// <param name="animateWithDelay">If set to <c>true</c> animate with delay. Only set this to false when you get in trouble with animation lerping.</param>
		/// <param name="overrideDelay">Overrides the delay set in the animator settings.</param>
		/// <param name="isOverrideDelay">Is the delay overridden or not.</param>
		/// <param name="wrapper">Wrapper.</param>
		public void DOAnimate(bool animateWithDelay = true, bool isBackwards = false, float overrideDelay = 0, bool isOverrideDelay = false, AlrenixAnimationWrapper wrapper = null) {
			AlrenixAnimationWrapper passedWrapper = wrapper == null ? animationWrapper : wrapper;

			// Initialise this animator
			hasBeenCalled = true;

			// Only animate active objects while the animation handler exists
			if (!passedWrapper.objectToLerp.activeInHierarchy || Utility.Singleton<AlrenixAnimationHandler>.Instance == null) {
				return;
			}

			// Do the initialising of the child objects
			if (passedWrapper.applyToChildren) {
				passedWrapper.InitApplyToChildren();
			}

			// Let's refresh the data if it's a to animation
			if (passedWrapper.animationToOrFrom.Equals(ToOrFrom.TO)) {
				SetAnimationData(passedWrapper);
			}

			// Set up start animations
			if (passedWrapper.StartAnimations.Length > 0) {
				for (int i = 0; i < passedWrapper.StartAnimations.Length; i++) {
					if (passedWrapper.StartAnimations[i].animationWrapper.animationToOrFrom.Equals(ToOrFrom.TO)) {
						SetAnimationData(passedWrapper.StartAnimations[i].animationWrapper);
					}
					Utility.Singleton<AlrenixAnimationHandler>.Instance.SetupLerp(passedWrapper.StartAnimations[i].animationWrapper, isBackwards);
				}
			}

			// Set up the current coroutines
			Utility.Singleton<AlrenixAnimationHandler>.Instance.SetupLerp(passedWrapper, isBackwards);

			// Reset the current loops
			passedWrapper.isDone = false;
			passedWrapper.currentLoops = 0;

			// Reset the current lerps
			if (passedWrapper.currentLerps != null && passedWrapper.currentLerps.Count > 0) {
				StopCoroutines(passedWrapper.currentLerps);
			}

			bool delayIsOverride = (passedWrapper.startDelay > 0 || ((overrideDelay > 0) && isOverrideDelay));

			if (delayIsOverride && animateWithDelay) {
				passedWrapper.currentLerps.Add(StartCoroutine(LerpWithDelay(isBackwards, passedWrapper, isOverrideDelay ? overrideDelay : passedWrapper.startDelay)));
			}
			else {
				StartAnimating(isBackwards, passedWrapper);
			}
		}


		/// <summary>
		/// Does the start looping of the current animation
		/// </summary>
		/// <param name="withDelay">If set to <c>true</c> use a delay with any animation.</param>
		/// <param name="isBackwards">If set to <c>true</c> animation is going from TO to FROM instead of the other way around.</param>
		void DoLoop(bool withDelay = true, bool isBackwards = false, AlrenixAnimationWrapper wrapper = null) {
			if (wrapper == null) {
				wrapper = animationWrapper;
			}

			// Only loop active objects while the animation handler exists
			if (!wrapper.objectToLerp.activeInHierarchy || Utility.Singleton<AlrenixAnimationHandler>.Instance == null) {
				return;
			}

			// set this back to false just in case
			wrapper.isDone = false;

			if ((wrapper.startDelay > 0) && withDelay) {
				wrapper.currentLerps.Add(StartCoroutine(LerpWithDelay(isBackwards, wrapper, wrapper.startDelay)));
			}
			else {
				StartAnimating(isBackwards, wrapper);
			}
		}

		/// <summary>
		/// Lerps with a delay set in the  wrapper
		/// </summary>
		IEnumerator LerpWithDelay(bool isBackwards, AlrenixAnimationWrapper wrapper, float overrideDelay) {
			// Delay
			float curDelay = 0;

			// Wait for the animation
			while (curDelay < overrideDelay) {
				yield return null;

				curDelay += Time.deltaTime;
			}

			StartAnimating(isBackwards, wrapper);
		}

		/// <summary>
		/// Starts the animation of the current animation.
		/// </summary>
		/// <param name="isBackwards">Is the current animation backwards also called to -> from?.</param>
		void StartAnimating(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			wrapper.currentLoops++;

			// Stop old lerps
			if (wrapper.currentLerps != null && wrapper.currentLerps.Count > 0) {
				StopCoroutines(wrapper.currentLerps);
			}

			// Callback for starting the animation
			if (wrapper.OnStarted != null) {
				wrapper.OnStarted.Invoke();
			}

			switch (wrapper.animationType) {
				case AnimationType.Color:
					DoColorAnimation(isBackwards, wrapper);
					break;
				case AnimationType.Position:
					DoPositionAnimation(isBackwards, wrapper);
					break;
				case AnimationType.Rotation:
					DoRotationAnimation(isBackwards, wrapper);
					break;
				case AnimationType.Scale:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.Scale(this, wrapper, isBackwards)));
					break;
				default:
					break;
			}

			// Start the sub animations if there are any available
			if (wrapper.StartAnimations.Length > 0) {
				wrapper.PlayAnimationSequence(wrapper.StartAnimations);
			}
		}
		#endregion Animate functions

		#region Animation types
		/// <summary>
		/// Determines the active color animation.
		/// </summary>
		void DoColorAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			switch (wrapper.animationColorType) {
				case AnimationColorType.ColorShift:
					DoColorShiftAnimation(isBackwards, wrapper);
					break;
				case AnimationColorType.Fade:
					DoFadeAnimation(isBackwards, wrapper);
					break;
				case AnimationColorType.HueShift:
					DoHueShiftAnimation(isBackwards, wrapper);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Does the alpha fading on multiple images and material Colors that are used.
		/// </summary>
		void DoFadeAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			// Never use default colors like in this function, just use materials and images.
			// Both are possible at once, because they are different to an Image, only an array of materials can have priority,
			// but this class supports only 1 active color.
			for (int i = 0; i < wrapper.lerpChildImages.Count; i++) {
				wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.FadeImage(this, wrapper, isBackwards, i == 0, wrapper.lerpChildImages[i])));
			}

			for (int i = 0; i < wrapper.lerpChildRawImages.Count; i++) {
				wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.FadeImage(this, wrapper, isBackwards, i == 0, wrapper.lerpChildRawImages[i])));
			}

			for (int i = 0; i < wrapper.lerpChildMaterials.Count; i++) {
				wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.FadeOtherMaterial(this, wrapper, isBackwards, i == 0, wrapper.lerpChildMaterials[i], wrapper.lerpChilds[i])));
			}

			for (int i = 0; i < wrapper.lerpChildTexts.Count; i++) {
				wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.FadeText(this, wrapper, isBackwards, i == 0, wrapper.lerpChildTexts[i])));
			}
		}

		/// <summary>
		/// Does the color shift animation, shows the other color and goes back.
		/// </summary>
		void DoColorShiftAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			switch (wrapper.animationColorShiftType) {
				case AnimationColorShiftType.Material:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.ColorShift(this, wrapper, isBackwards)));
					break;
				case AnimationColorShiftType.Text:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.ColorShiftText(this, wrapper, isBackwards)));
					break;
				case AnimationColorShiftType.Image:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.ColorShiftImage(this, wrapper, isBackwards)));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Does the hue shift animation, shows a array of colors with a hue shift in between.
		/// </summary>
		void DoHueShiftAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			switch (wrapper.animationColorShiftType) {
				case AnimationColorShiftType.Material:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.HueShift(this, wrapper, isBackwards)));
					break;
				case AnimationColorShiftType.Text:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.HueShiftText(this, wrapper, isBackwards)));
					break;
				case AnimationColorShiftType.Image:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.HueShiftImage(this, wrapper, isBackwards)));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Does the position animation set by the user.
		/// </summary>
		void DoPositionAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			// if true > From to current
			// if false > Current to to
			switch (wrapper.animationPositionType) {
				case AnimationPositionType.Force:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpPositionWithForce(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.ForceWithCurve:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpPositionWithForceCurve(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.PointToPoint:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpPositionPointToPoint(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.Point:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpPositionFromObjectTo(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.ObjectWithOffset:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpPositionToTargetWithOffset(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.UI_PointToPoint:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpUIPositionPointToPoint(this, wrapper, isBackwards)));
					break;
				case AnimationPositionType.UI_Point:
					wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpUIPositionPointToPoint(this, wrapper, isBackwards)));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Does the rotation animation.
		/// </summary>
		void DoRotationAnimation(bool isBackwards, AlrenixAnimationWrapper wrapper) {
			wrapper.currentLerps.Add(StartCoroutine(Utility.Singleton<AlrenixAnimationHandler>.Instance.LerpRotationVectorTo(this, wrapper, isBackwards)));
		}
		#endregion Animation types

		#region Public stop and finish methods.
		/// <summary>
		/// Stops the animation so that the animation stops.
		/// </summary>
		public bool StopAnimation(AlrenixAnimationWrapper wrapper = null) {
			if (wrapper == null) {
				wrapper = animationWrapper;
			}
			wrapper.isDone = true;

			if (wrapper != null) {
				StopCoroutines(wrapper.currentLerps);
			}
			else {
				StopCoroutines(animationWrapper.currentLerps);
			}

			// Stop the physics force when animating with a rigidbody force.
			if (wrapper.animationType.Equals(AnimationType.Position) &&
				wrapper.animationPositionType.Equals(AnimationPositionType.Force)) {
				wrapper.rigid.velocity = new Vector3(0, 0, 0);
			}

			return true;
		}

		/// <summary>
		/// The length of the animation, with or without its start delay.
		/// </summary>
		public float TotalDuration(bool withDelay) {
			return animationWrapper.duration + (withDelay ? animationWrapper.startDelay : 0);
		}

		/// <summary>
		/// Stops the coroutines in a specific list.
		/// </summary>
		public void StopCoroutines(List<Coroutine> coroutines) {
			for (int i = 0; i < coroutines.Count; i++) {
				if (coroutines[i] != null) {
					StopCoroutine(coroutines[i]);
				}
			}

			coroutines.Clear();
		}

		/// <summary>
		/// Finishes the animation and revert it to the other way around if the looptype is set to Reverse.
		/// </summary>
		public void FinishAnimation(AlrenixAnimationWrapper wrapper, bool isBackwards) {
			wrapper.isDone = true;

			// Check if we should do a repeat for the animations
			if (wrapper.currentLoops < wrapper.amountOfLoops || wrapper.amountOfLoops == -1) {
				if (wrapper.loopType.Equals(LoopType.Restart)) {
					DoLoop(wrapper.loopWithDelay, isBackwards, wrapper);
				}
				else { // Reverse, which is the other way around
					DoLoop(wrapper.loopWithDelay, !isBackwards, wrapper);
				}
			}

			// Play the next animation in line if there are any available
			if (wrapper.FinishAnimations.Length > 0) {
				wrapper.PlayAnimationSequence(wrapper.FinishAnimations);
			}

			// Callback for finishing the animation
			if (wrapper.OnFinished != null) {
				wrapper.OnFinished.Invoke();
			}
		}
		#endregion Public stop and finish methods.
	}
}
