/*
 * Moves one tower block along its schedule and hands it to the tower once it arrives. initialize
 * stores the PlatformValues, seeds the clock and sets the starting angle. Update then advances
 * that clock in real time while a run is live, turns the block at Speed after its start delay, and
 * calls Place once Distance is covered. Place acts only once, whether it is reached by arrival, by
 * the player's jump or by MoveToFinalPosition, and reports the block to ChunksManager, which may
 * end the run. GameOver halts motion and can drop the block along a curve, and Flash tints its
 * material toward white.
 */
using System.Collections;
using Alrenix.StackJump.Gameplay;
using UnityEngine;

namespace Alrenix.StackJump.Level
{
    // A block of the tower. Its pivot is on the tower axis; it waits until DelayAfterLevelStart, then turns
    // about the axis through Distance degrees at Speed to rest under the player (yaw 180).
    public class Platform : MonoBehaviour
    {
        /// <summary>
        /// Yaw in degrees at which a block rests; every angle is measured back from here.
        /// </summary>
        const float restAngle = 180f;

        /// <summary>
        /// Handed to ChunksManager.completionCheck when the block is placed.
        /// </summary>
        public int idx;
        public bool isFireball;
        public float targetX;

        PlatformValues values;
        float clock;
        /// <summary>
        /// Degrees covered so far, kept between 0 and Distance.
        /// </summary>
        float travelled;
        bool frozen;
        /// <summary>
        /// Set by a jump or by GameOver and never cleared here, unlike frozen.
        /// </summary>
        bool stopped;
        bool placed;
        /// <summary>
        /// Lets the base color be captured only once, so a flash started mid-flash does not take a
        /// partly white color as its base.
        /// </summary>
        bool hasBaseColor;
        Color baseColor;
        IEnumerator flashCoroutine;

        public void initialize(PlatformValues values, float startTime)
        {
            this.values = values;
            clock = startTime;
            travelled = 0;
            Vector3 pos = transform.localPosition;
            pos.y = ChunksManager.instance.currentPlatformY;
            transform.localPosition = pos;
            // With travelled at 0 the block starts Distance degrees from rest: Direction 1 and
            // Distance 90 give yaw 90, while Direction -1 gives 270.
            SetAngle();
        }

        void Update()
        {
            if (values == null || frozen || stopped || placed)
                return;
            // Returning before the clock advances means start delays do not elapse before the game
            // starts or during a revive wait.
            if (!GameManager.instance.gameStarted || Player.Instance.IsWaitingBeforeRevive() || Player.Instance.IsWaitingAfterRevive())
                return;

            // Same clock as ChunksManager: seconds since the run began, in real time.
            clock += Time.deltaTime / Time.timeScale;
            if (clock < values.DelayAfterLevelStart)
                return;

            // Derived from the clock rather than accumulated each frame. With DelayAfterLevelStart
            // 2, Speed 45 and Distance 90: a clock of 3 gives 45, and a clock of 5 gives 135,
            // which is clamped to 90.
            travelled = Mathf.Min(values.Distance, (clock - values.DelayAfterLevelStart) * values.Speed);
            SetAngle();
            if (IsDestinationReached())
                Place();
        }

        void SetAngle()
        {
            // Yaw is 180 - Direction * (Distance - travelled); Direction 1, Distance 90 and
            // travelled 45 give 135, reaching 180 at the end.
            transform.localRotation = Quaternion.Euler(0, restAngle - values.Direction * (values.Distance - travelled), 0);
        }

        void Place()
        {
            // Update, onPlayerJumped and MoveToFinalPosition can all lead here; only the first
            // call counts.
            if (placed)
                return;
            placed = true;

            // A fireball passes the player's spot and is not part of the tower.
            if (isFireball)
            {
                gameObject.SetActive(false);
                return;
            }

            ChunksManager.instance.platformOnPlace(gameObject);
            if (ChunksManager.instance.completionCheck(idx))
                GameManager.instance.runCompleted();
        }

        public void onPlayerJumped()
        {
            // Stops the block at its current angle and places it there, even partway through its
            // travel.
            stopped = true;
            Place();
        }

        public void MoveToFinalPosition()
        {
            if (values == null)
                return;
            travelled = values.Distance;
            SetAngle();
            Place();
        }

        public bool IsDestinationReached()
        {
            return values != null && travelled >= values.Distance;
        }

        public float GetDirection()
        {
            return values != null ? values.Direction : 0;
        }

        public void SetFrozen(bool frozen)
        {
            this.frozen = frozen;
        }

        public void GameOver()
        {
            stopped = true;
            // StartCoroutine needs an active object, so an inactive block does not fall.
            if (GameManager.instance.platformsShouldFall && gameObject.activeInHierarchy)
                StartCoroutine(Fall());
        }

        IEnumerator Fall()
        {
            AnimationCurve curve = GameManager.instance.stackFallAnimation;
            Keyframe[] keys = curve.keys;
            // The curve's last key sets the length; an empty curve gives 0, so the loop is skipped
            // and only the final position is set.
            float duration = keys.Length > 0 ? keys[keys.Length - 1].time : 0;
            Vector3 start = transform.localPosition;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                // Curve values are vertical offsets from the starting position, timed by scaled
                // deltaTime, unlike the clock.
                transform.localPosition = start + Vector3.up * curve.Evaluate(t);
                yield return null;
            }
            // The loop can stop short of the last key, so the end value is applied exactly.
            transform.localPosition = start + Vector3.up * curve.Evaluate(duration);
        }

        public void Flash()
        {
            // Stopping the previous flash keeps two coroutines from writing the color at once.
            if (flashCoroutine != null)
                StopCoroutine(flashCoroutine);
            flashCoroutine = DoFlash();
            StartCoroutine(flashCoroutine);
        }

        IEnumerator DoFlash()
        {
            Material material = GetComponent<Renderer>().material;
            if (!hasBaseColor)
            {
                baseColor = material.color;
                hasBaseColor = true;
            }

            float duration = ChunksManager.instance.blockFlashDuration;
            AnimationCurve curve = ChunksManager.instance.blockFlashCurve;
            for (float t = 0; t < duration; t += Time.deltaTime)
            {
                // The curve is read on progress from 0 to 1; a curve value of 0 shows the base
                // color and 1 shows white.
                material.color = Color.Lerp(baseColor, Color.white, curve.Evaluate(t / duration));
                yield return null;
            }
            material.color = baseColor;
        }
    }
}
