/*
 * Rocket item that lies on the ground until it is used, then flies under its own thrust and ends
 * by landing, breaking apart or exploding. At rest, a snapping coroutine tilts the moving body
 * toward the surface below. Once the rocket settles, a grounding coroutine keeps X and Z rotation
 * frozen until it is disturbed, and then hands control back to snapping. Using the rocket starts
 * the fly coroutine, whose handle FixedUpdate checks before it steers toward FlyDirection and
 * applies thrust. Contacts made during flight, or while waiting for impact after a short flight,
 * are sorted by relative speed. Launchers subscribe to the explode and end-of-flight events, and a
 * Custom control type leaves steering and thrust to outside code.
 */
using UnityEngine;
using System;
using System.Collections;
using UltimateSurvival;
using Evlemex.OccupyMars.Explosions;
using static Evlemex.OccupyMars.TechTree.TechTreeEnums;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.AntiMeteorite.Data;

namespace Evlemex.OccupyMars.Tools.Detonating
{
	public class Rocket : DetonatingItem, IExplosionEffect, IRocketLauncherSupply
	{
		#region Constants
		/// <summary>
		/// Turns inspector speeds into Lerp factors: rotationAlignmentSpeed 20 becomes 2, so with a
		/// 0.02 s fixed step each step moves 4% toward the target.
		/// </summary>
		private const float ALIGNMENT_PRECISION_EXPANDER = 0.1f;
		private const float GROUND_CHECK_PERIOD = 0.1f;
		private const int EXPLOSION_AUDIO_INDEX = 0;
		/// <summary>
		/// Compared with velocity.sqrMagnitude, so it marks a speed of 1 unit per second.
		/// </summary>
		private const float MIN_VELOCITY = 1f;
		#endregion

		#region Types
		/// <summary>
		/// No means no contact; AllowedCollision is slow contact, where flight goes on with slower
		/// steering; FullCollision is hard contact, where steering stops.
		/// </summary>
		private enum CollisionState { No, AllowedCollision, FullCollision }
		/// <summary>
		/// Engine sound channel whose volume is a fade-in factor times a curve, sampled either by
		/// flight time or by distance. Example: with maxFadingTime 2, a flyTime of 1 gives half the
		/// curve value.
		/// </summary>
		[Serializable]
		private class OwnAudioSource
		{
			#region Fields
			[SerializeField] private AudioSource source;
			/// <summary>
			/// When true, Play waits for the first volume update so the sound starts at a computed
			/// volume; when false, Activate plays it at once.
			/// </summary>
			[SerializeField] private bool enableAudioAtFirstUpdate = true;
			[SerializeField] private float maxFadingTime;
			[SerializeField] private float distributionTime; // if zero distribution from distance
			[Tooltip("How audio volume of the rocket engine changes with distance/time")]
			[SerializeField] private AnimationCurve distribution;
			private float currentFading;
			private bool audioStarted;
			#endregion

			#region Properties
			public bool TimeDistribution
            {
				get
                {
					return distributionTime > 0;
                }
            }
			public float CurrentFading
            {
				get
                {
					return currentFading;
                }
				set
                {
					// Clamped so the fade factor currentFading / maxFadingTime never exceeds 1.
					currentFading = value > maxFadingTime ? maxFadingTime : value;
                }
            }
			#endregion

			#region Public methods
			/// <summary>
			/// Detaches the source from its mixer, silences it and stops it; audioStarted is left
			/// unchanged.
			/// </summary>
			public void Mute()
            {
				source.outputAudioMixerGroup = null;
				source.volume = 0;
				source.Stop();
            }
			public void Activate(UnityEngine.Audio.AudioMixerGroup audioGroup)
            {
				source.outputAudioMixerGroup = audioGroup;
				if (!enableAudioAtFirstUpdate)
					source.Play();
            }

