/*
 * Drives a physics vehicle made of wheel colliders on a Rigidbody, and ties it to battery, jet and
 * board controllers. Start stores the wheel mesh rotations, sets the centre of mass and the
 * starting torque, and gives the battery controller the charged speed and torque. Move is the
 * per-step driving call: it moves the wheel meshes onto their colliders, clamps the inputs,
 * steers, detects ground contact, applies drive, reverse and handbrake torque, caps the speed,
 * picks a gear, adds downforce, adjusts torque for wheel slip and finally fires UppdateWheels.
 * ManageChargeLevel and SetDefaultMaxSpeed rewrite m_Topspeed and m_FullTorqueOverAllWheels, which
 * CapSpeed, GearChanging and AdjustTorque read.
 */
using System;
using System.Linq;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace UnityStandardAssets.Vehicles.Car
{
    [Obsolete("Not used any more")]
    public class CarController : MonoBehaviour
    {
        public delegate void UpEvent();
        /// <summary>
        /// Invoked with no arguments as the last step of every Move call, after all wheel torques
        /// for that step are set.
        /// </summary>
        public CarController.UpEvent UppdateWheels;
        [HeaderAttribute("Drive model settings")]
        [SerializeField]
        private CarDriveType m_CarDriveType = CarDriveType.FourWheelDrive;
        [SerializeField]
        private WheelCollider[] m_WheelColliders = new WheelCollider[4];
        [SerializeField]
        private GameObject[] m_WheelMeshes = new GameObject[4];
        [SerializeField]
        private WheelEffects[] m_WheelEffects = new WheelEffects[4];
        [SerializeField]
        private float m_Downforce = 100f;
        [SerializeField]
        private float m_Topspeed = 200f;
        [SerializeField]
        private static int NoOfGears = 5;
        [Header("Additional controllers")]
        public QuadBatteryController batteryController;
        public QuadJetController jetController;
        public QuadBoardController boardController;
        [SerializeField]
        private Vector3 normalizeWheelAngle;
        [SerializeField]
        private Vector3 m_CentreOfMassOffset;
        [SerializeField]
        private float m_MaximumSteerAngle;
        [Range(0f, 1f)]
        [SerializeField]
        private float m_SteerHelper;
        [Range(0f, 1f)]
        [SerializeField]
        private float m_TractionControl;
        [SerializeField]
        private float m_FullTorqueOverAllWheels;
        [SerializeField]
        private float m_ReverseTorque;
        [SerializeField]
        private float m_MaxHandbrakeTorque;
        [SerializeField]
        private SpeedType m_SpeedType;
        [SerializeField]
        private float m_SlipLimit;
        [SerializeField]
        private float m_BrakeTorque;
        [SerializeField]
        private float m_SteerToSpeedRatio;
        [SerializeField]
        private GameObject lights;
        public VehicleType vehicleType;
        public GameObject caseUpgrade;
        public QuadEnabler quadEnabler;
        public bool caseUpgraded;
        /// <summary>
        /// Grows by deltaTime/5 on each ManageChargeLevel call while the battery cannot drive, so
        /// it reaches 1 after five seconds of accumulated time, and resets to 0 once it can.
        /// </summary>
        private float timeFromUncharge;
        private Quaternion[] m_WheelMeshLocalRotations;
        private Vector3 m_Prevpos;
        private Vector3 m_Pos;
        private float m_SteerAngle;
        private int m_GearNum;
        private float m_GearFactor;
        private float m_OldRotation;
        /// <summary>
        /// Total drive torque that ApplyDrive splits across the driven wheels; AdjustTorque lowers
        /// it on wheel slip and raises it back, never above m_FullTorqueOverAllWheels.
        /// </summary>
        private float m_CurrentTorque;
        private Rigidbody m_Rigidbody;
        private const float k_ReversingThreshold = 0.01f;
        public QuadScreenController quadScreenParamsPasser;
        private float currentSteerAngle;
        private bool isTouchingGround;
        private float currentSpeedInKph;
        /// <summary>
        /// Together with numberOfObservation this gives the average speed as accumulatedSpeed /
        /// numberOfObservation; Move adds to both once per call.
        /// </summary>
        public float accumulatedSpeed;
        public int numberOfObservation;
        public float timeOfDrive;
        public float handBrakeTorque;
        public float thrustTorque;
        public float Torquetosend;
        public float M_TopSpeed
        {
            get
            {
                return this.m_Topspeed;
            }
        }
        public bool Skidding { get; private set; }
        public float BrakeInput { get; private set; }
        public float CurrentSteerAngle
        {
            get
            {
                return this.m_SteerAngle;
            }
        }
        public float CurrentSpeed
        {
            get
            {
                // Converts metres per second to miles per hour: 10 m/s reads as about 22.37.
                return this.m_Rigidbody.velocity.magnitude * 2.2369363f;
            }
        }
        public float MaxSpeed
        {
            get
            {
                return this.m_Topspeed;
            }
        }
        public float Revs { get; private set; }
        public float AccelInput { get; private set; }

        public bool IsTouchingGround
        {
            get
            {
                return this.isTouchingGround;
            }
            private set
            {
                this.isTouchingGround = value;
            }
        }

        private void Start()
        {
            // The array is sized by the colliders but filled from m_WheelMeshes at the same index,
            // so there must be at least as many meshes as colliders.
            this.m_WheelMeshLocalRotations = new Quaternion[this.m_WheelColliders.Length];
            for (int i = 0; i < this.m_WheelMeshLocalRotations.Length; i++)
            {
                this.m_WheelMeshLocalRotations[i] = this.m_WheelMeshes[i].transform.localRotation;
            }

            // The centre of mass is set on the Rigidbody attached to collider 0.
            this.m_WheelColliders[0].attachedRigidbody.centerOfMass = this.m_CentreOfMassOffset;
            // Replaces the serialized handbrake torque, so a handbrake input of 1 gives
            // float.MaxValue brake torque.
            this.m_MaxHandbrakeTorque = float.MaxValue;
            this.m_Rigidbody = base.GetComponent<Rigidbody>();
            // Traction control starts the torque reduced: full 280 with traction 0.5 gives 140.
            this.m_CurrentTorque = this.m_FullTorqueOverAllWheels - (this.m_TractionControl * this.m_FullTorqueOverAllWheels);
            this.isTouchingGround = true;
            // The battery controller is initialised before its speedSetting is written, and the
            // charged values become the starting point of the ManageChargeLevel blend.
            this.batteryController.Init(base.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>());
            this.boardController.Init();
            this.batteryController.speedSetting.chargedSpeed = this.m_Topspeed;
            this.batteryController.speedSetting.chargedTorque = this.m_FullTorqueOverAllWheels;
        }


        private void FixedUpdate()
        {
            if (this.jetController != null)
                this.jetController.UpdateJet();
            // An empty battery switches the jet off on each physics step.
            if (!this.CanDrive() && this.jetController != null)
                this.jetController.DeactivateJet();

            // With nobody inside, or the board missing or broken, Move runs with no steering or
            // throttle and a handbrake of 1; the footbrake of 1 clamps to 0, so only the handbrake
            // holds the vehicle.
            if (!this.quadEnabler.isInside || !this.boardController.isInstalled || this.boardController.isBroken)
                this.Move(0, 0, 1, 1);
        }

        private void OnDestroy()
        {
            this.batteryController.Deinit();
        }

        public void TryGetItemContainer()
        {

        }

        public void MountExtraCases()
        {
            this.caseUpgrade.SetActive(true);
        }

        private void GearChanging()
        {
            // f is speed as a fraction of top speed, and each gear covers one equal band of it.
            float f = Mathf.Abs(this.CurrentSpeed / this.MaxSpeed);
            float upgearlimit = (1f / NoOfGears) * (this.m_GearNum + 1);
            float downgearlimit = (1f / NoOfGears) * this.m_GearNum;

            // With 5 gears in gear 1 the band is 0.2 to 0.4: f = 0.15 drops to gear 0 and f = 0.45
            // climbs to gear 2. Both limits come from the gear at entry, so a call moves at most
            // one gear.
            if (this.m_GearNum > 0 && f < downgearlimit)
            {
                m_GearNum--;
            }

            if (f > upgearlimit && (this.m_GearNum < (NoOfGears - 1)))
            {
                m_GearNum++;
            }
        }

        private static float CurveFactor(float factor)
        {
            // Eases a 0..1 factor so it rises fast and then flattens: 0.5 gives 0.75 and 1 gives
            // 1.
            return 1 - (1 - factor) * (1 - factor);
        }

        private static float ULerp(float from, float to, float value)
        {
            // Unlike Mathf.Lerp this does not clamp value: from 0 to 10 with value 1.5 gives 15.
            return (1.0f - value) * from + value * to;
        }

        private void CalculateGearFactor()
        {
            float f = (1f / NoOfGears);
            // Finds where the speed fraction sits inside the current gear's band, then eases
            // m_GearFactor toward it at a rate of 5 per second.
            float targetGearFactor = Mathf.InverseLerp(f * this.m_GearNum, f * (this.m_GearNum + 1), Mathf.Abs(this.CurrentSpeed / this.MaxSpeed));
            this.m_GearFactor = Mathf.Lerp(this.m_GearFactor, targetGearFactor, Time.deltaTime * 5f);
        }

        private void CalculateRevs()
        {
        }
        public void Move(float steering, float accel, float footbrake, float handbrake)
        {
            // currentSpeedInKph is the value CapSpeed stored on the previous step, and it is only
            // updated when m_SpeedType is KPH.
            accumulatedSpeed += currentSpeedInKph;
            numberOfObservation += 1;
            timeOfDrive += Time.deltaTime;

            for (int i = 0; i < this.m_WheelColliders.Length; i++)
            {
                Quaternion quaternion;
                Vector3 position;
                this.m_WheelColliders[i].GetWorldPose(out position, out quaternion);
                this.m_WheelMeshes[i].transform.position = position;
                Vector3 eulerAngles = quaternion.eulerAngles + normalizeWheelAngle;
                this.m_WheelMeshes[i].transform.rotation = Quaternion.Euler(eulerAngles);
            }
            steering = Mathf.Clamp(steering, -1f, 1f);
            AccelInput = accel = Mathf.Clamp(accel, 0f, 1f);
            // Only a negative footbrake input counts: -0.6 becomes a brake input of 0.6, while any
            // positive value becomes 0.
            BrakeInput = footbrake = -1f * Mathf.Clamp(footbrake, -1f, 0f);
            handbrake = Mathf.Clamp(handbrake, 0f, 1f);
            // The blend factor works out to kph/80, and Mathf.Lerp clamps it to 0..1. With a 30
            // degree maximum and a ratio of 2, the angle is 30 at rest, 22.5 at 40 kph, and 15
            // from 80 kph up.
            currentSteerAngle = Mathf.Lerp(this.m_MaximumSteerAngle, this.m_MaximumSteerAngle / this.m_SteerToSpeedRatio, 1f - (80 - this.currentSpeedInKph) / 80);
            this.m_SteerAngle = steering * currentSteerAngle;
            this.m_WheelColliders[0].steerAngle = this.m_SteerAngle;
            this.m_WheelColliders[1].steerAngle = this.m_SteerAngle;
            try
            {
                // Colliders 4 to 7 turn opposite to the front pair. With fewer than eight
                // colliders the index exception ends the try block and the step goes on.
                this.m_WheelColliders[6].steerAngle = -1f * this.m_SteerAngle;
                this.m_WheelColliders[7].steerAngle = -1f * this.m_SteerAngle;
                this.m_WheelColliders[4].steerAngle = -1f * this.m_SteerAngle;
                this.m_WheelColliders[5].steerAngle = -1f * this.m_SteerAngle;
            }
            catch { }

            // SteerHelper runs first so that ground contact is current for the step. CapSpeed runs
            // after the drive torque is set.
            this.SteerHelper();
            this.ApplyDrive(accel, footbrake);
            this.CapSpeed();

            // This runs after ApplyDrive, so on colliders 0 to 3 it overrides any brake torque
            // that ApplyDrive released for reversing.
            if (handbrake > 0f)
            {
                float brakeTorque = handbrake * this.m_MaxHandbrakeTorque;
                handBrakeTorque = brakeTorque;
                this.m_WheelColliders[2].brakeTorque = brakeTorque;
                this.m_WheelColliders[3].brakeTorque = brakeTorque;
                try
                {
                    this.m_WheelColliders[0].brakeTorque = brakeTorque;
                    this.m_WheelColliders[1].brakeTorque = brakeTorque;
                }
                catch { }
            }
            else
            {
                handBrakeTorque = 0f;
                this.m_WheelColliders[2].brakeTorque = 0f;
                this.m_WheelColliders[3].brakeTorque = 0f;
                try
                {
                    this.m_WheelColliders[0].brakeTorque = 0f;
                    this.m_WheelColliders[1].brakeTorque = 0f;
                }
                catch { }
            }
            this.CalculateRevs();
            this.GearChanging();

            this.AddDownForce();
            this.CheckForWheelSpin();
            this.TractionControl();

            if (UppdateWheels != null)
                UppdateWheels();
        }

        public void SetLights(bool turnOn)
        {
            this.lights.SetActive(turnOn);
            // The screen controller is told about every light change.
            this.quadScreenParamsPasser.OnLightsChange(turnOn);
        }

        private void CapSpeed()
        {
            float speed = this.m_Rigidbody.velocity.magnitude;
            switch (this.m_SpeedType)
            {
                case SpeedType.MPH:
                    // In MPH mode the speed is compared in mph, and an over-limit velocity is
                    // rescaled to the top speed in m/s with its direction kept.
                    speed *= 2.2369363f;
                    if (speed > this.m_Topspeed)
                        this.m_Rigidbody.velocity = (this.m_Topspeed / 2.2369363f) * this.m_Rigidbody.velocity.normalized;
                    break;
                case SpeedType.KPH:
                    // 20 m/s is 72 kph; with a top speed of 60 the velocity is scaled to about
                    // 16.67 m/s in the same direction.
                    speed = speed * 3.6f;
                    currentSpeedInKph = speed;
                    if (speed > this.m_Topspeed)
                        this.m_Rigidbody.velocity = (this.m_Topspeed / 3.6f) * this.m_Rigidbody.velocity.normalized;
                    break;
            }
            // The screen gets the speed in the configured unit, truncated to an int, before any
            // capping takes effect on the value sent.
            if (this.quadScreenParamsPasser != null)
                this.quadScreenParamsPasser.OnSpeedChange((int)speed, (int)this.jetController.minPossibleMaxSpeed);
        }

        private void ApplyDrive(float accel, float footbrake)
        {
            // The battery drains only while the throttle is above 0.05, by the frame's deltaTime.
            if (accel > 0.05f)
                this.batteryController.UnChargeBattery(Time.deltaTime);
            CarDriveType carDriveType = this.m_CarDriveType;
            // Four-wheel drive gives a quarter of m_CurrentTorque to every collider in the array;
            // front or rear drive gives half to colliders 0 and 1 or 2 and 3. Torque 280 at full
            // throttle is 70 per wheel in four-wheel drive.
            if (carDriveType != CarDriveType.FourWheelDrive)
            {
                if (carDriveType != CarDriveType.FrontWheelDrive)
                {
                    if (carDriveType != CarDriveType.RearWheelDrive)
                    {
                    }
                    else
                    {
                        thrustTorque = accel * (this.m_CurrentTorque / 2f);
                        this.m_WheelColliders[2].motorTorque = this.m_WheelColliders[3].motorTorque = thrustTorque;
                    }
                }
                else
                {
                    thrustTorque = accel * (this.m_CurrentTorque / 2f);
                    this.m_WheelColliders[0].motorTorque = this.m_WheelColliders[1].motorTorque = thrustTorque;
                }
            }
            else
            {
                thrustTorque = accel * (this.m_CurrentTorque / 4f);
                for (int i = 0; i < this.m_WheelColliders.Length; i++)
                {
                    this.m_WheelColliders[i].motorTorque = thrustTorque;
                }
            }

            for (int j = 0; j < this.m_WheelColliders.Length; j++)
            {
                // Reverse applies unless the vehicle moves above 5 mph within 50 degrees of its
                // facing. In that case the footbrake clears brake torque and sets negative motor
                // torque on every wheel, replacing the drive torque set above.
                if (!(this.CurrentSpeed > 5f && Vector3.Angle(base.transform.forward, this.m_Rigidbody.velocity) < 50f))
                {
                    if (footbrake > 0f)
                    {
                        this.m_WheelColliders[j].brakeTorque = 0f;
                        this.m_WheelColliders[j].motorTorque = -this.m_ReverseTorque * footbrake;
                    }
                }
                // Ends up holding the torque of the last collider in the array.
                Torquetosend = this.m_WheelColliders[j].motorTorque;
            }
        }

        /// <summary>
        /// Time spent airborne with the jet in use, counted in fixed steps and reset on landing or
        /// when the jet is not in use.
        /// </summary>
        float flyTime = 0;

        private void SteerHelper()
        {
            if (this.isTouchingGround == false && this.jetController.isJetInUse)
            {
                flyTime += Time.fixedDeltaTime;

                // The achievement is requested on every step after 0.4 seconds of such flight.
                if (flyTime > 0.4f)
                {
                    GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ROCKET_JUMP);
                }
                
            }
            else
            {
                flyTime = 0;
            }

            for (int i = 0; i < this.m_WheelColliders.Length; i++)
            {
                WheelHit wheelHit;
                this.m_WheelColliders[i].GetGroundHit(out wheelHit);
                // A zero contact normal counts as no ground. The first such wheel while grounded
                // marks the vehicle airborne, switches effects to flight, turns off the jet and
                // returns, which skips steer assist and leaves m_OldRotation unchanged.
                if (wheelHit.normal == Vector3.zero && this.isTouchingGround == true)
                {
                    this.isTouchingGround = false;
                    foreach (WheelEffects wheelEffects in this.m_WheelEffects)
                    {
                        wheelEffects.DuringFlight();
                    }
                    this.jetController.DeactivateJet();
                    return;
                }
                // Any wheel with contact while airborne marks landing and resets the flight timer.
                if (wheelHit.normal != Vector3.zero && this.isTouchingGround == false)
                {
                    this.isTouchingGround = true;
                    flyTime = 0;
                    foreach (WheelEffects wheelEffects in this.m_WheelEffects)
                    {
                        wheelEffects.OnGround();
                    }
                }
            }
            // Turns the velocity by a fraction of the yaw change since the last step: a 4 degree
            // turn with m_SteerHelper 0.5 rotates velocity 2 degrees. Changes of 10 degrees or
            // more, such as a wrap from 359 to 1, are skipped.
            if (Mathf.Abs(this.m_OldRotation - base.transform.eulerAngles.y) < 10f)
            {
                Quaternion q = Quaternion.AngleAxis((base.transform.eulerAngles.y - this.m_OldRotation) * this.m_SteerHelper, Vector3.up);
                this.m_Rigidbody.velocity = q * this.m_Rigidbody.velocity;
            }
            this.m_OldRotation = base.transform.eulerAngles.y;
        }

        private void AddDownForce()
        {
            // Downforce grows with speed: 100 times 10 m/s pushes 1000 along the vehicle's down
            // axis.
            this.m_WheelColliders[0].attachedRigidbody.AddForce(-base.transform.up * this.m_Downforce * this.m_WheelColliders[0].attachedRigidbody.velocity.magnitude);
        }

        public void AddExternalForwardForces(float force)
        {
            // Applied in the default force mode along the vehicle's facing.
            this.m_Rigidbody.AddForce(base.transform.forward * force);
        }

        public void SetTopSpeed(float speed)
        {
            this.m_Topspeed = speed;
        }

        public void ResetPos()
        {
            // Clears pitch, yaw and roll relative to the parent; the position stays the same.
            base.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        private void CheckForWheelSpin()
        {
            for (int i = 0; i < this.m_WheelColliders.Length; i++)
            {
                WheelHit wheelHit;
                this.m_WheelColliders[i].GetGroundHit(out wheelHit);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == Values.LayerValue.MAPMAGIC && this.quadEnabler.isInside == false)
            {
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer == Values.LayerValue.MAPMAGIC)
            {
                // The sideways push is applied 5 units below the transform origin, so besides
                // pushing it can also rotate the body while the trigger overlaps.
                this.m_Rigidbody.AddForceAtPosition(transform.right * 14f, transform.position - transform.up * 5f);
            }
        }

        private void TractionControl()
        {
            WheelHit wheelHit;
            CarDriveType carDriveType = this.m_CarDriveType;
            // Only the driven wheels are checked. Each check adjusts the one shared torque, so
            // four-wheel drive makes one adjustment per wheel per step.
            if (carDriveType != CarDriveType.FourWheelDrive)
            {
                if (carDriveType != CarDriveType.FrontWheelDrive)
                {
                    if (carDriveType != CarDriveType.RearWheelDrive)
                    {
                        return;
                    }
                    this.m_WheelColliders[2].GetGroundHit(out wheelHit);
                    this.AdjustTorque(wheelHit.forwardSlip);
                    this.m_WheelColliders[3].GetGroundHit(out wheelHit);
                    this.AdjustTorque(wheelHit.forwardSlip);
                    return;
                }
                this.m_WheelColliders[0].GetGroundHit(out wheelHit);
                this.AdjustTorque(wheelHit.forwardSlip);
                this.m_WheelColliders[1].GetGroundHit(out wheelHit);
                this.AdjustTorque(wheelHit.forwardSlip);
                return;
            }
            for (int i = 0; i < this.m_WheelColliders.Length; i++)
            {
                this.m_WheelColliders[i].GetGroundHit(out wheelHit);
                this.AdjustTorque(wheelHit.forwardSlip);
            }
        }

        private void AdjustTorque(float forwardSlip)
        {
            // With traction 0.5, each slipping wheel takes 5 off the torque and each gripping
            // wheel adds 5, capped at full torque. Because the cut needs a non-negative torque,
            // the torque can dip below zero by at most one step before it climbs again.
            if (forwardSlip >= this.m_SlipLimit && this.m_CurrentTorque >= 0f)
            {
                this.m_CurrentTorque -= 10f * this.m_TractionControl;
            }
            else
            {
                this.m_CurrentTorque += 10f * this.m_TractionControl;
                if (this.m_CurrentTorque > this.m_FullTorqueOverAllWheels)
                {
                    this.m_CurrentTorque = this.m_FullTorqueOverAllWheels;
                }
            }
        }

        public bool CanDrive()
        {
            // Driving depends only on the battery controller's answer.
            if (!this.batteryController.CanDrive())
            {
                return false;
            }
            return true;
        }

        public void ManageChargeLevel()
        {
            if (this.CanDrive())
            {
                this.timeFromUncharge = 0f;
                return;
            }
            // Over five seconds of accumulated time the top speed and torque blend from their
            // charged to their uncharged values; after 2.5 seconds they are halfway. Once driving
            // is possible again the timer resets, but nothing here restores the charged values.
            this.timeFromUncharge += Time.deltaTime / 5f;
            this.m_Topspeed = Mathf.Lerp(this.batteryController.speedSetting.chargedSpeed, this.batteryController.speedSetting.maxUchargedSpeed, this.timeFromUncharge);
            this.m_FullTorqueOverAllWheels = Mathf.Lerp(this.batteryController.speedSetting.chargedTorque, this.batteryController.speedSetting.torqueUncharged, this.timeFromUncharge);
        }


        private bool AnySkidSoundPlaying()
        {
            // True as soon as any wheel effect reports playing audio.
            for (int i = 0; i < this.m_WheelEffects.Length; i++)
            {
                if (this.m_WheelEffects[i].PlayingAudio)
                {
                    return true;
                }
            }
            return false;
        }

        public void SetDefaultMaxSpeed()
        {
            // Takes the top speed from the jet controller and sets torque to 280. The battery
            // controller's charged values stay as Start set them.
            this.m_Topspeed = this.jetController.maxPossibleMaxSpeed;
            this.m_FullTorqueOverAllWheels = 280;
        }
    }
}
