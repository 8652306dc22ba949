/*
 * Flies a rigidbody drone from an input source through battery-powered engines, switching between
 * active flight and a land-then-grounded cycle. Activate turns the engines on, stops the cycle
 * coroutines, starts a periodic ground check and enables the collision detectors; Deactivate
 * undoes this and restarts landing. While landing, the body is levelled until it is slow and near
 * the ground, then a grounded coroutine waits until the drone moves or loses the ground. Update
 * chooses the engine visuals and reads input; FixedUpdate turns the mean engine power and the
 * input into velocity changes and rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Evlemex.OccupyMars.DroneHelicopter.Additionals;
using Evlemex.OccupyMars.DroneHelicopter.Batteries;
using Evlemex.OccupyMars.DroneHelicopter.Boards;
using Evlemex.OccupyMars.DroneHelicopter.Engines;
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors;

using Sirenix.OdinInspector;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Evlemex.OccupyMars.DroneHelicopter
{
    [RequireComponent(typeof(Rigidbody))]
    public class HelicopterDrone : MonoBehaviour
    {
        [Header("General")]
        [SerializeField]
        private Vector2 tiltAmount;
        [SerializeField]
        private Vector2 inputSpeed;
        [SerializeField]
        private Vector2 maxSpeed;

        [Header("Animation")]
        [SerializeField]
        private float tiltTime;
        [SerializeField]
        private float yawPower;
        [SerializeField]
        private float yawTime;

        [Header("Force")]
        [SerializeField]
        private ForceImpact forces;

        /// <summary>
        /// Fractions of inputSpeed above which ClampSpeed treats the demand on an axis as
        /// intentional movement.
        /// </summary>
        [Header("Additional")]
        [SerializeField]
        [Range(0, 1f)]
        private float accelerationThreshold;
        /// <summary>
        /// Smoothing time used when braking toward zero velocity.
        /// </summary>
        [SerializeField]
        [Range(0, 1f)]
        private float slowdownThreshold;
        /// <summary>
        /// Lerp factor between the current speed and the axis maximum when capping speed.
        /// </summary>
        [SerializeField]
        private float clampThreshold;
        [SerializeField]
        private Vector3 desiredMovementSensitivity = new Vector3(1, 1, 1);
        [SerializeField]
        private Vector3 rotationSensitivity = new Vector3(1, 1, 1);
        [SerializeField]
        private Vector3 inputVectorMultiplier = new Vector3(1, 1, 1);

        [Header("Ground-check")]
        [SerializeField]
        private Transform groundTransform;
        [SerializeField]
        private LayerMask groundMask;
        /// <summary>
        /// Ray length below groundTransform within which the drone counts as on the ground.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float groundCheck;

        [Header("Parts")]
        [SerializeField]
        private SolarBattery battery;
        [SerializeField]
        private DroneEngine[] engines;

        [Header("Detectors")]
        [SerializeField]
        private CollisionDetectorController collisionController;

        [Header("Events")]
        [SerializeField]
        private UnityEvent onLand;
        [SerializeField]
        private UnityEvent onLostGround;

        /// <summary>
        /// Used as the fraction of remaining tilt removed per landing tick, not as a duration.
        /// </summary>
        private static readonly float ACCELEROMETER_ALIGNMENT_TIME = 0.1f;
        private static readonly float GROUND_CHECK_PERIOD = 0.1f;
        /// <summary>
        /// Speed threshold for the landing and grounded loops; it also gates the custom engine
        /// visuals.
        /// </summary>
        private static readonly float MIN_VELOCITY = 1f;

        private VisualizationType engineVisualization;

        /// <summary>
        /// These handles double as state: Grounded and Landing only check whether the matching
        /// handle is non-null.
        /// </summary>
        private Coroutine groundingCoroutine;
        private Coroutine groundCoroutine;
        private Coroutine landCoroutine;

        private Rigidbody body;

        private IDroneInput input;
        private Boards.IBoard board;
        private Vector2 tiltingVelocity;

        private Vector3 desiredMovement;
        private Vector3 bodyVelocity;
        /// <summary>
        /// The input after collision scaling and the multiplier. Update writes it; ApplyInput and
        /// the visual choice read it.
        /// </summary>
        [SerializeField]
        private Vector3 inputVector;
        private Vector3 rotation;

        /// <summary>
        /// Holds the body's speed, refreshed in FixedUpdate. It is compared with MIN_VELOCITY and
        /// divided by maxAcceleration.
        /// </summary>
        private float absoluteAcceleration;
        /// <summary>
        /// Mean engine power level in 0..1, recomputed only in FixedUpdate while input is active.
        /// </summary>
        private float enginesOverallPower;
        private float rotationVelocity;

        /// <summary>
        /// Starts as the smaller max speed; ClampSpeed switches it to the axis being driven.
        /// </summary>
        private float maxAcceleration;
        /// <summary>
        /// Accumulated yaw target, advanced each step by the scaled pedal input.
        /// </summary>
        private float rotationAmount;
        private float rotationChange;

        /// <summary>
        /// Set by GroundingRoutine while the ground ray hits; it suppresses tilt and yaw in
        /// ApplyInput.
        /// </summary>
        private bool blockGroundRotation;

        public bool Grounded
        {
            get => groundCoroutine != null;
        }

        /// <summary>
        /// Percentage is a ratio, so this is true whenever any charge remains and draining is
        /// allowed.
        /// </summary>
        public bool HasPower
        {
            get => battery.Percentage != 0 && battery.IsConsumable;
        }

        public bool HasBoard
        {
            get => board != null;
        }

        public bool Landing
        {
            get => landCoroutine != null;
        }

        private void Awake()
        {
            // Update and FixedUpdate read input without null checks, so a child implementing
            // IDroneInput is required.
            input = GetComponentInChildren<IDroneInput>();

            body = GetComponent<Rigidbody>();

            // Example: maxSpeed (8, 12) gives 8.
            maxAcceleration = Mathf.Min(maxSpeed.x, maxSpeed.y);

            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].Init(gameObject, battery);
            }

            // Initialize comes first because the controller runs its coroutines on this host.
            // Disable only acts if enabled was serialized as true.
            collisionController.Initialize(this);
            collisionController.Disable();
        }

        private void Start()
        {
            // The drone starts in the landing cycle; the guard avoids a second coroutine if one
            // already runs.
            if (landCoroutine == null && groundCoroutine == null)
            {
                landCoroutine = StartCoroutine(LandRoutine());
            }

        }

        private void OnEnable()
        {
            // Solar charging follows the time controller's two events. Subscribing here and
            // unsubscribing in OnDisable stops charging while the drone is disabled.
            MainTimeControler.after10MinuteUpdateEvent += battery.ChargeFromSolar;
            MainTimeControler.forceAfter10MinuteEvent += battery.ChargeFromSolar;
        }

        private void OnDisable()
        {
            MainTimeControler.after10MinuteUpdateEvent -= battery.ChargeFromSolar;
            MainTimeControler.forceAfter10MinuteEvent -= battery.ChargeFromSolar;
        }

        private void Update()
        {
            // Powered engines with nonzero input use the power-driven visual. Otherwise, movement
            // above MIN_VELOCITY, active input or being grounded selects the speed-driven visual;
            // anything else selects none.
            if (enginesOverallPower > Mathf.Epsilon && inputVector != Vector3.zero)
            {
                engineVisualization = VisualizationType.Yes;
            }
            else if (absoluteAcceleration > MIN_VELOCITY || input.Active || Grounded)
            {
                engineVisualization = VisualizationType.Custom;
            }
            else
            {
                engineVisualization = VisualizationType.None;
            }

            SwapEnginesVisualisation(engineVisualization);

            if (engineVisualization == VisualizationType.Yes)
            {
                Vector2 horizontalVector = new(inputVector.x, inputVector.z);

                // Example: cyclic (0.6, 0.8) with throttle -0.5 gives max(1.0, 0.5) = 1.0. A
                // scaled value above 1 is rejected by the engine setter, which keeps the previous
                // potential.
                float inputMagnitude = Mathf.Max(horizontalVector.magnitude, Mathf.Abs(inputVector.y));

                SetEnginesPotential(inputMagnitude);
            }
            else if (engineVisualization == VisualizationType.Custom)
            {
                // Example: a speed of 4 with maxAcceleration 8 gives a spin parameter of 0.5.
                float customParameter = absoluteAcceleration / maxAcceleration;

                for (int i = 0; i < engines.Length; i++)
                {
                    engines[i].CustomParameter = customParameter;
                }
            }

            // The engines update every frame regardless of input, so power keeps ramping or
            // decaying and the blades keep animating.
            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].Update();
            }

            // No input is read while landing or while input is inactive, and inputVector keeps its
            // last value.
            if (Landing || !input.Active)
            {
                return;
            }

            // With no board, or with zero mean engine power, the stored input is cleared so
            // ApplyInput and the visuals see no demand.
            if (!RequestForInput())
            {
                ResetInput();
                return;
            }

            // Becomes the per-step yaw change used in ApplyInput.
            rotationChange = input.Pedals * yawPower;

            inputVector = new(input.Cyclic.x, input.Throttle, input.Cyclic.y);
            // Collision scaling runs before the multiplier, so detectors act on raw stick values.
            inputVector = collisionController.ProcessVector(inputVector);
            inputVector = new(inputVector.x * inputVectorMultiplier.x, inputVector.y * inputVectorMultiplier.y, inputVector.z * inputVectorMultiplier.z);

            if (inputVector != Vector3.zero)
            {
                body.isKinematic = false;
            }
        }

        private void FixedUpdate()
        {
            // With input inactive, the body receives the zero-throttle force without engine-power
            // scaling, and its speed is still capped.
            if (!input.Active)
            {
                body.AddRelativeForce(Vector3.up * forces.Stay * Time.fixedDeltaTime, ForceMode.VelocityChange);

                ClampSpeed();

                absoluteAcceleration = body.velocity.magnitude;
                return;
            }

            // Power is averaged before RequestForInput, which depends on it.
            UpdateEnginesInfo();

            if (RequestForInput())
            {
                ApplyInput();
            }

            ClampSpeed();
        }

        private void ResetInput()
        {
            inputVector = Vector3.zero;
            rotationChange = 0f;
        }

        private void ApplyInput()
        {
            // The horizontal axes scale by inputSpeed. Vertical uses Up for positive throttle,
            // Down by magnitude for negative throttle, and Stay for zero; the whole vector is
            // scaled by mean power. Example: throttle 0.5, Up 20 and power 0.8 give y = 8.
            desiredMovement = new Vector3()
            {
                x = inputVector.x * inputSpeed.x,
                y = inputVector.y > 0f ? inputVector.y * forces.Up : inputVector.y < 0f ? Math.Abs(inputVector.y) * forces.Down : forces.Stay,
                z = inputVector.z * inputSpeed.y,

            } * enginesOverallPower;

            desiredMovement = new Vector3(desiredMovementSensitivity.x * desiredMovement.x, desiredMovementSensitivity.y * desiredMovement.y, desiredMovementSensitivity.z * desiredMovement.z);

            // A velocity change per fixed step in local space, so desiredMovement acts as an
            // acceleration that ignores mass.
            body.AddRelativeForce(desiredMovement * Time.fixedDeltaTime, ForceMode.VelocityChange);

            // While on the ground, thrust still applies but tilt and yaw stay unchanged.
            if (blockGroundRotation)
            {
                return;
            }

            // Forward input tilts about x and sideways input tilts about z (negated), both
            // smoothed over tiltTime. The components of tiltingVelocity are swapped relative to
            // rotation.
            rotation.x = Mathf.SmoothDamp(rotation.x, tiltAmount.y * inputVector.z * enginesOverallPower * rotationSensitivity.x, ref tiltingVelocity.y, tiltTime);
            rotation.z = Mathf.SmoothDamp(rotation.z, tiltAmount.x * -inputVector.x * enginesOverallPower * rotationSensitivity.z, ref tiltingVelocity.x, tiltTime);
            // Example: rotationAmount 90, change 2 and power 1 target 92, and rotationAmount then
            // becomes 92.
            rotation.y = Mathf.SmoothDamp(rotation.y, (rotationAmount + rotationChange * enginesOverallPower) * rotationSensitivity.y, ref rotationVelocity, yawTime);

            rotationAmount += rotationChange * enginesOverallPower;

            // This overwrites the body's rotation with the tracked angles, replacing any turn
            // caused by collisions.
            body.MoveRotation(Quaternion.Euler(rotation));
        }

        private void ClampSpeed()
        {
            // Example: a threshold of 0.2 with inputSpeed.y 10 means forward demand above 2
            // counts. Forward is checked before sideways, so only one axis maximum applies.
            float xThreshold = accelerationThreshold * inputSpeed.x;
            float zThreshold = accelerationThreshold * inputSpeed.y;

            if (Mathf.Abs(desiredMovement.z) > zThreshold)
            {
                maxAcceleration = maxSpeed.y;

                // The cap lies between the current speed and the max. With speed 20, max 12 and
                // factor 0.5, the cap is 16, so overspeed bleeds off over several steps; below the
                // max, nothing changes.
                body.velocity = Vector3.ClampMagnitude(body.velocity, Mathf.Lerp(body.velocity.magnitude, maxSpeed.y, clampThreshold));
            }
            else if (Mathf.Abs(desiredMovement.x) > xThreshold)
            {
                maxAcceleration = maxSpeed.x;

                body.velocity = Vector3.ClampMagnitude(body.velocity, Mathf.Lerp(body.velocity.magnitude, maxSpeed.x, clampThreshold));
            }
            else
            {
                // With no axis demand, velocity eases to zero. desiredMovement is not reset when
                // input turns inactive, so that path depends on the last applied input.
                body.velocity = Vector3.SmoothDamp(body.velocity, Vector3.zero, ref bodyVelocity, slowdownThreshold);
            }

            absoluteAcceleration = body.velocity.magnitude;
        }

        private bool CheckGround()
        {
            // The ray follows groundTransform's local down, so a tilted drone probes at an angle.
            return Physics.Raycast(new Ray(groundTransform.position, -groundTransform.up), groundCheck, groundMask, QueryTriggerInteraction.Ignore);
        }

        private bool RequestForInput()
        {
            return HasBoard && !Mathf.Approximately(enginesOverallPower, 0f);
        }

        private void UpdateEnginesInfo()
        {
            enginesOverallPower = 0f;

            for (int i = 0; i < engines.Length; i++)
            {
                enginesOverallPower += engines[i].AbsolutePower;
            }

            // Example: levels 1, 1, 0.5 and 0.5 give 0.75.
            enginesOverallPower /= engines.Length;
        }

        private void ResetBodyRotation()
        {
            // Re-bases the tracked angles onto the body's actual orientation, choosing the nearest
            // equivalent so SmoothDamp does not spin through a full turn. The yaw accumulator and
            // the smoothing state restart from there.
            rotation = rotation.GetClosestAngles(body.rotation.eulerAngles);

            tiltingVelocity = Vector2.zero;
            rotationVelocity = 0f;
            rotationAmount = rotation.y;
        }

        private IEnumerator LandRoutine()
        {
            // Clears spin, stored input and engine requests. The PowerPotential setter ignores
            // disabled engines, and Off has already zeroed theirs.
            body.angularVelocity = Vector3.zero;

            ResetInput();
            foreach (DroneEngine engine in engines)
            {
                engine.CustomParameter = 0f;
                engine.PowerPotential = 0f;
            }
            WaitForSeconds waitPeriod = new(GROUND_CHECK_PERIOD);

            // Runs at least once and ends only when speed is at most MIN_VELOCITY and the ground
            // ray hits.
            do
            {
                // Each tick removes 10% of the remaining pitch and roll while keeping the current
                // yaw.
                if (input.RotationAllowed)
                {
                    Vector3 targetEuler = Quaternion.identity.eulerAngles;
                    targetEuler.y = body.rotation.eulerAngles.y;

                    body.MoveRotation(Quaternion.Lerp(body.rotation, Quaternion.Euler(targetEuler), ACCELEROMETER_ALIGNMENT_TIME));
                }

                yield return waitPeriod;
            }
            while (absoluteAcceleration > MIN_VELOCITY || !CheckGround());

            onLand.Invoke();

            // The handle is cleared before GroundRoutine starts, so Landing becomes false and
            // Grounded true in the same frame.
            landCoroutine = null;

            groundCoroutine = StartCoroutine(GroundRoutine());
        }
        private IEnumerator GroundRoutine()
        {
            WaitForSeconds waitPeriod = new(GROUND_CHECK_PERIOD);

            // Waits at least one tick, then exits once speed reaches MIN_VELOCITY or the ray
            // misses, firing onLostGround and returning to landing.
            do
            {
                yield return waitPeriod;
            }
            while (absoluteAcceleration < MIN_VELOCITY && CheckGround());

            onLostGround.Invoke();

            groundCoroutine = null;

            landCoroutine = StartCoroutine(LandRoutine());
        }
        /// <summary>
        /// Runs between Activate and Deactivate. On leaving the ground, the body becomes
        /// non-kinematic, and if rotation was blocked, the angles are re-based before control
        /// resumes.
        /// </summary>
        private IEnumerator GroundingRoutine()
        {
            WaitForSeconds waitPeriod = new(GROUND_CHECK_PERIOD);
            while (true)
            {
                yield return waitPeriod;

                bool isOnGround = CheckGround();

                if (!isOnGround)
                {
                    body.isKinematic = false;

                    if (blockGroundRotation)
                    {
                        ResetBodyRotation();
                    }
                }

                blockGroundRotation = isOnGround;
            }
        }

        private void SetEnginesPotential(in float potential)
        {
            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].PowerPotential = potential;
            }
        }

        private void SwapEnginesVisualisation(in VisualizationType visualization)
        {
            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].Visualisation = visualization;
            }
        }

        public void Activate()
        {
            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].On();
            }

            // Stopping both cycle coroutines makes Landing and Grounded false while flying.
            if (groundCoroutine != null)
            {
                StopCoroutine(groundCoroutine);
                groundCoroutine = null;
            }
            if (landCoroutine != null)
            {
                StopCoroutine(landCoroutine);
                landCoroutine = null;
            }

            groundingCoroutine = StartCoroutine(GroundingRoutine());

            collisionController.Enable();

            // Runs last, syncing the tracked angles to whatever orientation landing left.
            ResetBodyRotation();
        }

        public void Deactivate()
        {
            // The next Activate re-bases these angles from the body.
            rotation = Vector3.zero;

            for (int i = 0; i < engines.Length; i++)
            {
                engines[i].Off();
            }

            if (groundingCoroutine != null)
            {
                // Unblocks rotation, since no ground check runs until the next Activate.
                blockGroundRotation = false;

                StopCoroutine(groundingCoroutine);
                groundingCoroutine = null;
            }

            landCoroutine = StartCoroutine(LandRoutine());

            collisionController.Disable();
        }

        /// <summary>
        /// Receives the board, or null when it is unusable. A null board makes RequestForInput
        /// false, which blocks all pilot input.
        /// </summary>
        public void OnBoardConnect(IBoard board)
        {
            this.board = board;
        }

        /// <summary>
        /// Vertical force factors: Up per unit of positive throttle, Down per unit of negative
        /// throttle, and Stay used at zero throttle and while input is inactive.
        /// </summary>
        [Serializable]
        private struct ForceImpact
        {
            public float Up;
            public float Stay;
            public float Down;
        }
    }
}