			public void UpdateVolumeFromTime(float distribution)
            {
				// Time is normalised and capped at 1: with distributionTime 4, flyTime 2 samples
				// the curve at 0.5 and any flyTime past 4 samples it at 1.
				float volume = currentFading / maxFadingTime * this.distribution.Evaluate(distribution > distributionTime ? 1 : distribution / distributionTime);
				source.volume = volume;

				if (!audioStarted && enableAudioAtFirstUpdate)
                {
					audioStarted = true;
					source.Play();
				}
			}
			public void UpdateVolumeFromDistance(float distribution)
            {
				// The argument is already a ratio computed in FlyRoutine, so it is sampled
				// unchanged.
				float volume = currentFading / maxFadingTime * this.distribution.Evaluate(distribution);
				source.volume = volume;

				if (!audioStarted && enableAudioAtFirstUpdate)
				{
					audioStarted = true;
					source.Play();
				}
			}
			#endregion
		}
		/// <summary>
		/// Relative-speed thresholds separating safe, landing, breaking and exploding contact;
		/// Awake builds squared copies of them.
		/// </summary>
		[Serializable]
		private struct CollisionParameters
        {
			public float LowSpeed;
			public float MediumSpeed;
			public float HighSpeed;
        }
		#endregion
		#region Fields
		/// <summary>
		/// Explode invokes it once and then clears it.
		/// </summary>
		private Action onExplode;
		/// <summary>
		/// Flights never clear this; ClearOnEndFlyEvent drops its subscribers.
		/// </summary>
		private Action onEndFly;
		[SerializeField] private GameObject rocketObject;
		[SerializeField] private GameObject particleObject;
		[SerializeField] private Rigidbody body;
		private bool interactable = true;
		// Audio
		[Header("Audio")]
		[SerializeField] private OwnAudioSource[] audioSources;

		// Fly
		[Range(0, 255)]
		[SerializeField] float speedStart;
		[Range(0, 255)]
		[SerializeField] float speedEnd;
		[Range(0, 255)]
		[SerializeField] private float accelerationTime;
		// Flight rotation speed is equal to rotationAlignmentSpeed * ALIGNMENT_PRECISION_EXPANDER
		[Range(0, 60), Space]
		[SerializeField] private float rotationAlignmentSpeed;
		[Range(0, 255)]
		[Tooltip("Flying time after which engine will be disabled")]
		[SerializeField] private float powerTime;
		[Range(0, short.MaxValue), Space]
		[Tooltip("Distance at which launch counted as successfull")]
		[SerializeField] private float maxDistance;
		private float rotationAlignmentSpeedOnCollision; // = rotationAlignmentSpeedExpanded * collisionALignmentSpeed
		[Range(0, 1)]
		[Tooltip("Scale from: Rotation alignment speed")]
		[SerializeField] float collisionALignmentSpeed = 0.5f;
		private float rotationAlignmentSpeedExpanded; // = rotationAlignmentSpeed * ALIGNMENT_PRECISION_EXPANDER
		private Vector3 startingLaunchPosition;
		/// <summary>
		/// Squared so distance checks can compare against sqrMagnitude without a square root.
		/// </summary>
		private float maxDistanceSquared;
		/// <summary>
		/// Set once the rocket breaks or explodes; it blocks any further collision or explosion
		/// handling.
		/// </summary>
		private bool destroyed;

		// Collision parameters
		[Header("Collision")]
		[SerializeField] private ExplosionEffect expEff;
		[SerializeField] private CollisionParameters collisionSpeedParameter;
		/// <summary>
		/// Each threshold squared, e.g. 5, 10 and 20 become 25, 100 and 400.
		/// </summary>
		private CollisionParameters collisionSpeedParameterSquared;
		private CollisionState collisionState;

		// Ground-check
		[Header("Ground-check")]
		[SerializeField] private Transform groundTransform;
		[SerializeField] private LayerMask groundMask;
		[Range(0, 60)]
		[SerializeField] private float groundAlignmentSpeed;
		private float groundAlignmentSpeedExpanded; 
		[Range(0, 0.1f)]
		[SerializeField] private float alignmentPeriod;
		[Range(0, 10)]
		[SerializeField] private float groundCheckDistance;

		// Flight
		private float flyTime;

