// Stand-in for the bought vehicle-physics kit's PELLANOR.VehiclePhysics2.Vehicle and VehicleController: vehicle physics belongs to the engine's physics and is not rebuilt here; the controller holds input, powertrain, modules, sounds and lights as set and answers them back, and moves nothing by itself.
using System.Collections.Generic;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2.Modules;
using PELLANOR.VehiclePhysics2.Powertrain;
using PELLANOR.VehiclePhysics2.Sound;
using UnityEngine;
using UnityEngine.Events;

namespace PELLANOR.VehiclePhysics2
{
    public abstract class Vehicle : MonoBehaviour
    {
        public enum MultiplayerInstanceType { Owner, NotOwner }

        /// <summary>Speed is kept in m/s; the game multiplies by this to show km/h.</summary>
        public static float displaySpeedMultiplier = 3.6f;

        public Rigidbody vehicleRigidbody;
        public NRigidbody vehicleNRigidbody;
        public UnityEvent OnVehicleInitialized = new UnityEvent();

        private bool isAwake = true;
        public bool IsAwake => isAwake;

        /// <summary>Forward speed in m/s. Nothing drives the vehicle here, so it stays as last set.</summary>
        public float Speed { get; set; }

        public virtual void Sleep() { isAwake = false; }
        public virtual void Wake() { isAwake = true; }
    }

    public class VehicleController : Vehicle
    {
        public VehicleInputHandler input = new VehicleInputHandler();
        public Powertrain.Powertrain powertrain = new Powertrain.Powertrain();
        public Steering steering = new Steering();
        public ModuleManager moduleManager = new ModuleManager();
        public Sound.SoundManager soundManager = new Sound.SoundManager();
        public EffectManager effectsManager = new EffectManager();
        public bool doUpdateInput = true;

        private bool initialized;
        private Vehicle.MultiplayerInstanceType instanceType = Vehicle.MultiplayerInstanceType.Owner;
        private PELLANOR.Vehicle.MultiplayerInstanceType netInstanceType = PELLANOR.Vehicle.MultiplayerInstanceType.Local;
        private bool kinematicWhenRemote;

        public List<WheelComponent> Wheels => powertrain.wheels;

        private void Awake()
        {
            moduleManager.SetOwner(this);
            if (vehicleRigidbody == null) vehicleRigidbody = GetComponent<Rigidbody>();
            if (vehicleNRigidbody == null) vehicleNRigidbody = GetComponent<NRigidbody>();
        }

        private void Start()
        {
            moduleManager.Initialize(this);
            initialized = true;
            OnVehicleInitialized.Invoke();
        }

        private void Update()
        {
            if (initialized) moduleManager.Update();
        }

        private void FixedUpdate()
        {
            if (initialized) moduleManager.FixedUpdate();
        }

        /// <summary>The kit checks the vehicle's setup and logs what is missing; the stand-in checks the rigidbody.</summary>
        public void Validate()
        {
            if (vehicleRigidbody == null) Debug.LogWarning(name + ": vehicle has no Rigidbody.");
        }

        public override void Sleep()
        {
            base.Sleep();
            input.Steering = input.Throttle = input.Brakes = input.Handbrake = 0f;
        }

        public bool IsGrounded()
        {
            foreach (WheelComponent wheel in Wheels)
                if (wheel.IsGrounded) return true;
            return false;
        }

        public bool IsFullyGrounded()
        {
            if (Wheels.Count == 0) return false;
            foreach (WheelComponent wheel in Wheels)
                if (!wheel.IsGrounded) return false;
            return true;
        }

        /// <summary>A copy driven from the network takes no local input.</summary>
        public void SetMultiplayerInstanceType(Vehicle.MultiplayerInstanceType type, bool isKinematic)
        {
            instanceType = type;
            kinematicWhenRemote = isKinematic;
            input.autoSetInput = type == Vehicle.MultiplayerInstanceType.Owner;
        }

        public void SetMultiplayerInstanceType(PELLANOR.Vehicle.MultiplayerInstanceType type, bool isKinematic)
        {
            netInstanceType = type;
            kinematicWhenRemote = isKinematic;
            input.autoSetInput = type != PELLANOR.Vehicle.MultiplayerInstanceType.Remote;
        }
    }

    [System.Serializable]
    public class VehicleInputHandler
    {
        public bool autoSetInput = true;

        private float steering, throttle, brakes, handbrake;

        public float Steering { get => steering; set => steering = Mathf.Clamp(value, -1f, 1f); }
        public float Throttle { get => throttle; set => throttle = Mathf.Clamp01(value); }
        public float Brakes { get => brakes; set => brakes = Mathf.Clamp01(value); }
        public float Handbrake { get => handbrake; set => handbrake = Mathf.Clamp01(value); }

        /// <summary>Throttle minus brakes; setting it splits a positive value to throttle and a negative one to brakes.</summary>
        public float Vertical
        {
            get => throttle - brakes;
            set { Throttle = value > 0f ? value : 0f; Brakes = value < 0f ? -value : 0f; }
        }
    }

    [System.Serializable]
    public class Steering
    {
        public float maximumSteerAngle = 25f;
    }

    [System.Serializable]
    public class EffectManager
    {
        public LightsManager lightsManager = new LightsManager();
    }

    /// <summary>Holds the lights as one packed int state, as the network sync sends it.</summary>
    [System.Serializable]
    public class LightsManager
    {
        private int state;

        public int GetIntState() => state;
        public void SetStateFromInt(int value) { state = value; }
    }
}
