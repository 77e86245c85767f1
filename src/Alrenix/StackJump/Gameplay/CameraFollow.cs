/*
 * Drives the gameplay camera through three moves. goUp raises and tilts the camera behind the
 * player as the platform count grows. moveOut pulls it back to frame a given bounds, and
 * moveOutRevive does the same while recording the earlier pose for ResetCameraRevive. The
 * movingOut flag blocks new goUp calls and ends a running one, and upRoutineID stops any older
 * goUp coroutine once a newer one starts. Start captures the initial pose and fog distances, which
 * resetDistance and revertCameraChanges restore, and the pull-backs push the fog back by as far as
 * the camera retreats.
 */
using System.Collections;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Level;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace Alrenix.StackJump.Gameplay
{

    //Class to manage the movement of the camera
    public class CameraFollow : MonoBehaviour
    {

        public static CameraFollow instance;
        public AnimationCurve cameraMoveUpCurve;
        public float cameraMoveUpTime;
        public AnimationCurve finalMoveOutCurve;
        public float finalMoveOutTime;
        /// <summary>
        /// Added to the computed pull-back position, so the default places the camera a further
        /// 12.806 units toward negative z.
        /// </summary>
        public Vector3 offset = new Vector3(0, 0, -12.806f);
        public float rotationDamping;
        public float maxXRotation = 10;
        private float targetRotation;
        /// <summary>
        /// The tilt grows linearly from 0 at minimumPlatformsForRotation platforms up to
        /// maxXRotation once the count exceeds that minimum by this many.
        /// </summary>
        public float maxPlatformsForRotation = 20;
        public int minimumPlatformsForRotation = 5;

        private IEnumerator goUpCoroutine;
        private Vector3 startPos;
        private Quaternion startRot;
        /// <summary>
        /// Absolute z distance from camera to player at Start. goUpCoor uses it as the orbit radius
        /// in z.
        /// </summary>
        private float startingZPos;
        private Vector3 finalDistance = Vector3.zero;
        private readonly Vector3 zero = Vector3.zero;
        private float cameraFogStart;
        private float cameraFogEnd;

        private Vector3 revivePosition;
        private Quaternion reviveRotation;
        public float reviveFogStart;
        public float reviveFogEnd;
        public bool movingOut;

        /// <summary>
        /// Incremented on each goUp. A goUpCoor whose id no longer matches leaves its loop.
        /// </summary>
        int upRoutineID = 0;
        
        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            startPos = transform.position;
            startRot = transform.rotation;

            startingZPos = Mathf.Abs(startPos.z - Player.Instance.transform.position.z);
            cameraFogStart = RenderSettings.fogStartDistance;
            cameraFogEnd = RenderSettings.fogEndDistance;
        }

        //Resets the camera to it's starting position
        public void resetDistance()
        {
            if (goUpCoroutine != null) StopCoroutine(goUpCoroutine);
            finalDistance = zero;
            targetRotation = 0;
            transform.position = startPos;
            transform.rotation = startRot;
            revertCameraChanges();

            GL.InvalidateState();
        }

        public void revertCameraChanges()
        {
            RenderSettings.fogStartDistance = cameraFogStart;
            RenderSettings.fogEndDistance = cameraFogEnd;
        }

        public void ResetCameraRevive()
        {
            // Restores the pose and fog recorded when moveOutRevive began. Before any
            // moveOutRevive has run, these fields hold their defaults.
            transform.position = revivePosition;
            transform.rotation = reviveRotation;

            RenderSettings.fogStartDistance = reviveFogStart;
            RenderSettings.fogEndDistance = reviveFogEnd;

        }

        IEnumerator moveOut(float time)
        {
            movingOut = true;

            // Read once, so a change to the time modifier during the move is not picked up. It
            // must be positive for the timer to reach time.
            float TimeMod = GameManager.instance.GetTimeMod();

            Vector3 startingPosition = transform.position;
            Quaternion startingRotation = transform.rotation;

            // Fog shifts by how far the camera retreats: moving from z -12 to a target of -40
            // gives deltaZ 28, so a fog start of 10 ends at 38. Both lerps start from the
            // Start-time fog values, not the current ones.
            float deltaZ = transform.position.z - finalDistance.z;
            float fogStartTarget = cameraFogStart + deltaZ;
            float fogEndTarget = cameraFogEnd + deltaZ;
            Debug.LogFormat("fogStart {0} fogEnd {1} deltaZ {2}", cameraFogStart, cameraFogEnd, deltaZ);

            float timer = 0;


            while (timer < time)
            {

                float delta = finalMoveOutCurve.Evaluate(timer / time);

                transform.position = Vector3.Lerp(startingPosition, finalDistance, delta);

                transform.rotation = Quaternion.Lerp(startingRotation, Quaternion.identity, delta);

                RenderSettings.fogStartDistance = Mathf.Lerp(cameraFogStart, fogStartTarget, delta);
                RenderSettings.fogEndDistance = Mathf.Lerp(cameraFogEnd, fogEndTarget, delta);

                timer += Time.deltaTime * TimeMod;
                yield return null;
            }

            // The last curve sample can fall short of 1, so the final pose and fog are set exactly
            // here.
            RenderSettings.fogStartDistance = fogStartTarget;
            RenderSettings.fogEndDistance = fogEndTarget;
            transform.position = finalDistance;
            transform.rotation = Quaternion.identity;
            movingOut = false;

            GameManager.instance.unhideButton();

        }


        IEnumerator moveOutRevive(float time)
        {
            movingOut = true;

            float TimeMod = GameManager.instance.GetTimeMod();

            Vector3 startingPosition = transform.position;
            Quaternion startingRotation = transform.rotation;
            // Recorded before moving, so ResetCameraRevive can return to this pose and fog.
            revivePosition = transform.position;
            reviveRotation = transform.rotation;

            reviveFogStart = RenderSettings.fogStartDistance;
            reviveFogEnd = RenderSettings.fogEndDistance;

            float deltaZ = transform.position.z - finalDistance.z;
            float fogStartTarget = cameraFogStart + deltaZ;
            float fogEndTarget = cameraFogEnd + deltaZ;
            Debug.LogFormat("fogStart {0} fogEnd {1} deltaZ {2}", cameraFogStart, cameraFogEnd, deltaZ);

            float timer = 0;


            while (timer < time)
            {

                float delta = finalMoveOutCurve.Evaluate(timer / time);

                transform.position = Vector3.Lerp(startingPosition, finalDistance, delta);

                transform.rotation = Quaternion.Lerp(startingRotation, Quaternion.identity, delta);

                RenderSettings.fogStartDistance = Mathf.Lerp(cameraFogStart, fogStartTarget, delta);
                RenderSettings.fogEndDistance = Mathf.Lerp(cameraFogEnd, fogEndTarget, delta);

                timer += Time.deltaTime * TimeMod;
                yield return null;
            }

            RenderSettings.fogStartDistance = fogStartTarget;
            RenderSettings.fogEndDistance = fogEndTarget;
            transform.position = finalDistance;
            transform.rotation = Quaternion.identity;
            movingOut = false;

            // On completion this raises the revive request event instead of calling unhideButton.
            GameEventManager.Instance.Notify("OnReviveRequestEvent", new GameEventArgs());

        }

        public void goUp()
        {
            // Calls made during a move-out are ignored. Otherwise the running rise is stopped and
            // replaced.
            if (!movingOut)
            {
                if (goUpCoroutine != null)
                    StopCoroutine(goUpCoroutine);

                goUpCoroutine = goUpCoor(++upRoutineID);
                StartCoroutine(goUpCoroutine);
            }
        }



        IEnumerator goUpCoor(int coid)
        {
            int platformsCountDiff = ChunksManager.instance.currentPlatformsCount - minimumPlatformsForRotation;
            // An integer difference divided by a float. With 15 platforms, minimum 5, max 20 and
            // maxXRotation 10, the ratio is 10/20 = 0.5, so tRot is 5 degrees. Fewer platforms
            // than the minimum clamp tRot to 0.
            float tRot = maxXRotation * Mathf.Clamp01(platformsCountDiff / maxPlatformsForRotation);
            float objPositionY = Player.Instance.transform.position.y;
            float objPositionZ = Player.Instance.transform.position.z;
            float timer = 0;

            // Orbits around the player. At tRot 0 the angle is -90 degrees, so y is startPos.y
            // plus the player's y, and z sits startingZPos behind the player. Tilting raises y on
            // a fixed radius of 12, while z uses startingZPos as its radius.
            float rad = Mathf.Deg2Rad * (tRot - 90);
            float y = startPos.y + Mathf.Cos(rad) * 12 + objPositionY;
            float z = Mathf.Sin(rad) * startingZPos + objPositionZ;

            while (timer < cameraMoveUpTime && !movingOut && coid == upRoutineID)
            {
                float delta = cameraMoveUpCurve.Evaluate(timer / cameraMoveUpTime);
                var vec = transform.position;
                float sZ = vec.z;
                float sY = vec.y;
                // Each frame adds delta times the size of the remaining gap to the current value.
                // Abs makes the step non-negative, so y and z only increase. With y at 10, a
                // target of 12 and delta 0.5, the frame sets 11.
                vec.y = sY + Mathf.Abs(sY-y) * delta;
                vec.z = sZ + Mathf.Abs(sZ-z) * delta;
                transform.position = vec;

                timer += Time.deltaTime;

                var targetRot = Quaternion.Euler(tRot,transform.eulerAngles.y,transform.eulerAngles.z);
                // A Slerp by deltaTime times rotationDamping eases only the x angle toward tRot
                // and keeps the current y and z angles.
                transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * rotationDamping);

                yield return null;
            }
        }


        //Moves the camera out, after the game end
        public void moveOut(Bounds containerBounds, float time = 0)
        {
            if (time == 0) time = finalMoveOutTime;
            float opposite = containerBounds.size.y * 0.5f; // metà dell'altezza dell'oggetto
            float deg = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad; // FOV della camera in radianti
            // The distance at which half the bounds height fills half the vertical field of view.
            // A height of 20 with FOV 60 gives 10 / tan 30° ≈ 17.32.
            float adjacent = opposite / Mathf.Tan(deg); // calcolo della lunghezza del suo lato adiacente
            float platformHeigth = containerBounds.min.y + (containerBounds.size.y * 0.5f); // punto posto alla sua MetàAltezza piú la distanza fino al piano
            if (adjacent >= 0)
            {
                // x is kept, y is the bounds centre, and z is -adjacent in world space plus
                // offset, so 17.32 becomes -17.32 - 12.806 ≈ -30.13.
                finalDistance = new Vector3(transform.position.x, platformHeigth, -adjacent) + offset; // vettore di posizione risultante dal calcolo precedente

                if (goUpCoroutine != null)
                    StopCoroutine(goUpCoroutine);
                StartCoroutine(moveOut(time));
            }
            else // se la lunghezza del lato adiacente è minore di zero
            {
                // adjacent is negative only for a negative height or tangent. In that case no move
                // runs and unhideButton is called at once.
                GameManager.instance.unhideButton(); // mostra button continua
            }
        }

        public void moveOutRevive(Bounds containerBounds, float time = 0)
        {
            if (time == 0) time = finalMoveOutTime;
            float opposite = containerBounds.size.y * 0.5f;
            float deg = Camera.main.fieldOfView * 0.5f * Mathf.Deg2Rad;
            float adjacent = opposite / Mathf.Tan(deg);
            float platformHeigth = containerBounds.min.y + (containerBounds.size.y * 0.5f);
            if (adjacent >= 0)
            {
                finalDistance = new Vector3(transform.position.x, platformHeigth, -adjacent) + offset;

                if (goUpCoroutine != null)
                    StopCoroutine(goUpCoroutine);
                StartCoroutine(moveOutRevive(time));
            }
            else
            {
                GameEventManager.Instance.Notify("OnReviveRequestEvent", new GameEventArgs());
            }
        }

        public void StartAnimationFromCurrentPosition(string id)
        {
            // Every DOTweenAnimation component here is paused, and only those with this id re-read
            // their relative start from the current position.
            var anims = GetComponents<DOTweenAnimation>();
            foreach (var anim in anims)
            {
                anim.DOPause();
                if (anim.id == id)
                {
                    anim.ReEvaluateRelativeTweenStart();
                }
            }
            // DOTween.Restart by id targets every tween with that id, not just the ones on this
            // object. Passing true includes delays.
            DOTween.Restart(id, true);
        }

        public void SetZPosForAnimation(float zpos, string id)
        {
            var anims = GetComponents<DOTweenAnimation>();
            foreach (var anim in anims)
            {
                if (anim.id == id && anim.animationType == DOTweenAnimationType.Move)
                {
                    anim.endValueV3.z = zpos;
                }
            }
        }

    }

}