		[Header("Exp")]
		[SerializeField] private float expOnLaunch = 1;
		[SerializeField] private float expOnSuccessfulLaunch = 1;

		private Coroutine landGroundingCoroutine;
		private Coroutine landSnappingCoroutine;
		/// <summary>
		/// A non-null handle means the rocket is flying; FixedUpdate, ProcessCollision and
		/// StartLandingRoutines all test it.
		/// </summary>
		private Coroutine flyCoroutine;
		private bool landAlignmentEnabled; // Stop when Destroy called
		/// <summary>
		/// Together with landAlignmentEnabled, tells OnEnable which routine to restart after a
		/// disable.
		/// </summary>
		private bool flyingEngineEnabled;
		/// <summary>
		/// Set when the engine cut out before maxDistance; the next counted contact then ends the
		/// flight, however gentle it is.
		/// </summary>
		private bool waitingForCollision;
		#endregion

		#region Properties
		public override bool Interactable { 
			get { 
				return interactable; 
			} 
		}
		public ControlBehaviour ControlType { get; set; }
		public float Speed { get; private set; }
		public Vector3 FlyDirection { get; set; } = Vector3.up;
		public ItemPickup ItemPickup {get {return pickup; }}
		public Rigidbody Body { get { return body; } }
		public int AmountOfRocketsInSlot {
			get { return pickup.ItemToAdd.CurrentInStack; }
		}
		public bool isLaunched { get; set; }
		public bool isReusable { get; set; }
		public float RotationSpeed
		{
			get
			{
				return collisionState != CollisionState.No ? rotationAlignmentSpeedOnCollision : rotationAlignmentSpeedExpanded;
			}
		}
		public bool Picked
		{
			get
			{
				return pickup.IsPicked;
			}
		}
		#endregion
		#region IRocketLauncherSupply implementation
		public event Action OnExplode
        {
			add
			{
				onExplode += value;
			}
			remove
			{
				onExplode -= value;
			}
		}
		public event Action OnEndFly
		{
			add
			{
				onEndFly += value;
			}
			remove
			{
				onEndFly -= value;
			}
		}
		/// <summary>
		/// Falls back to this component's object, and caches it, when no separate rocket object is
		/// assigned.
		/// </summary>
		public GameObject GameObject 
		{ 
			get 
			{
				if (rocketObject == null)
					rocketObject = gameObject;
				return rocketObject;
			} 
		}
		#endregion
		#region Mono methods
		/// <summary>
		/// Precomputes the scaled speeds and squared thresholds once; changing inspector values at
		/// runtime does not update these copies.
		/// </summary>
		private void Awake()
        {
			groundAlignmentSpeedExpanded = groundAlignmentSpeed * ALIGNMENT_PRECISION_EXPANDER;
			rotationAlignmentSpeedExpanded = rotationAlignmentSpeed * ALIGNMENT_PRECISION_EXPANDER;
			rotationAlignmentSpeedOnCollision = rotationAlignmentSpeedExpanded * collisionALignmentSpeed;

			maxDistanceSquared = maxDistance * maxDistance;

			collisionSpeedParameterSquared = new CollisionParameters
			{
				LowSpeed = collisionSpeedParameter.LowSpeed * collisionSpeedParameter.LowSpeed,
				MediumSpeed = collisionSpeedParameter.MediumSpeed * collisionSpeedParameter.MediumSpeed,
				HighSpeed = collisionSpeedParameter.HighSpeed * collisionSpeedParameter.HighSpeed,
			};
		}
		protected override void Start()
		{
			base.Start();
			// A freshly spawned rocket starts settling onto the ground.
			StartLandingRoutines();
		}

