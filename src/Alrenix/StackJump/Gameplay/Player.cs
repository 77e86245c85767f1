/*
 * Drives the player character of a stack-jumping game: a jump raises the body along a curve and
 * brings it back, and each collision is judged as a safe landing, a death or a ground landing.
 * Jump starts the jump coroutine and clears iCanJump, while OnCollisionEnter stops that coroutine,
 * restores iCanJump and routes to onCollisionSuccess or onCollisionFailure. Safe landings feed
 * HandlePerfectJump, which compares each platform's Y rotation with the previous counted one to
 * build a tiered streak that adds score, effects, fever mode and stronger vibration. Failures go
 * to Death, which in endless mode can first freeze the game for one revive offer, answered through
 * the revive events subscribed in Start. canUpdate, jumpTimer, immediateJump and the two revive
 * waiting flags are the state these paths share.
 */
using System.Collections;
using Alrenix.Framework.Events;
using Alrenix.Framework.Utility;
using Alrenix.StackJump.Level;
using Alrenix.StackJump.LevelManager;
using Alrenix.StackJump.Themes;
using Alrenix.StackJump.UI;
using Alrenix.StackJump.FX;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

namespace Alrenix.StackJump.Gameplay
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// One tier of the perfect-jump streak: JumpCount decides when HandlePerfectJump moves past
        /// the tier, Score is added for each rewarded perfect landing while the tier is active, and
        /// Animation, which is newAnimation, is the effect played.
        /// </summary>
        [System.Serializable]
        public struct PerfectJumpSequence
        {
            public int JumpCount;
            public int Score;

            public GameObject oldAnimation;
            public GameObject newAnimation;

            public GameObject Animation => newAnimation;
        }

        /// <summary>
        /// Set in OnEnable to the most recently enabled Player, and Jump reads its Animator through
        /// it.
        /// </summary>
        public static Player Instance;

        public GameObject[] eyes;
        public AnimationCurve eyeAnimationCurve;
        public AnimationCurve jumpAnimationCurve;

        Rigidbody rb;

        [System.NonSerialized] public bool canUpdate; //determines if player and world can be interacted with

        private Animator _animator;
        /// <summary>
        /// Caches the Animator on first use, and if GetComponent finds none, the lookup repeats on
        /// every access.
        /// </summary>
        Animator animator
        {
            get
            {
                if (_animator == null){return _animator = GetComponent<Animator>();}
                else{return _animator;}
            }
        }

        /// <summary>
        /// Size of the sideways push Death applies when the player dies on a platform.
        /// </summary>
        public float collisionForce = 1500f;
        Collider playerCollider;

        private WaitForSeconds jumpDelay = new WaitForSeconds(0.3f);

        /// <summary>
        /// Handles to the running eye and jump coroutines, kept so a new call can stop the previous
        /// run before starting again.
        /// </summary>
        private IEnumerator changeEyeDirCoor;
        private IEnumerator jumpCoor;

        public float eyeMaxAngle = 40f;
        public float eyeTransitionTime = 1f; 
        public float jumpTransitionTime = 1f;
        /// <summary>
        /// Seconds a jump queued by runTimer stays valid before ignoreImmediateJump drops it.
        /// </summary>
        public float jumpQueueTimeout = 0.2f;
        /// <summary>
        /// Height added to the start y wherever the jump curve reads 1.
        /// </summary>
        public float jumpDelta = 1.3f;

        /// <summary>
        /// Pose captured in Start, which ReviveSuccesful restores before lifting the player onto
        /// the platform that killed it.
        /// </summary>
        Vector3 startPosition;
        Quaternion startRotation;

        /// <summary>
        /// Set by runTimer while airborne and used on the next safe or ground landing, or at the
        /// end of the jump coroutine, to jump again at once.
        /// </summary>
        bool immediateJump;

        /// <summary>
        /// Sign of the eye offset, taken from ChunksManager's platform direction, or 0 to bring the
        /// eyes back to rest.
        /// </summary>
        int lookDirection = 1;
        CameraFollow cameraFollow;

        /// <summary>
        /// Rest local x of each eye, cached in OnEnable so eye targets are measured from it and not
        /// from the current, possibly shifted, position.
        /// </summary>
        float[] eyesPositions;

        public bool IsWaitingBeforeRevive() => waitingBeforeRevive;
        public bool IsWaitingAfterRevive() => waitingAfterRevive;

        /// <summary>
        /// Progress of the current jump in seconds, 0 when grounded, which OnCollisionEnter reads
        /// to tell a rising player from a landing one.
        /// </summary>
        private float jumpTimer;

        [System.NonSerialized] public int jumpCount;
        [System.NonSerialized] public int perfectJumpCount;
        [System.NonSerialized] public int currencyCount;

        private List<GameObject> activeEffects;

        public List<PerfectJumpSequence> PerfectJumpSequences;

        /// <summary>
        /// Largest Y rotation difference in degrees that still counts as perfect, overwritten by
        /// StartGame with GameManager's PerfectJumpPrecision.
        /// </summary>
        [System.NonSerialized] public float perfectLenience = 0.48f;

        /// <summary>
        /// Rewarded streak length from which HandleJumpVibration switches to heavy vibration.
        /// </summary>
        int perfectJumpStreakToVibrate = 11;

        /// <summary>
        /// Platforms of the current perfect streak in landing order; the last entry detects a
        /// repeated landing on the same platform, and every entry flashes on each rewarded perfect
        /// jump.
        /// </summary>
        public List<Platform> Platforms;

        public GameObject PerfectJumpBonusText;
        public GameObject FeverModeEffect;

        /// <summary>
        /// Y rotation of the platform of the last counted landing, the baseline the next landing is
        /// compared against.
        /// </summary>
        float PerfectLastJumpX = 0;
        /// <summary>
        /// Landings counted within the active tier, set back to 0 when the tier advances or the
        /// streak breaks.
        /// </summary>
        int PerfectJumpCounter = 0;
        /// <summary>
        /// Index into PerfectJumpSequences of the active tier.
        /// </summary>
        int PerfectJumpActiveSequence = 0;
        /// <summary>
        /// Length of the current streak, including its first landing, which earns no reward.
        /// </summary>
        public int PerfectJumpTotal = 0;

        bool enableFeverMode = false;
        GameObject feverModeObject = null;

        bool disableForce = false;
        /// <summary>
        /// Collision that killed the player, kept for Death's push and for placing the player back
        /// on that platform after a revive.
        /// </summary>
        Collision deathContact;

        /// <summary>
        /// Limits endless mode to one revive offer per run, and StartGame clears it.
        /// </summary>
        bool reviveUsed = false;

        /// <summary>
        /// True from a successful revive until ReviveAfterDelay, and while it holds, both collision
        /// outcome handlers return at once.
        /// </summary>
        bool waitingAfterRevive = false;
        /// <summary>
        /// True while a revive offer is pending, and Jump does nothing during that time.
        /// </summary>
        bool waitingBeforeRevive = false;

        /// <summary>
        /// Result of the last HandlePerfectJump call, read by HandleJumpVibration.
        /// </summary>
        bool perfectJump;

        /// <summary>
        /// Resets counters, streak, effects and physics for a new run, which relies on rb already
        /// being cached in OnEnable. After 0.2 s, handleEyeOnStart aims the eyes along platform 0's
        /// direction.
        /// </summary>
        public void StartGame()
        {
            jumpCount = 0;
            perfectJumpCount = 0;
            currencyCount = 0;
            reviveUsed = waitingBeforeRevive = false;

            //Reset bonus score HUD
            PerfectJumpCounterUI.instance.Hide();

            PerfectJumpCounter = 0;
            PerfectJumpActiveSequence = 0;

            AudioController.ResetPitch("Perfect");

            canUpdate = true;
            rb.isKinematic = false;
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            // Cached here and used later by ReviveSuccesful and onCollisionSuccess, so those
            // depend on StartGame having run first.
            cameraFollow = Camera.main.GetComponent<CameraFollow>();
            Invoke(nameof(handleEyeOnStart), 0.2f);
            perfectLenience = GameManager.instance.PerfectJumpPrecision;

            //Reset Trails
            TrailRenderer[] trails = GetComponentsInChildren<TrailRenderer>();
            // Clearing the trails stops them from drawing a streak from the previous run's last
            // position.
            for (int i = 0; i < trails.Length; i++)
                trails[i].Clear();

            //Delete all active effects
            foreach(GameObject eff in activeEffects)
            {
                // Effects destroyed earlier, such as fireball particles parented to the player,
                // fail this check and are skipped.
                if (eff)
                    Destroy(eff);
            }
            activeEffects.Clear();
        }

        private void handleEyeOnStart() => handleEyes(0, false);

        void Awake()
        {
            // Awake runs before OnEnable and needs PerfectJumpSequences to have at least one
            // entry.
            activeEffects = new List<GameObject>();
            
            // The first pool calls create the shared objects, and 99999 keeps them out of view.
            // The first InstantiatePool call schedules no hide, so this copy stays active far away
            // until it is reused.
            GameObject pooledFX = InstantiatePool(PerfectJumpSequences[0].Animation, new Vector3(99999, 99999, 99999), Quaternion.identity);
            pooledFX.GetComponent<PerfectJumpParticles>().PlayParticles(0);

            // Called twice so lastID passes through 0 and 1 and both alternating text instances
            // exist before play.
            GameObject pooledText = InstantiatePoolAlternate(PerfectJumpBonusText, new Vector3(99999, 99999, 99999), Quaternion.identity);
            pooledText.GetComponent<TextMesh>().text = "+" + 0;

            GameObject pooledText2 = InstantiatePoolAlternate(PerfectJumpBonusText, new Vector3(99999, 99999, 99999), Quaternion.identity);
            pooledText2.GetComponent<TextMesh>().text = "+" + 0;
        }
        
        
        //Initialize
        public void OnEnable()
        {
            // Runs on every enable, caching components and the eyes' rest x.
            Instance = this;

            rb = GetComponent<Rigidbody>();

            playerCollider = GetComponent<Collider>();

            //Cache eye positions
            eyesPositions = new float[eyes.Length];
            // A null eye keeps 0 in the cache and is skipped by changeEyeDirection.
            for (int i = 0; i < eyes.Length; i++)
            {
                if (eyes[i] != null)
                    eyesPositions[i] = eyes[i].transform.localPosition.x;
            }

            // Replaced with a new list on each enable, dropping any earlier streak.
            Platforms = new List<Platform>();
        }

        //Logic for handling eye animations/direction
        private IEnumerator changeEyeDirection()
        {
            // Only the first two eyes move. Each eases from its current x to rest x minus 0.06
            // times lookDirection: a rest x of 0.1 with lookDirection 1 gives 0.04, and
            // lookDirection 0 returns it to 0.1.
            if (eyes.Length == 0)
                yield break;

            float timer = 0f;

            //The eyes we'll be moving
            GameObject eye1 = eyes[0];
            GameObject eye2 = null;
            if (eyes.Length > 1)
                eye2 = eyes[1];

            Vector3 pos1 = Vector3.zero;
            float startPosition1 = 0;
            float targetPosition1 = 0;

            if (eye1 != null)
            {
                pos1 = eye1.transform.localPosition;
                startPosition1 = pos1.x;
                targetPosition1 = eyesPositions[0] + 0.06f * lookDirection * -1;
            }

            Vector3 pos2 = Vector3.zero;
            float startPosition2 = 0;
            float targetPosition2 = 0;

            if (eye2 != null)
            {
                pos2 = eye2.transform.localPosition;
                startPosition2 = pos2.x;
                targetPosition2 = eyesPositions[1] + 0.06f * lookDirection * -1;
            }
            
            while (timer < eyeTransitionTime)
            {
                float currentAnimationProgress = eyeAnimationCurve.Evaluate(timer / eyeTransitionTime);

                if (eye1 != null)
                {
                    pos1.x = Mathf.Lerp(startPosition1, targetPosition1, currentAnimationProgress);
                    eye1.transform.localPosition = pos1;
                }

                if (eye2 != null)
                {
                    pos2.x = Mathf.Lerp(startPosition2, targetPosition2, currentAnimationProgress);
                    eye2.transform.localPosition = pos2;
                }

                // Unscaled time keeps this animation independent of Time.timeScale.
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        // determine collision
        void OnCollisionEnter(Collision col)
        {
            //Ignore all collision handling while the player can't be interacted with
            if (!canUpdate)
            {
                // Restoring iCanJump still lets the jump coroutine's wait finish after the world
                // stops accepting input.
                iCanJump = true;
                return;
            }

            // Counts as still rising in the first half of the jump: with jumpTransitionTime 1, a
            // hit at jumpTimer 0.3 is a failure, while one at 0.6 is not.
            bool isJumping = jumpTimer > 0 && jumpTimer <= jumpTransitionTime * 0.5f;
            bool isFireBall = false;

            Debug.Log($"Landed with jumpTimer at {jumpTimer} / {jumpTransitionTime}");

            if (col.transform.GetComponent<Platform>() && col.transform.GetComponent<Platform>().isFireball == true)
            {
                isFireBall = true;
            }

            // reset position if it wasn't a platform
            if (col.transform.root.name.Contains("Environment"))
            {
                // Ground hits on objects whose root name contains "Environment" end the jump
                // without any judging, and a queued jump fires at once.
                AudioController.Play("CharacterLand");
                jumpTimer = 0;
                iCanJump = true;
                Debug.LogFormat("immediateJump {0}", immediateJump);
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                if (immediateJump)
                {
                    immediateJump = false;
                    Jump();
                }
                return;
            }

            bool failure = false;

            // A landing needs the player's pivot more than 0.85 above the platform's pivot. With
            // the platform at y 2, the player fails at 2.8 and lands at 2.9, and anything lower
            // counts as a side or underside hit.
            if (transform.position.y <= col.transform.position.y + 0.85f)
                failure = true;

            if (isJumping)
                failure = true;

            if (isFireBall)
                failure = true;

            // Stopping the jump coroutine keeps the landing height. Its tail after WaitUntil then
            // never runs, so onCollisionSuccess zeroes the velocities itself.
            if (jumpCoor != null)
                StopCoroutine(jumpCoor);

            if (failure == true)
                onCollisionFailure(col);
            else
                onCollisionSuccess(col);

            if (isFireBall == true)
            {
                // Fire particles are parented to the player and tracked so StartGame can destroy
                // them.
                activeEffects.Add(Instantiate(LevelManager.LevelManager.instance.levelSettings.fireParticles, transform));
            }

            iCanJump = true;

            // A queued jump replays only after a safe landing, and after a death
            // ignoreImmediateJump clears it once its timeout passes.
            if (!failure)
                if (immediateJump)
                {
                    immediateJump = false;
                    Jump();
                }
        }

        /// <summary>
        /// Bound in Start to both the unsuccessful and the refused revive event, it ends the run
        /// with GameOver(true), whereas Death's direct path passes false.
        /// </summary>
        void ReviveUnsuccesful(object sender, GameEventArgs args)
        {
            LevelingManager.Instance.IsStillAlive = false;
            Platforms.Clear();
            GameManager.instance.GameOver(true);
        }

        /// <summary>
        /// Bound to the accepted revive event, it resets the streak and fever mode. It then pins
        /// the player at the start pose with no rotation, no x or z movement and no gravity.
        /// </summary>
        void ReviveSuccesful(object sender, GameEventArgs args)
        {
            canUpdate = true;
            reviveUsed = true;

            PerfectJumpActiveSequence = 0;
            PerfectJumpCounter = 0;
            PerfectJumpTotal = 0;

            if (enableFeverMode)
                DisableFeverMode();

            //Reset Pitch
            AudioController.ResetPitch("Perfect");

            cameraFollow.ResetCameraRevive();

            rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX;
            rb.useGravity = false;

            transform.position = startPosition;
            transform.rotation = startRotation;

            // Sets y to the platform pivot plus the collider's full height, so a platform at y 4
            // with extents.y 0.2 puts the player at 4.4.
            if (deathContact.gameObject.GetComponent<Collider>() != null)
            {
                transform.position = new Vector3(transform.position.x, deathContact.transform.position.y + deathContact.gameObject.GetComponent<Collider>().bounds.extents.y * 2, transform.position.z);
            }
            // Requires the death contact to carry a Platform component.
            deathContact.gameObject.GetComponent<Platform>().MoveToFinalPosition();

            // Blocks the collision handlers so the returning platform cannot kill or score the
            // player again before ReviveAfterDelay.
            waitingAfterRevive = true;
            waitingBeforeRevive = false;

            // The 0.01 s call aims the eyes once the new pose is set. The call after
            // reviveResetTime lifts the block, clears the streak list and unfreezes the game.
            Invoke("ReviveAfterMiniDelay", 0.01f);
            Invoke("ReviveAfterDelay", GameManager.instance.reviveResetTime);
        
        }

        private void ReviveAfterMiniDelay()
        {
            handleEyes(deathContact.gameObject.GetComponent<Platform>().idx, false);
        }

        private void ReviveAfterDelay()
        {
            waitingAfterRevive = false;
            handleEyes(deathContact.gameObject.GetComponent<Platform>().idx, false);
            Platforms.Clear();
            GameManager.instance.SetFrozen(false);
        }

        /// <summary>
        /// disableForce, passed as true by failed perfect jumps, removes the sideways push in
        /// Death. In endless mode, a failure while the revive is still unused freezes the game and
        /// waits for the revive answer, and any other failure ends the run.
        /// </summary>
        void onCollisionFailure(Collision col, bool disableForce = false)
        {
            if(waitingAfterRevive)
            {
                return;
            }
            this.disableForce = disableForce;
            deathContact = col;
            if (!reviveUsed && GameManager.instance.isEndless())
            {
                waitingBeforeRevive = true;
                canUpdate = false;
                GameManager.instance.SetFrozen(true);
                Death(false);
            }
            else
            {
                Death(true);
            }

        }

        /// <summary>
        /// With reset true, the run ends now. With false, it stays open for a revive, with heavy
        /// vibration and the camera pulling out. In both cases the Rigidbody is freed so gravity
        /// and the push can move it.
        /// </summary>
        void Death(bool reset)
        {
            Debug.LogFormat("<color=red> {0}</color>", "CONTACT");
            
            canUpdate = false;

            if (reset)
            {
                if (LevelingManager.Instance)
                {
                    LevelingManager.Instance.IsStillAlive = false;
                }
                GameManager.instance.GameOver(false);
            }
            else
            {
                Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Heavy);
                Camera.main.GetComponent<CameraFollow>().moveOutRevive(ChunksManager.instance.calculateContainerBoundsEndless());
            }

            if(rb != null)
            {
                rb.constraints = RigidbodyConstraints.None;
                rb.useGravity = true;
            }

            Platform pl = deathContact.gameObject.GetComponent<Platform>();
            

            if (pl && !disableForce)
            {
                float moveDir = pl.GetDirection();
                if(rb != null)
                {
                    // Pushes at the first contact point, scaled by the platform direction:
                    // collisionForce 1500 with direction -1 gives a force of 1500 along +x.
                    rb.AddForceAtPosition(Vector3.left * this.collisionForce * moveDir, deathContact.contacts[0].point);
                }
            }
            else if(rb != null)
            {
                // Without a platform, or with the force disabled, the body is nudged along +z
                // instead.
                rb.AddForceAtPosition(Vector3.forward * 300, deathContact.contacts[0].point);
            }

            PerfectJumpCounterUI.instance.Hide();
            PerfectJumpCounter = 0;
            PerfectJumpActiveSequence = 0;
            PerfectJumpTotal = 0;

            if (enableFeverMode)
                DisableFeverMode();

            //Reset Pitch
            AudioController.ResetPitch("Perfect");

            // On the revive path the streak list is kept until ReviveAfterDelay clears it.
            if (reset)
                Platforms.Clear();

            //Failure sound
            AudioController.Play("CharacterDeath");
            AudioController.Play(ThemeBuilder.ThemeString("theme{X}Death"));
        }

        /// <summary>
        /// Records the platform's resting x, scores the landing, settles the body, then updates the
        /// eyes and the camera.
        /// </summary>
        void onCollisionSuccess(Collision col)
        {
            if(waitingAfterRevive)
            {
                return;
            }
            Platform p = col.gameObject.GetComponent<Platform>();
            if (p) p.targetX = p.transform.position.x;

            // Perfect-jump scoring always runs in Standard mode, but in PerfectJumps mode only
            // once the game has started. In PerfectJumps mode, a landing that is not perfect
            // becomes a failure with no sideways push.
            if (p && (GameManager.instance.gameMode == LevelSettings.GameMode.Standard || (GameManager.instance.gameMode == LevelSettings.GameMode.PerfectJumps && GameManager.instance.gameStarted)))
            {
                perfectJump = HandlePerfectJump(p);

                if (!perfectJump && GameManager.instance.gameMode == LevelSettings.GameMode.PerfectJumps)
                {
                    onCollisionFailure(col, true);
                    return;
                }
            }
            
            Debug.LogFormat("<color=green> {0}</color>", "NO CONTACT");
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            jumpTimer = 0;

            if(p && GameManager.instance.stopOnCollision)
            {
                p.onPlayerJumped();
                HandleJumpVibration();
            }
            
            // On the last platform the eyes return to rest through index -1 instead of looking
            // along its direction.
            if (p && ! ChunksManager.instance.isLastPlatform(p.idx)) // check if not last to not handle back direction
                handleEyes(p.idx, false);
            else
                handleEyes(-1, false);
            cameraFollow.goUp();
            AudioController.Play("CharacterLand");

            
        }

        /// <summary>
        /// Strength follows PerfectJumpTotal - 1, the rewarded streak: 0 gives light, 1 to 10
        /// medium, and 11 or more heavy. Landings that are not perfect give light, and nothing
        /// happens before the game starts.
        /// </summary>
        private void HandleJumpVibration()
        {
            if (!GameManager.instance.gameStarted)
                return;

            if(perfectJump)
            {
                int platformStreakIndex = PerfectJumpTotal - 1;
                if (platformStreakIndex >= perfectJumpStreakToVibrate) 
                {
                    Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Heavy);
                }
                else if (platformStreakIndex > 0)
                {
                    Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Medium);
                }
                else //Inconsequential perfect jump
                {
                    Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Light);
                }
            }
            else
            {
                Singleton<VibrationManager>.Instance.Vibrate(VibrationManager.VibrationType.Light);
            }
        }

        /// <summary>
        /// Returns true when the landing keeps or starts a streak, including the first landing of a
        /// fresh streak. Returns false when the landing breaks the streak or repeats the last
        /// platform.
        /// </summary>
        bool HandlePerfectJump(Platform platform)
        {
            bool alreadyPerfectJumped = false;

            //If this platform has been collided with already, dont do anything else.
            if (Platforms.Count > 0 && platform == Platforms[Platforms.Count - 1])
                return false;

            // rot is the absolute Y rotation difference from the last counted platform. A baseline
            // of 10.0 and a landing at 10.3 give 0.3, which is perfect under the default lenience
            // of 0.48.
            float rawRot = platform.transform.localEulerAngles.y;
            float rot = Mathf.Abs(platform.GetDirection() >= 0 ? PerfectLastJumpX - rawRot : rawRot - PerfectLastJumpX);

            // A streak is fresh when no tier has advanced and no landing is counted yet, and its
            // first landing only sets the baseline.
            bool freshStreak = PerfectJumpActiveSequence == 0 && PerfectJumpCounter == 0;

            //Still not perfect jump!
            if (!freshStreak && rot >= perfectLenience)
            {
                //Hide & Reset Counter
                PerfectJumpCounterUI.instance.Hide();
                PerfectJumpCounter = 0;
                PerfectJumpActiveSequence = 0;
                PerfectJumpTotal = 0;
                Platforms.Clear();

                freshStreak = true;
                alreadyPerfectJumped = false;

                AudioController.ResetPitch("Perfect");
            } else
            {
                alreadyPerfectJumped = true;
            }

            // Every path above leaves freshStreak true or rot under the lenience, so this block
            // runs on each landing that passes the duplicate check.
            if (freshStreak || rot < perfectLenience)
            {
                int oldSequence = PerfectJumpActiveSequence;

                PerfectJumpCounter += 1;
                PerfectJumpTotal += 1;

                PerfectLastJumpX = rawRot;

                PerfectJumpSequence sequence = PerfectJumpSequences[PerfectJumpActiveSequence];

                // Tier 0 advances when its counter exceeds JumpCount, and later tiers when the
                // counter reaches it. With JumpCounts 2 and 3, tier 0 ends on its third landing
                // and tier 1 on its third. The last tier stays, but its counter still wraps to 0.
                if(PerfectJumpCounter > sequence.JumpCount || PerfectJumpCounter >= sequence.JumpCount && PerfectJumpActiveSequence > 0)
                {
                    if (PerfectJumpActiveSequence < PerfectJumpSequences.Count - 1)
                        PerfectJumpActiveSequence += 1;
                    PerfectJumpCounter = 0;
                }

                // Uses the tier that scored this landing, read before the advance, and compares
                // only Score values, so any tier whose Score equals the last tier's also starts
                // fever mode.
                if (sequence.Score == PerfectJumpSequences[PerfectJumpSequences.Count - 1].Score && !enableFeverMode)
                    EnableFeverMode(); //Enable fever mode when you perfect jump with the last sequence's score

                Platforms.Add(platform); //Add to list

                //Some gameplay stuff still happens even if the jump was ruined - only skip some more

                if(!freshStreak)
                {
                    //cheering
                    if (PerfectJumpTotal - 1 == 5)
                    {
                        // Cheers once per streak, on its sixth landing, which is the fifth
                        // rewarded one.
                        AudioController.Play(ThemeBuilder.ThemeString("theme{X}Cheer"));
                    }

                    // The HUD shows the rewarded count, which leaves out the streak's first
                    // landing.
                    PerfectJumpCounterUI.instance.Show(PerfectJumpTotal - 1);

                    if (GameManager.instance.isEndless())
                    {
                        SingletonClass<GameEventManager>.Instance.Notify("OnScoreIncrease", new GameEventArgs(sequence.Score));
                    }

                    ChunksManager.instance.Score += sequence.Score;

                    if (sequence.Animation != null)
                    {
                        // Placed 0.5 above the platform and 0.65 below the player's z, and played
                        // with the tier index from before this landing's advance.
                        GameObject pooledFX = InstantiatePool(sequence.Animation, new Vector3(0, platform.transform.position.y + 0.5f, transform.position.z - 0.65f), Quaternion.identity);
                        pooledFX.GetComponent<PerfectJumpParticles>().PlayParticles(oldSequence);
                        
                        if (GameManager.instance.gameMode != LevelSettings.GameMode.PerfectJumps)
                        {
                            GameObject pooledText = InstantiatePoolAlternate(PerfectJumpBonusText, new Vector3(0, platform.transform.position.y + 0.5f, transform.position.z - 0.65f),
                                Quaternion.identity);
                            // The shown bonus adds LevelingManager's PerfectJumpScore to the tier
                            // score, while ChunksManager receives only the tier score here.
                            pooledText.GetComponent<TextMesh>().text = "+" + (sequence.Score + LevelingManager.Instance.PerfectJumpScore);
                        }
                    }

                    perfectJumpCount++;
                    SingletonClass<GameEventManager>.Instance.Notify("OnPerfectJump", new GameEventArgs(1));

                    //Increase Pitch
                    AudioController.Play("Perfect");

                    foreach (Platform pl in Platforms)
                    {
                        pl.Flash();
                    }
                }
            }

            // A landing that breaks the streak ends fever mode.
            if (!alreadyPerfectJumped && enableFeverMode)
                DisableFeverMode();

            return alreadyPerfectJumped;
        }

        /// <summary>
        /// Does nothing unless GameManager allows fever mode. Otherwise it replaces any existing
        /// effect with a new one centered on the player.
        /// </summary>
        void EnableFeverMode()
        {
            if (!GameManager.instance.enableFeverMode)
                return;
            
            if(feverModeObject != null)
            {
                Destroy(feverModeObject); //Make sure this doesnt get reset!
            }
            
            feverModeObject = Instantiate(FeverModeEffect, transform);
            feverModeObject.transform.localPosition = Vector3.zero; //Force Reset
            enableFeverMode = true;
        }

        public void DisableFeverMode()
        {
            enableFeverMode = false;
            if (feverModeObject != null)
            {
                Destroy(feverModeObject); //Make sure this doesnt get reset!
            }
        }

        static GameObject poolInstance;
        /// <summary>
        /// One static instance is shared by all Players. Once it exists, the prefab argument is not
        /// used and the same object is moved and reactivated. The creating call schedules no hide,
        /// while each later call restarts a 3 s timer, so rapid calls keep it visible.
        /// </summary>
        GameObject InstantiatePool(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            if (poolInstance == null)
            {
                poolInstance = Instantiate(prefab, pos, rot);
                return poolInstance;
            }

            poolInstance.transform.position = pos;
            poolInstance.transform.rotation = rot;
            poolInstance.SetActive(true);

            CancelInvoke("DisablePoolOverTime");
            Invoke("DisablePoolOverTime", 3f);

            return poolInstance;
        }

        void DisablePoolOverTime()
        {
            poolInstance.SetActive(false);
        }

        static GameObject poolInstance1;
        static GameObject poolInstance2;

        int lastID = -1;

        /// <summary>
        /// Alternates between two static instances, starting with poolInstance1 because lastID
        /// starts at -1, so a new bonus text can appear while the previous one still shows. On
        /// reuse it rewinds and restarts the DOTween animations and restarts that instance's own
        /// 1.5 s hide timer.
        /// </summary>
        GameObject InstantiatePoolAlternate(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            if (lastID == 0)
                lastID = 1;
            else
                lastID = 0;

            if (lastID == 0)
            {
                if (poolInstance1 == null)
                {
                    poolInstance1 = Instantiate(prefab, pos, rot);
                    return poolInstance1;
                }

                DOTween.Rewind(poolInstance1, true);

                poolInstance1.transform.position = pos;
                poolInstance1.transform.rotation = rot;
                poolInstance1.SetActive(true);

                foreach (DOTweenAnimation _DOTAnim in poolInstance1.GetComponents<DOTweenAnimation>())
                {
                    _DOTAnim.DORestart(true);
                }

                CancelInvoke("DisablePool1OverTime");
                Invoke("DisablePool1OverTime", 1.5f);

                return poolInstance1;
            }
            
            if (poolInstance2 == null)
            {
                poolInstance2 = Instantiate(prefab, pos, rot);
                return poolInstance2;
            }

            DOTween.Rewind(poolInstance2, true);

            poolInstance2.transform.position = pos;
            poolInstance2.transform.rotation = rot;
            poolInstance2.SetActive(true);

            foreach (DOTweenAnimation _DOTAnim in poolInstance2.GetComponents<DOTweenAnimation>())
            {
                _DOTAnim.DORestart(true);
            }

            CancelInvoke("DisablePool2OverTime");
            Invoke("DisablePool2OverTime", 1.5f);

            return poolInstance2;
        }

        void DisablePool1OverTime()
        {
            poolInstance1.SetActive(false);
        }

        void DisablePool2OverTime()
        {
            poolInstance2.SetActive(false);
        }

        /// <summary>
        /// idx -1 centers the eyes, and any other index takes ChunksManager's direction for that
        /// platform, negated when reverse is set. Restarting the coroutine makes the newest target
        /// win.
        /// </summary>
        void handleEyes(int idx, bool reverse = false)
        {
            if(idx == -1){
                lookDirection = 0;
            }
            else{
                lookDirection = ChunksManager.instance.getPlatformDirection(idx);
            }

            if (reverse) lookDirection *= -1;

            if (changeEyeDirCoor != null)
                StopCoroutine(changeEyeDirCoor);

            changeEyeDirCoor = changeEyeDirection();
            StartCoroutine(changeEyeDirCoor);
        }

        // Disable player functionality
        public void DisablePlayer()
        {
            canUpdate = false;
            Platforms.Clear();
        }

        /// <summary>
        /// Cleared by Jump and set again by any collision, and the jump coroutine waits for it
        /// before settling.
        /// </summary>
        bool iCanJump = true;

        public void forbidJumping() => iCanJump = false;

        public bool canJump() => iCanJump;

        /// <summary>
        /// Ignored while a revive offer is pending. The Animator speed is set on Instance, the last
        /// enabled Player, and each jump raises jumpCount and sends OnJump.
        /// </summary>
        public void Jump()
        {
            if (waitingBeforeRevive)
                return;
            forbidJumping();
            float speed = 1f;
            Instance.GetComponent<Animator>().speed = speed;
            animator.Play("Jump", -1, 0);

            if (jumpCoor != null)
                StopCoroutine(jumpCoor);

            jumpCoor = jump(speed);
            StartCoroutine(jumpCoor);
            AudioController.Play("CharacterJump");

            AudioController.Play("Jump");
            jumpCount += 1;
            SingletonClass<GameEventManager>.Instance.Notify("OnJump", new GameEventArgs(1));
        }

        // fly upwords
        private IEnumerator jump(float speed = 1f)
        {
            // Nonzero from the start, so a hit before the first fixed step still counts as rising.
            jumpTimer = 0.01f;

            if (enableFeverMode)
                StartCoroutine(jumpRotate());

            float timer = 0f;

            Vector3 pos = rb.transform.position;
            float startPosition = pos.y;
            // A start y of 2 with jumpDelta 1.3 gives y 3.3 wherever the curve reads 1.
            float targetPosition = startPosition + jumpDelta;

            while (timer < jumpTransitionTime)
            {
                float currentAnimationProgress = jumpAnimationCurve.Evaluate(timer / jumpTransitionTime);

                pos.y = Mathf.Lerp(startPosition, targetPosition, currentAnimationProgress);

                rb.MovePosition(pos);
                transform.position = pos; // really need position and rb-position equal
                // Time advances in fixed steps matched by WaitForFixedUpdate, and jumpTimer
                // mirrors it for OnCollisionEnter's rising check.
                timer += Time.fixedDeltaTime * speed;
                jumpTimer = timer;
                yield return new WaitForFixedUpdate();
            }

            // Puts y back at the start height when the curve finishes without a collision stopping
            // the coroutine.
            Vector3 vec = rb.position;
                vec.y = startPosition;
            rb.MovePosition(vec);
            transform.position = vec;

            // Waits for a collision to restore iCanJump before clearing the velocities and
            // replaying a queued jump.
            yield return new WaitUntil(() =>
            {
                return iCanJump == true;
            });

            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;

            if (immediateJump)
            {
                immediateJump = false;
                Jump();
            }

        }

        /// <summary>
        /// Spins one full turn about Y over 90% of the jump, which is 400 degrees per second for a
        /// 1 s jump. It stops early once a landing sets jumpTimer to 0, then restores the starting
        /// rotation.
        /// </summary>
        private IEnumerator jumpRotate()
        {
            Quaternion startRot = transform.rotation;

            float timer = 0;
            float jumpTime = jumpTransitionTime * 0.9f;

            while (timer < jumpTime && jumpTimer > 0)
            {
                transform.Rotate(Vector3.up, Time.deltaTime * 360 / (jumpTime));

                timer += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            transform.rotation = startRot;

            yield return null;
        }

        public void RunFinished()
        {
            animator.Play("Celebration", -1, 0);
        }

        public void ResetAnimation()
        {
            animator.Play("Idle", -1, 0);
        }

        private void ignoreImmediateJump()
        {
            immediateJump = false;
            Debug.Log("cancel jump immediate");
        }

        /// <summary>
        /// Queues a jump pressed while airborne. Each call restarts the jumpQueueTimeout window,
        /// after which ignoreImmediateJump drops the request.
        /// </summary>
        public void runTimer()
        {
            immediateJump = true;
            Debug.Log("jump while in air");
            CancelInvoke("ignoreImmediateJump");
            Invoke("ignoreImmediateJump", jumpQueueTimeout);
        }

        /// <summary>
        /// Subscribes the revive handlers and records the start pose used by ReviveSuccesful, and
        /// OnDestroy removes the same three subscriptions.
        /// </summary>
        private void Start()
        {
            SingletonClass<GameEventManager>.Instance.Subscribe("OnReviveAccepted", ReviveSuccesful);
            SingletonClass<GameEventManager>.Instance.Subscribe("OnReviveUnsuccessful", ReviveUnsuccesful);
            SingletonClass<GameEventManager>.Instance.Subscribe("OnReviveRefused", ReviveUnsuccesful);

            startPosition = transform.position;
            startRotation = transform.rotation;
        }

        private void OnDestroy()
        {
            SingletonClass<GameEventManager>.Instance.Unsubscribe("OnReviveAccepted", ReviveSuccesful);
            SingletonClass<GameEventManager>.Instance.Unsubscribe("OnReviveUnsuccessful", ReviveUnsuccesful);
            SingletonClass<GameEventManager>.Instance.Unsubscribe("OnReviveRefused", ReviveUnsuccesful);
        }
    }
}
