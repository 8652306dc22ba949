/*
 * Swaps the player between the animated actor and a physics ragdoll, and back again. The
 * On...Ragdoll entry points all lead to ActivateRagdoll, which copies the actor's bone poses onto
 * the ragdoll and gives it the impact velocity. It then hides the actor and turns off player
 * controls, while Update keeps the ragdoll camera and the player root on the body. The ragdoll
 * camera gets this controller as its ICameraBlend receiver, and OnBlendFinished starts the get-up:
 * it shows the actor again, checks for being stuck and runs the ActivateControlls coroutine. The
 * flags duringProcess, wakenUp and mustDie carry the state between these steps.
 */
using FischlWorks_FogWar;
using Evlemex;
using Evlemex.DevConsole;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace UltimateSurvival
{
    [Cheatable]
    public class PlayerRagdollController : MonoSingleton<PlayerRagdollController>, ICameraBlend
    {
        [SerializeField]
        private MusicPlayer musicPlayer;
        [SerializeField]
        private MusicPlayer deathMusicPlayer;
        [SerializeField]
        private PlayerAntiStuck antiStuck;
        [SerializeField]
        private RagdollProp ragdoll;
        [SerializeField]
        private GameObject actor;
        [SerializeField]
        private CharacterController charController;
        [SerializeField]
        private CameraBlend cameraBlendPrefab;
        [SerializeField]
        private Transform lookRot;

        private ThirdPersonOrbitCamMod tpCameraMovement;
        private RagdollCamera ragdollCam;
        private PlayerInputHandler playerInput;
        private MouseLook mouseLook;
        private PlayerEventHandler player;
        private CameraTypeToggler cameraToogler;
        private CCDrivenController movement;
        private CanvasFade canvasFade;

        private Animator actorAnimator;

        /// <summary>
        /// Actor bones matched by name to ragdoll bones in InitializeRagdoll; a ragdoll bone with
        /// no match adds nothing, so this list can be shorter than ragdollJoints.
        /// </summary>
        private List<Transform> actorJoints;
        private List<Transform> ragdollJoints;
        /// <summary>
        /// Every rigidbody under the ragdoll; all of them get the impact velocity in
        /// ActivateRagdoll and are made non-kinematic again in OnBlendFinished.
        /// </summary>
        private List<Rigidbody> jointRigidbody;

        public RagdollProp Ragdoll { get { return ragdoll; } }
        public GameObject Actor { get { return actor; } }
        public CharacterController CharController { get { return charController; } }
        public CameraBlend CameraBlendPrefab { get { return cameraBlendPrefab; } }
        public Transform LookRot { get { return lookRot; } }
        public CameraTypeToggler CameraTooger { get { return cameraToogler; } }
        public Vector3 PositionOnLastTimeRagdolled { get; private set; }
        public event System.Action OnForceRagdollFall;

        /// <summary>
        /// True from ActivateRagdoll until the ragdoll is restored or stood up; while it is set,
        /// Update keeps the camera and the player root on the ragdoll.
        /// </summary>
        private bool followDoll;
        private bool lowerCamera;
        /// <summary>
        /// Set when the get-up begins in OnBlendFinished or by RestoreAfterRadgoll;
        /// TryActivateRagdoll restarts a ragdoll only while this is true.
        /// </summary>
        public bool wakenUp;
        /// <summary>
        /// True from ActivateRagdoll until ActivateControlls finishes; a new ragdoll request during
        /// this time goes to TryActivateRagdoll instead of starting over.
        /// </summary>
        public bool duringProcess;

        private float loweringTimeStep = 0;

        /// <summary>
        /// Set by the death entry points; while it holds, OnBlendFinished returns early, so a dead
        /// player stays a ragdoll.
        /// </summary>
        private bool mustDie;

        private Coroutine activateControllsRoutine;

        /// <summary>
        /// Airlock recorded for the end of the get-up; ActivateControlls calls closeAnother on it
        /// unless it is the current airlockTrigger, then clears it.
        /// </summary>
        private AirlockBase pressureExplosionAirlock;
        public AirlockBase PressureExplosionAirlock { get => pressureExplosionAirlock; set => pressureExplosionAirlock = value; }

        private void Start()
        {
            // The camera components are searched, inactive ones included, under the parent of the
            // third-person camera, so cameraToogler.TPPCamera must already be set here.
            charController = GetComponent<CharacterController>();
            movement = GetComponent<CCDrivenController>();
            actorAnimator = actor.GetComponent<Animator> ();
            mouseLook = GetComponentInChildren<MouseLook>();
            player = GetComponent<PlayerEventHandler>();
            cameraToogler = GetComponent<CameraTypeToggler>();
            playerInput = GetComponent<PlayerInputHandler>();
            Transform camHierarchy = cameraToogler.TPPCamera.transform.parent;
            tpCameraMovement = camHierarchy.GetComponentInChildren<ThirdPersonOrbitCamMod>(true);
            ragdollCam = camHierarchy.GetComponentInChildren<RagdollCamera>(true);
            wakenUp = false;
            canvasFade = GameControllerSecond.helmetGUI.gameObject.GetComponentInChildren<CanvasFade>();

            InitializeRagdoll();
        }

        public void InitializeRagdoll()
        {
            followDoll = false;

            //Get bones from actor objects
            this.actorJoints = new List<Transform>();
            ragdollJoints = new List<Transform>();
            jointRigidbody = new List<Rigidbody>();

            // The whole actor hierarchy goes into this local list for searching; the field of the
            // same name only receives the matches.
            Transform[] actorTransforms = actor.GetComponentsInChildren<Transform>();
            List<Transform> actorJoints = new List<Transform>();
            actorJoints.AddRange(actorTransforms);

            //Get all bones and rigidbodies from ragdoll object
            ragdoll.GetComponentsInChildren<Transform>(ragdollJoints);
            ragdoll.GetComponentsInChildren(jointRigidbody);
            // The ragdoll stays hidden until ActivateRagdoll turns it on.
            ragdoll.gameObject.SetActive(false);
            foreach (Transform ragJoint in ragdollJoints)
            {
                // The first actor transform in hierarchy order whose name contains the ragdoll
                // bone's name wins.
                Transform actorJoint = actorJoints.Find(c => c.gameObject.name.Contains(ragJoint.gameObject.name));
                if (actorJoint != null)
                {
                    this.actorJoints.Add(actorJoint);
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (followDoll)
            {
                ragdollCam.CalculateTargets(ragdoll.centerAnglePosition);
                ragdollCam.UpdateTravelPos(ragdoll.centerAnglePosition);
                // ActivateRagdoll detaches the ragdoll, so the player root is dragged along with
                // the body; once OnBlendFinished reparents it, this stops.
                if (ragdoll.transform.parent == null)
                {
                    transform.position = ragdoll.centerAnglePosition.position;
                }
                // When the tracked rigidbody's speed drops to 0.1 or less and the player still has
                // health, the ragdoll camera is told the body has stopped.
                if(jointRigidbody[5].velocity.magnitude <= 0.1f && player.Health.Get() > 0)
                {
                    ragdollCam.bodyStopped = true;
                }
            }          
        }

        public void OnDeathInVehicleRagdoll(Vector3 vehicleVelocity)
        {
            Debug.Log($"Ragdolled and killed while in vehicle with vel: {movement.m_CurrentVelocity}");
            // mustDie is set before the ragdoll starts, so OnBlendFinished skips the get-up.
            mustDie = true;
            // Uses the vehicle's velocity rather than the player's own movement velocity.
            ActivateRagdoll(vehicleVelocity, true);
        }

        public void OnDeathRagdoll()
        {
            Debug.Log($"Ragdolled and killed with vel: {movement.m_CurrentVelocity}");
            mustDie = true;
            ActivateRagdoll(movement.m_CurrentVelocity);
            SoundManager.Instance.PlayClip(SoundManager.Instance.envSounds, SoundManager.Instance.musicClips, 59, false);
        }

        [Cheat("Enables ragdoll")]
        public void OnCrashRagdoll()
        {
            Debug.Log($"Ragdolled with vel: {movement.m_CurrentVelocity}");
            // An earlier death flag survives only while that ragdoll is still in progress and the
            // player has not woken. For example, mustDie true, duringProcess true and wakenUp
            // false stays true, but with wakenUp true it becomes false.
            mustDie = mustDie && duringProcess && !wakenUp;
            ActivateRagdoll(movement.m_CurrentVelocity);
        }

        public void OnCrashRagdoll(Vector3 vel)
        {
            Debug.Log($"Ragdolled with vel: {vel}");
            mustDie = mustDie && duringProcess && !wakenUp;
            ActivateRagdoll(vel);
        }

        public void OnOnlyRagdoll(Vector3 vel)
        {  
            mustDie = mustDie && duringProcess && !wakenUp;
            // Same as a crash ragdoll, but the ragdoll camera is not enabled.
            ActivateRagdoll(vel, false);
        }


        private void ActivateRagdoll(Vector3 velocity, bool UseRagdollCamera = true)
        {
            // The event and the airlock reset run even when the request is only passed on to
            // TryActivateRagdoll.
            OnForceRagdollFall?.Invoke();
            GameControllerSecond.Instance.airlockTrigger = null;
            if (duringProcess)
            {
                TryActivateRagdoll(velocity);
                return;
            }
            if(Touchscreen.Instance.lastTouchscreen != null)
            {
                PlayerInputHandler.OnCancel?.Invoke();
            }
            // Saved for the anti-stuck check in OnBlendFinished when the player is inside.
            PositionOnLastTimeRagdolled = GameController.LocalPlayer.transform.position;
            GameController.LocalPlayer.ChangeEquippedItem.Try(null);
            GameController.LocalPlayer.Run.ForceStop();
            GameController.LocalPlayer.Walk.ForceStop();
            duringProcess = true;
            // The ragdoll is viewed from the third-person rig, so first person is switched away
            // from.
            if (cameraToogler.cameraType == CameraTypeToggler.CameraType.FPP)
            {
                cameraToogler.changeCamera();
            }
            if (UseRagdollCamera)
            {
                ragdollCam.enabled = true;
                ragdollCam.transform.position = GameController.LocalPlayer.transform.position + Vector3.up * 2;
                // The camera gets three times the ragdoll duration, and this controller as the
                // ICameraBlend to report back to.
                ragdollCam.Init(ragdoll.centerPoint, ragdoll.duration * 3, this);
            }
            SoundManager.Instance.Mute(SoundManager.Instance.playerMixer);
            SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, musicPlayer);
            // Clears velocity left over from an earlier ragdoll before the new velocity is
            // applied.
            ragdoll.ResetVelocity();
            // Ragdoll bones start from the actor's current pose, so the body starts where the
            // animated character was.
            foreach (Transform ragJoint in ragdollJoints)                                                       //Bind all actor joints to ragdoll joints
            {
                Transform actorJoint = actorJoints.Find(c => c.gameObject.name.Contains(ragJoint.gameObject.name));
                if (actorJoint != null)
                {
                    ragJoint.position = actorJoint.position;
                    ragJoint.rotation = actorJoint.rotation;
                }
            }
            foreach (Rigidbody body in jointRigidbody)
            {
                 // Every part gets the same velocity, with the vertical part clamped to [-7, 7];
                 // for example, (3, -12, 0) becomes (3, -7, 0).
                 body.velocity = new Vector3(velocity.x, Mathf.Clamp(velocity.y, -7, 7), velocity.z);
            }
            actor.SetActive(false);
            ragdoll.gameObject.SetActive(true);
            ragdoll.transform.SetNullParent();
            wakenUp = false;
            followDoll = true;
            SetControlls(false);                                                                    //turn off controlls untill waken up again          
        }

        public void RestoreAfterRadgoll()
        {
            // Ends the ragdoll at once, without the get-up animation, the anti-stuck check or the
            // ActivateControlls coroutine.
            ragdollCam.enabled = false;
            actor.SetActive(true);
            ragdoll.gameObject.SetActive(false);
            wakenUp = true;
            followDoll = false;
            SetControlls(true);
        }

        public void StandUpAfterRagdoll()
        {
            // Stops following the body and lines the lay-down pose up with it, without swapping
            // back to the actor.
            followDoll = false;
            ragdoll.RotateToAnimPos();
        }




        private IEnumerator ActivateControlls()
        {
            // Player velocity is zeroed and movement held off through the get-up animation.
            GameController.LocalPlayer.Velocity.Set(Vector3.zero);
            movement.enabled = false;
            yield return new WaitForSeconds(3.25f);
            // After the first 3.25 s, the camera drops back from the raised position set in
            // OnBlendFinished.
            LowerFPPCameraForAnim();
            yield return new WaitForSeconds(3.25f);
            // After another 3.25 s, 6.5 s after the get-up began, controls, sound and the
            // in-progress flag are restored.
            ragdollCam.enabled = false;
            SetControlls(true);
            musicPlayer.MusicFinished();
            SoundManager.Instance.UnMute(SoundManager.Instance.playerMixer);
            duringProcess = false;
            if (!movement.enabled)
            {
                movement.enabled = true;
            }
            cameraToogler.CameraAfterRagdoll();
            // Waits one frame before the airlock check.
            yield return null;
            if (pressureExplosionAirlock != null && pressureExplosionAirlock != GameControllerSecond.Instance.airlockTrigger)
            {
                pressureExplosionAirlock.closeAnother();
            }
            pressureExplosionAirlock = null;
        }


        /// <summary>
        /// Turns the character controller, third-person camera movement, input, mouse look, camera
        /// switching and movement on or off together.
        /// </summary>
        public void SetControlls(bool enable)
        {
            charController.enabled = enable;
            tpCameraMovement.enabled = enable;
            playerInput.enabled = enable;
            mouseLook.enabled = enable;
            cameraToogler.canChangeCamera = enable;
            movement.enabled = enable;
        }

        public void TryActivateRagdoll(Vector3 vel)
        {
            // Only a player who is already getting up can be ragdolled again. The get-up coroutine
            // is stopped, controls are restored and duringProcess is cleared, so ActivateRagdoll
            // runs its full path.
            if (wakenUp)
            {
                if (activateControllsRoutine != null)
                {
                    StopCoroutine(activateControllsRoutine);
                    activateControllsRoutine = null;
                }
                SetControlls(true);
                ragdollCam.enabled = false;
                duringProcess = false;
                ActivateRagdoll(vel);
            }
            else
            {
                // While the body is still loose, the request is ignored.
                Debug.Log("During flight");
            }
        }

        public void OnBlendFinished()
        {
            // Nothing to do if the get-up has already started or the player is dying.
            if (wakenUp || mustDie)
            {
                return;
            }         
            CameraBlend.instance.Init(false, null, Values.UtilsValues.CAMERA_BLEND_DURATION);
            // Lines the lay-down pose up with the body before the ragdoll is hidden and the actor
            // shown.
            ragdoll.RotateToAnimPos();
            ragdoll.gameObject.SetActive(false);
            actor.SetActive(true);
            // Plays the state on the default layer (-1), starting at normalized time 0.2.
            actorAnimator.Play("OdUmarcie", -1, 0.2f);            
            _ = GameControllerSecond.Instance.PlayerHasHelmet;
            canvasFade.ChangeFade(true);
            // Reparents the ragdoll, so Update no longer moves the player root after it.
            ragdoll.transform.SetParent(transform);
            mouseLook.enabled = true;
            // canChangeCamera is opened only for this switch to first person and then closed;
            // SetControlls(true) reopens it at the end of the get-up.
            if (cameraToogler.cameraType == CameraTypeToggler.CameraType.TPP)
            {
                cameraToogler.canChangeCamera = true;
                cameraToogler.changeCamera();                                                       //changes camera to fpp camera   
                cameraToogler.canChangeCamera = false;
            }
            RaiseFPPCameraForAnim();
            
            foreach (Rigidbody body in jointRigidbody)
            {
                body.isKinematic = false;
            }
            ragdollCam.enabled = false;
            bool isStuckOrTp;
            // Inside, the anti-stuck check gets the position saved when the ragdoll started;
            // outside, it is called without one.
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
            {
                isStuckOrTp = antiStuck.CheckIfStuckAndTeleport(PositionOnLastTimeRagdolled);
            }
            else
            {
                isStuckOrTp = antiStuck.CheckIfStuckAndTeleport();
            }
            
            // The root is put at the ragdoll's centerPoint only when the anti-stuck check did not
            // already move the player.
            if (!isStuckOrTp)
            {
                transform.position = ragdoll.centerPoint.position;
            }
            // Now parented, the ragdoll and its down-pose follower are centred on the player root.
            ragdoll.transform.localPosition = new Vector3(0, 0, 0);
            ragdoll.downPoseFollower.transform.localPosition = new Vector3(0, 0, 0);
            wakenUp = true;
            player.gameObject.layer = LayerMask.NameToLayer("PlayerLayer");
            // The handle is kept so TryActivateRagdoll can stop the get-up.
            activateControllsRoutine = StartCoroutine(ActivateControlls());


        }

        /// <summary>
        /// Near clip 0.01 and a 0.08 upward offset for the get-up animation; mouse look stays off
        /// until SetControlls(true).
        /// </summary>
        public void RaiseFPPCameraForAnim()
        {
            mouseLook.enabled = false;
            GameController.WorldCamera.nearClipPlane = 0.01f;
            GameController.WorldCamera.gameObject.transform.localPosition = new Vector3(0, 0.08f, 0);
        }

        public void LowerFPPCameraForAnim()
        {
            mouseLook.enabled = false;
            GameController.WorldCamera.nearClipPlane = 0.1f;
            GameController.WorldCamera.gameObject.transform.localPosition = Vector3.zero;
        }

    }
}