		private void FixedUpdate()
		{
			if (flyCoroutine == null)
				return;

			if (accelerationTime != 0)
            {
				// Ramps speed over accelerationTime: with speedStart 10, speedEnd 30 and
				// accelerationTime 2, Speed is 20 at flyTime 1, and Lerp caps it at 30 afterwards.
				// With accelerationTime 0, Speed is left unchanged.
				float distribution = flyTime / accelerationTime;
				Speed = Mathf.Lerp(speedStart, speedEnd, distribution);
			}

			const float FIXED_AXES_RANGE = 0f;

			// Speed still ramps under Custom control, but steering and thrust are left to outside
			// code.
			if (ControlType == ControlBehaviour.Custom)
				return;
			if (collisionState != CollisionState.FullCollision)
			{
				// The difference between the target and the current up points along the needed
				// tilt; when it has no horizontal part, no rotation is applied.
				Vector3 direction = (FlyDirection - Transform.up).normalized;

				if (direction.x != FIXED_AXES_RANGE || direction.z != FIXED_AXES_RANGE)
				{
					Vector3 aeulerAngles = Quaternion.LookRotation(direction).eulerAngles;
					// Only pitch and roll come from the look rotation; the body's current yaw is
					// kept.
					Quaternion rotate = Quaternion.Euler(aeulerAngles.x, body.rotation.eulerAngles.y, aeulerAngles.z);
					body.MoveRotation(Quaternion.Lerp(body.rotation,
						rotate,
						(collisionState == CollisionState.No ? rotationAlignmentSpeedExpanded : rotationAlignmentSpeedOnCollision) * Time.fixedDeltaTime));
				}
			}

			// Acceleration mode ignores mass, so Speed is applied directly in units per second
			// squared along the rocket's own up.
			body.AddForce(Transform.up * Speed, ForceMode.Acceleration);
		}

		private void OnEnable()
		{
			// Restarts whichever routine a disable interrupted, preferring landing when both flags
			// are set.
			if (landAlignmentEnabled)
			{
				StartLandingRoutines();
				return;
			}
			if (flyingEngineEnabled)
				flyCoroutine = StartCoroutine(FlyRoutine());
		}
		private void OnDisable()
		{
			// Both stops keep their restore flags set, so OnEnable can resume.
			StopFlyingRoutine();
			StopLandingRoutines();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Clears the restart flags and re-enables the pickup.
			landAlignmentEnabled = false;
			flyingEngineEnabled = false;
			pickup.enabled = true;
		}

		private void OnCollisionEnter(Collision collision)
		{
			// Collisions count only while the engine flag is set, which includes flight
			// interrupted by a disable, or while waiting for impact after a short flight.
			if (!flyingEngineEnabled && !waitingForCollision)
				return;
			BetterDebug.Log("Rocket", Picked + collision.gameObject.name + " " + flyingEngineEnabled + gameObject.transform.position.y);
			ProcessCollision(collision);
		}
		private void OnCollisionStay(Collision collision)
		{
			if (!flyingEngineEnabled && !waitingForCollision)
				return;
			ProcessCollision(collision);
		}
		private void OnCollisionExit(Collision collision)
		{
			if (!flyingEngineEnabled && !waitingForCollision)
				return;
			// Leaving contact restores full steering speed.
			collisionState = CollisionState.No;
		}
        #endregion

        #region Private methods
        private void StartEngineAudio()
        {
			for (int i = 0; i < audioSources.Length; i++)
				audioSources[i].Activate(SoundManager.Instance.envMixer.outputAudioMixerGroup);
		}
		private void ResetEngineAudio()
        {
			for (int i = 0; i < audioSources.Length; i++)
				audioSources[i].Mute();
		}
		private void Explode()
		{
			// A non-reusable rocket detaches its effect so the effect survives rocketObject being
			// destroyed. A reusable one keeps the effect attached and hides it again within the
			// same call. It then resets its flags and is deactivated instead of destroyed.
			detonated = true;
			if (!isReusable)
				expEff.transform.SetNullParent();
			expEff.transform.localEulerAngles = Vector3.zero;
			expEff.gameObject.SetActive(true);
			SoundManager.Instance.PlayClip(SoundManager.Instance.envSounds, SoundManager.Instance.clips[EXPLOSION_AUDIO_INDEX]);
			if (onExplode != null)
            {
				// Subscribers fire only once; a launcher must subscribe again before the next
				// explosion.
				onExplode();
				onExplode = null;
			}
			if (isReusable)
			{
				expEff.gameObject.SetActive(false);
				detonated = false;
				destroyed = false;
				isLaunched = false;
				Deactivate();
				return;
			}
			Destroy(rocketObject);
		}
		private bool CheckGround()
		{
			// True when ground lies within groundCheckDistance along groundTransform's own down
			// axis; triggers are ignored.
			return Physics.Raycast(new Ray(groundTransform.position, -groundTransform.up), groundCheckDistance, groundMask, QueryTriggerInteraction.Ignore);
		}
		
