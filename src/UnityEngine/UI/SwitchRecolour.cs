/*
 * Drives a two-state switch. A tap toggles it and a sideways drag sets it on or off. Each change
 * plays the matching AudioToggleTrigger sound and starts a tagged fade between the switch's two
 * panel colours. FixedUpdate snaps the colour to the current state whenever hasChanged is cleared,
 * as NewTheme does.
 */
using System.Collections.Generic;
using Alrenix.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MovementEffects;

namespace UnityEngine.UI {
public class SwitchRecolour : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler,
	IPointerEnterHandler,
	IPointerExitHandler, IPointerUpHandler, IPointerDownHandler {
	public Switch switchObject;

	[Range(0f, 1f)]
	public float leftAlphaValue;

	public float swipeDistance;

	[HideInInspector]
	public bool hasChanged;

	private float startPosX;
	private bool isDragging;
	/// <summary>
	/// With minDragTime at zero, the first OnDrag call already marks the press as a drag.
	/// </summary>
	private float minDragTime = 0.0f;
	private float curDragTime = 0.0f;

	private void Start() {
	}

	private void FixedUpdate() {
		if (!hasChanged) {
			hasChanged = true;
			if (switchObject.isOn) {

				switchObject.graphic.color = switchObject.PanelColor[0];
			}
			else {

				switchObject.graphic.color = switchObject.PanelColor[1];
			}
		}
	}

	private void NewTheme() {
		hasChanged = false;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		startPosX = eventData.pressPosition.x;
	}

	public void OnDrag(PointerEventData eventData) {
        if (curDragTime < minDragTime)
        {
            curDragTime += Time.deltaTime;
        }   
        else
        {
            isDragging = true;
        }
		// With startPosX 100 and swipeDistance 20, a position right of 120 switches on, and one left
		// of 80 switches off. The isOn checks keep repeated drag events from firing again.
		if (eventData.position.x > startPosX + (swipeDistance)) {
			if (!switchObject.isOn) {

				ValueChanged(true);
				GetComponent<AudioToggleTrigger>().PlaySound(true);
			}
		}
		else if (eventData.position.x < startPosX - swipeDistance && switchObject.isOn) {
			ValueChanged(false);
			GetComponent<AudioToggleTrigger>().PlaySound(false);
		}
	}

	public void OnEndDrag(PointerEventData eventData) { }

	public void OnPointerClick(PointerEventData eventData) {
	}

	public void OnPointerEnter(PointerEventData eventData) { }

	public void OnPointerExit(PointerEventData eventData) { }

	public void OnPointerDown(PointerEventData eventData) {
	}

	public void OnPointerUp(PointerEventData eventData) {
		// A press that produced drag events is not a tap. Clearing isDragging lets the next press
		// start fresh.
		if (!isDragging) {
			ValueChanged(!switchObject.isOn);
			GetComponent<AudioToggleTrigger>().PlaySound(switchObject.isOn);
		}

		isDragging = false;
	}

	public void ValueChanged(bool newValue) {
		switchObject.isOn = newValue;
		// Killing the tag first stops an earlier fade from overwriting the new one.
		Timing.KillCoroutines("Recolour");
		Timing.RunCoroutine(
			DoRecolour(switchObject.PanelColor[newValue ? 1 : 0], switchObject.PanelColor[newValue ? 0 : 1]),
			Segment.Update, "Recolour");
	}

	private IEnumerator<float> DoRecolour(Color startColor, Color endColor) {
		float completion = 0f;

		// Completion rises by 0.1 every 0.01 seconds, about eleven steps. The final assignment
		// pins the exact end colour because the float steps need not land on 1.
		while (completion <= 1f) {

			switchObject.graphic.color = Color.Lerp(startColor, endColor, completion);
			completion += 0.1f;
			yield return Timing.WaitForSeconds(0.01f);
		}

		switchObject.graphic.color = endColor;
	}
}
}
