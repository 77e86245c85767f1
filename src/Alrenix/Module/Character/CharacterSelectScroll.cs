/*
 * Drag-driven horizontal scroller whose position is the RectTransform's offsetMin.x, the negative
 * of a SnapPoints value. Dragging moves it directly. On release it coasts on a velocity that
 * decays by 0.9 per frame until below 100, then eases 10% per frame toward the nearest snap point.
 * Every frame it clamps to the first and last snap points and moves CharacterHolder in world x in
 * step with the scroll.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

using Alrenix.Module.Character;
using Alrenix.StackJump.UI;

namespace Alrenix.Module.Character {
    public class CharacterSelectScroll : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

        /// <summary>
        /// Target offsetMin.x, clamped between -last snap point and 0.
        /// </summary>
        private float destination;

        /// <summary>
        /// Pointer x at the last drag event; vel is the release speed in pixels per second.
        /// </summary>
        private float pos;
        private float vel;

        private RectTransform rectTransform;

        /// <summary>
        /// Cleared in Update once the panel reports this character as current.
        /// </summary>
        public CharacterItem scrollTarget;

        bool isDragging = false;
        /// <summary>
        /// Stays true after release while the scroll is still coasting on vel.
        /// </summary>
        bool isMoving = false;

        private bool enableScroll = true;
        

        public List<float> SnapPoints;

        void OnEnable() {
            enableScroll = true;
        }

        public void DisableScroll() {
            enableScroll = false;
        }

        /// <summary>
        /// Returns the negated snap point closest to x. The strict comparison lets earlier points
        /// win ties, and an empty list returns 0.
        /// </summary>
        public float GetNearestX(float x) {
            float closest = 1e+35f;
            float target = 0;
           for (int i = 0; i < SnapPoints.Count; i++) {
                float difference = Mathf.Abs(-SnapPoints[i] - x);
                if (difference < closest) {
                    closest = difference;
                    target = -SnapPoints[i];
                }
           }
           return target;
        }

        /// <summary>
        /// Same search, returning the index; an empty list returns -1.
        /// </summary>
        public int GetNearestID(float x) {
            float closest = 1e+35f;
            int target = -1;
           for (int i = 0; i < SnapPoints.Count; i++) {
                float difference = Mathf.Abs(-SnapPoints[i] - x);
                if (difference < closest) {
                    closest = difference;
                    target = i;
                }
           }
           return target;
        }

        /// <summary>
        /// Clamps the target to [-last snap, 0]. Only instant moves write offsetMin here; otherwise
        /// Update eases toward destination once coasting has stopped.
        /// </summary>
        public void GoToCharacterID(int id, bool instant = false) {
            destination = -SnapPoints[id];
            if (destination > 0) {
                destination = 0;
            } else if (destination < -SnapPoints[SnapPoints.Count-1]) {
                destination = -SnapPoints[SnapPoints.Count-1];
            }

            if (instant) {
                if (rectTransform == null) {
                    rectTransform = GetComponent<RectTransform>();
                }

                rectTransform.offsetMin = new Vector2(destination, rectTransform.offsetMin.y);
            }
        }

        public void OnBeginDrag(PointerEventData eventData) {
            if (!enableScroll) return;
            isDragging = true;
            isMoving = true;
            pos = eventData.position.x;
        }

        public void OnDrag(PointerEventData eventData) {
            if (!enableScroll) return;
            // Positive when the pointer moved left since the last event; subtracting it moves the
            // content along with the finger.
            float difference = pos - eventData.position.x;
            
            rectTransform.offsetMin -= new Vector2(difference, 0);
            
            pos = eventData.position.x;

            isDragging = true;
        }

        public void OnEndDrag(PointerEventData eventData) {
            float difference = pos - eventData.position.x;

            // The last frame's movement becomes the throw speed: 12 px over 0.016 s gives 750.
            // Update subtracts vel times deltaTime, so the content keeps moving the same way.
            vel = difference / Time.deltaTime;
            isDragging = false;
        }

        private void SetDestination() {
            float nearestX = GetNearestX(rectTransform.offsetMin.x);
            destination = nearestX;

            if (destination > 0) {
                destination = 0;
            } else if (destination < -SnapPoints[SnapPoints.Count-1]) {
                destination = -SnapPoints[SnapPoints.Count-1];
            }
        }

        public void ForceUpdate() {
            Update();
        }

        void Update () {
            if (CharacterSelect.instance.panel.GetCurrentCharacterItem() == scrollTarget) scrollTarget = null;

            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }

            // Past either end the position snaps back to that end and the velocity is dropped.
            if (-rectTransform.offsetMin.x < SnapPoints[0]) {
                // hit left
                rectTransform.offsetMin = new Vector2(-SnapPoints[0], rectTransform.offsetMin.y);
                vel = 0;
            } else if (-rectTransform.offsetMin.x > SnapPoints[SnapPoints.Count - 1]) {
                // hit right
                rectTransform.offsetMin = new Vector2(-SnapPoints[SnapPoints.Count - 1], rectTransform.offsetMin.y);
                vel = 0;
            } else {
                if (isDragging) {
                    // Same world scale as Reload uses for the models: offsetMin.x -400 with
                    // spacing 400 puts the holder at x -3, bringing the model at local x 3 back to
                    // world x 0.
                    CharacterHolder.instance.transform.position = new Vector3((rectTransform.offsetMin.x / (SnapPoints[1] - SnapPoints[0]) * 3), 0, 0);
                } else {
                    if (!isMoving) {
                        // Moves 10% of the remaining distance each frame: from -350 toward -400
                        // the next value is -355.
                        float nextX = rectTransform.offsetMin.x * 0.9f + destination * 0.1f;
                        rectTransform.offsetMin = new Vector2(nextX, rectTransform.offsetMin.y);
                        
                    } else {
                        SetDestination();
                        vel *= 0.9f;
                        // Below 100 px/s coasting stops and easing to the nearest snap point takes
                        // over.
                        if (Mathf.Abs(vel) < 100) {
                            isMoving = false;
                            SetDestination();
                        }
                        rectTransform.offsetMin -= new Vector2(vel * Time.deltaTime, 0);
                    }
                    CharacterHolder.instance.transform.position = new Vector3((rectTransform.offsetMin.x / (SnapPoints[1] - SnapPoints[0]) * 3), 0, 0);
                }
            }
        }
    }
}