		protected override void OnUse()
		{// Use rocket
			// Passing false clears landAlignmentEnabled, so a later enable does not restart
			// landing; the pickup and interaction stay off until a landing contact turns them back
			// on.
			StopLandingRoutines(false);
			flyCoroutine = StartCoroutine(FlyRoutine());
			UltimateSurvivalMod.GameControllerSecond.Instance.DevPointsManager.AddExp(ActivityType.TechTableUseMaterials, expOnLaunch);
			pickup.enabled = false;
			interactable = false;
			EndUse();
		}

		/// <summary>
		/// Returns the difference between the surface normal straight below and the current up. A
		/// missed ray leaves hit.normal zero, so world up is used instead; an already aligned
		/// rocket gives a zero vector.
		/// </summary>
		private Vector3 GetDestinationRotation()
		{
			RaycastHit hit;
			Physics.Raycast(new Ray(groundTransform.position, Vector3.down), out hit, groundCheckDistance, groundMask, QueryTriggerInteraction.Ignore);
			Vector3 normal = hit.normal == Vector3.zero ? Vector3.up : hit.normal;
			return (normal - groundTransform.up).normalized;
		}

		/// <summary>
		/// Example with squared thresholds 25, 100 and 400: a relative speed of 4 (16) only slows
		/// steering, 8 (64) lands the rocket, 15 (225) breaks it apart and 25 (625) explodes it.
		/// </summary>
		private void ProcessCollision(Collision collision)
		{
			if ((flyCoroutine == null && !waitingForCollision) || destroyed || detonated)
				return;
			// Under Custom control every counted contact is treated as maximum speed, so it passes
			// every finite threshold and explodes.
			float sqrMagnitude = ControlType == ControlBehaviour.Custom ? float.MaxValue : collision.relativeVelocity.sqrMagnitude;
			// While waiting for impact after a short flight, this soft-contact shortcut is
			// skipped.
			if (!waitingForCollision && sqrMagnitude <= collisionSpeedParameterSquared.LowSpeed) // Safe
			{
				collisionState = CollisionState.AllowedCollision;
				return;
			}

			collisionState = CollisionState.FullCollision;

			// The engine stops without restore, so from here on contacts count only while
			// waitingForCollision is set.
			StopFlyingRoutine(false);

			if (sqrMagnitude <= collisionSpeedParameterSquared.MediumSpeed) // quite safe
			{
				// Gentle enough to survive: the rocket becomes pickable again and resumes
				// settling.
				waitingForCollision = false;
				pickup.enabled = true;
				interactable = true;
				StartLandingRoutines();
				return;
			}
			if (sqrMagnitude > collisionSpeedParameterSquared.MediumSpeed && sqrMagnitude <= collisionSpeedParameterSquared.HighSpeed)
			{
				// Disassemble
				destroyed = true;
				// Integrity falls linearly from 1 at MediumSpeed to 0 at HighSpeed: with squares
				// 100 and 400, a square of 225 gives 1 - 125/300, about 0.58.
				Disassemble(Map(sqrMagnitude, collisionSpeedParameterSquared.MediumSpeed, collisionSpeedParameterSquared.HighSpeed, 1, 0));
				return;
			}
			if (sqrMagnitude > collisionSpeedParameterSquared.HighSpeed)
			{
				destroyed = true;
				// Explode
				Explode();
			}
		}

		/// <summary>
		/// Replaces the rocket with a drag-builder part of the given integrity, and removes the
		/// pickup so it is neither saved nor tracked.
		/// </summary>
		private void Disassemble(float objectIntegrity = 1)
		{
			DragBuilder.DragBuilder dragBuilder = pickup.swapToDragBuilder();
			pickup.useItemPickupSave = false;
			PickableItemsManager.Remove(pickup);
			dragBuilder.createPart(Mathf.Clamp(objectIntegrity, 0, 1), null);
			Debug.Log("destroy rocket");
			Destroy(rocketObject);
		}

		private void StartLandingRoutines()
		{// Start landing routines
			// Never starts a second snapping routine, and never starts landing while a flight
			// runs.
			if (landSnappingCoroutine == null && flyCoroutine == null)
			{
				landSnappingCoroutine = StartCoroutine(LandSnappingRoutine());
				landAlignmentEnabled = true;
			}
		}
		private void StopFlyingRoutine(bool restoreOnEnable=true)
		{// Stop flying routine
			// restoreOnEnable decides whether a later enable may restart flight; stopping also
			// turns off the exhaust and mutes the engine.
			if (flyCoroutine != null)
			{
				StopCoroutine(flyCoroutine);
				flyCoroutine = null;
				flyingEngineEnabled = restoreOnEnable;
				particleObject.SetActive(false);
				ResetEngineAudio();
			}
		}
		private void StopLandingRoutines(bool restoreOnEnable=true)
		{// Stop landing routine(s)
			// The flag is set even when nothing was running; snapping is stopped if active,
			// otherwise grounding is stopped and its rotation freeze is lifted.
			landAlignmentEnabled = restoreOnEnable;
			if (landSnappingCoroutine != null)
			{
				StopCoroutine(landSnappingCoroutine);
				landSnappingCoroutine = null;
			}
			else if (landGroundingCoroutine != null)
			{
				StopCoroutine(landGroundingCoroutine);
				landGroundingCoroutine = null;
				body.constraints = RigidbodyConstraints.None;
			}
		}
		#endregion
		#region Private routines
		private IEnumerator FlyRoutine()
		{
			particleObject.SetActive(true);
			StartEngineAudio();
			startingLaunchPosition = Transform.position;
			flyingEngineEnabled = true;
			float currentDistanceSquared = 0;
			Transform playerTransform = GameController.LocalPlayer.transform;
			flyTime = 0;

			// Loops until powerTime elapses or, except under Custom control, the rocket is
			// maxDistance from its launch point.
			while (flyTime < powerTime && (ControlType == ControlBehaviour.Custom || currentDistanceSquared < maxDistanceSquared))
			{
				yield return null;
				flyTime += Time.deltaTime;
				currentDistanceSquared = (ownTransform.position - startingLaunchPosition).sqrMagnitude;
				// Volume follows distance to the player, falling back to the launch point when
				// there is no player: with maxDistance 100 and the player 50 units away, the ratio
				// is 2500 / 10000 = 0.25.
				float distantaceForLauncher = playerTransform == null ? currentDistanceSquared : (ownTransform.position - playerTransform.position).sqrMagnitude;
				float distribution = distantaceForLauncher / maxDistanceSquared;
				for (int i = 0; i < audioSources.Length; i++)
				{
					audioSources[i].CurrentFading = flyTime;
					if (audioSources[i].TimeDistribution)
						audioSources[i].UpdateVolumeFromTime(flyTime);
					else
						audioSources[i].UpdateVolumeFromDistance(distribution);
				}
			}
			// The engine cut out short of maxDistance: the rocket keeps falling and waits for
			// impact.
			if (currentDistanceSquared < maxDistanceSquared)
				waitingForCollision = true;
			else
			{
				if (ControlType == ControlBehaviour.Base) // Give experience only when the start of the projectile has been neat
				{
					UltimateSurvivalMod.GameControllerSecond.Instance.DevPointsManager.AddExp(ActivityType.TechTableUseMechanics, this.expOnSuccessfulLaunch);
					UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ROCKET_SCIENCE);
				}
				Debug.Log("destroy rocket");
				// Reaching maxDistance counts as a successful launch, and the rocket is removed.
				Destroy(rocketObject);
			}
			ResetEngineAudio();
			// The next flight starts under base steering unless the launcher sets Custom again.
			ControlType = ControlBehaviour.Base;
			particleObject.SetActive(false);
			flyingEngineEnabled = false;
			// Cleared before onEndFly fires, so FixedUpdate stops thrust and a listener can start
			// landing.
			flyCoroutine = null;

			if (onEndFly != null)
				onEndFly();
		}

		private IEnumerator LandSnappingRoutine()
		{
			// Polls every alignmentPeriod seconds, or every frame when that is 0, since yielding
			// null waits one frame.
			WaitForSeconds waitPeriod = alignmentPeriod == 0 ? null : new WaitForSeconds(alignmentPeriod);
			body.constraints = RigidbodyConstraints.None;

			while (true)
			{
				yield return waitPeriod;
				// Tilts toward the ground only while the rocket is loose and moving faster than 1
				// unit per second; the Lerp factor uses the poll interval as its time step.
				if (!Picked && body.velocity.sqrMagnitude > MIN_VELOCITY)
				{
					Vector3 direction = GetDestinationRotation();
					if (direction.x != 0 && direction.z != 0) // x y z
					{
						Vector3 aeulerAngles = Quaternion.LookRotation(direction).eulerAngles;
						if (aeulerAngles.x != 0 || aeulerAngles.z != 0)
						{
							Quaternion rotate = Quaternion.Euler(aeulerAngles.x, body.rotation.eulerAngles.y, aeulerAngles.z);
							body.MoveRotation(Quaternion.Lerp(body.rotation,
								rotate,
								groundAlignmentSpeedExpanded * (alignmentPeriod == 0 ? Time.deltaTime : alignmentPeriod)));
						}
					}
				}
				// Settled once the rocket is slow and ground is close underneath.
				if (!Picked && body.velocity.sqrMagnitude <= MIN_VELOCITY && CheckGround())
					break;
			}

			// Freezing X and Z rotation keeps the resting rocket from tipping; the grounding
			// routine watches for it to move again.
			body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			landSnappingCoroutine = null;
			landGroundingCoroutine = StartCoroutine(LandGroundingRoutine());
		}

		private IEnumerator LandGroundingRoutine()
		{
			// Checks every 0.1 s; once the rocket moves faster than 1 unit per second or loses
			// ground, it hands back to snapping, which unfreezes rotation.
			WaitForSeconds waitPeriod = new WaitForSeconds(GROUND_CHECK_PERIOD);
			do
			{
				yield return waitPeriod;
			}
			while (body.velocity.sqrMagnitude <= MIN_VELOCITY && CheckGround());
			landGroundingCoroutine = null;
			landSnappingCoroutine = StartCoroutine(LandSnappingRoutine());
		}
		#endregion
		#region IExplosionEffect implementation
		public void OnExplosion(ExplosionEffect exp, Collider hit)
		{
			if (detonated || destroyed)
				return;
			// Only blasts centred within half their radius count; both routines stop without
			// restore so nothing resumes after the explosion.
			if (Vector3.Distance(exp.transform.position, ownTransform.position) > exp.radius * 0.5f)
				return;

			StopFlyingRoutine(false);
			StopLandingRoutines(false);

			Explode();
		}
		#endregion
		#region Static methods
		/// <summary>
		/// Linear remap of value from the range istart..istop onto ostart..ostop.
		/// </summary>
		private static float Map(float value, float istart, float istop, float ostart, float ostop)
		{
			return ostart + (ostop - ostart) * ((value - istart) / (istop - istart));
		}
		#endregion

		#region IRocketLauncherSupply implementations
		public void Launch()
        {
			// Goes through the base Use rather than calling OnUse directly.
			Use();
		}
			
		public void Activate()
        {
			rocketObject.SetActive(true);
        }

		public void Deactivate()
        {
			// Explode uses this to park a reusable rocket instead of destroying it.
			rocketObject.SetActive(false);
        }

        /// <summary>
        /// Needed because onEndFly survives each flight, unlike onExplode.
        /// </summary>
        public void ClearOnEndFlyEvent()
        {
			onEndFly = null;
        }
        #endregion
    }
}
