/*
 * Applies state received over the network to a VehiclePhysics2 vehicle: drive inputs, lights,
 * rigidbody velocities and each sound component's volume, pitch and play state. Awake finds the
 * VehicleController and subscribes Initialize to its OnVehicleInitialized event. Initialize then
 * records how many sound components exist and warns about conflicting Mirror sync components. The
 * sound setters apply a list only when its length matches that recorded count, and they index it
 * in step with the sound manager's components. SetMultiplayerInstanceType passes the role to the
 * controller and, for the owning client, turns on autoSetInput.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Mirror.Experimental;
using PELLANOR.VehiclePhysics2.Sound.SoundComponents;
using PELLANOR.Vehicle;
namespace Evlemex.OccupyMars.MarsCoop
{
    public class VehicleControllerSync : MonoBehaviour
    {
        /// <summary>
        /// Set in Initialize; until then it is 0, so any non-empty sound list is rejected.
        /// </summary>
        int _soundComponentCount = 0;
        bool _initialized = false;
        NetworkIdentity _networkIdentity = null;
        PELLANOR.VehiclePhysics2.VehicleController _vehicleController = null;
        List<bool> _isPlaying = new();
        List<float> _pitches = new();
        List<float> _volumes = new();
        public void Start()
        {
            InitLists();
        }
        void InitLists()
        {
            _volumes = new List<float>();
            _pitches = new List<float>();
            _isPlaying = new List<bool>();
        }
        public void Initialize()
        {
            _vehicleController = GetComponent<PELLANOR.VehiclePhysics2.VehicleController>();
            NetworkRigidbody networkRigidbody = GetComponent<NetworkRigidbody>();
            NetworkTransform networkTransform = GetComponent<NetworkTransform>();
            if(networkRigidbody != null && networkTransform != null)
            {
                Debug.LogWarning($"Both Mirror NetworkRigidbody and NetworkTransform are present. Use one.");
            }
            if(networkRigidbody == null)
            {
                Debug.Log($"No NetworkRigidbody attached to the vehicle. Vehicle will be kinematic.");
            }
            // Snapshot taken at initialization; every later volume, pitch or play-state list must
            // match it exactly.
            _soundComponentCount = _vehicleController.soundManager.components.Count;
            InitLists();
            _initialized = true;
        }
        public void SetMultiplayerInstanceType(MultiplayerInstanceType type)
        {
            _vehicleController.SetMultiplayerInstanceType(type, true);
            if(type == MultiplayerInstanceType.OwnerClient)
            {
                _vehicleController.input.autoSetInput = true;
            }
        }
        public void SetSteeringInput(float value)
        {
            _vehicleController.input.Steering = value;
        }
        public void SetBrakesInput(float value)
        {
            _vehicleController.input.Brakes = value;
        }
        public void SetThrottleInput(float value)
        {
            _vehicleController.input.Throttle = value;
        }
        /// <summary>
        /// How the integer maps to a light state is defined by the lights manager's
        /// SetStateFromInt.
        /// </summary>
        public void SetLightsState(int value)
        {
            _vehicleController.effectsManager.lightsManager.SetStateFromInt(value);
        }
        public void SetVelocity(Vector3 value)
        {
            _vehicleController.vehicleRigidbody.velocity = value;
        }
        public void SetAngVel(Vector3 value)
        {
            _vehicleController.vehicleRigidbody.angularVelocity = value;
        }
        public void SetVolumes(List<float> values)
        {
            // Example: with 3 sound components, a list of 2 volumes is logged and ignored entirely
            // rather than applied partially.
            if (!CheckSoundComponentListSize(ref values))
            {
                return;
            }
            // Entry i always drives component i; a null component simply skips its entry.
            for(int i = 0; i < _vehicleController.soundManager.components.Count; ++i)
            {
                SoundComponent soundComponent = _vehicleController.soundManager.components[i];
                if (soundComponent != null)
                {
                    soundComponent.SetVolume(values[i]);
                }
            }
        }
        public void SetPitch(List<float> values)
        {
            if (!CheckSoundComponentListSize(ref values))
            {
                return;
            }
            for (int i = 0; i < _vehicleController.soundManager.components.Count; ++i)
            {
                SoundComponent soundComponent = _vehicleController.soundManager.components[i];
                if (soundComponent != null)
                {
                    soundComponent.SetPitch(values[i]);
                }
            }
        }
        public void SetIsPlaying(List<bool> values)
        {
            if (!CheckSoundComponentListSize(ref values))
            {
                return;
            }
            for (int i = 0; i < _vehicleController.soundManager.components.Count; ++i)
            {
                SoundComponent soundComponent = _vehicleController.soundManager.components[i];
                if (soundComponent != null)
                {
                    // Sound is toggled only when the state changes, so repeated updates with the
                    // same flag never restart a playing sound.
                    if(values[i] == true && !soundComponent.Source.isPlaying)
                    {
                        soundComponent.Play();
                    }
                    else if(values[i] == false && soundComponent.Source.isPlaying)
                    {
                        soundComponent.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Generic, so the float and bool lists share one check; it logs the mismatch and returns
        /// false when the lengths differ.
        /// </summary>
        public bool CheckSoundComponentListSize<T>(ref List<T> values)
        {
            if(values.Count != _soundComponentCount)
            {
                Debug.LogWarning($"SoundComponent list size mismatch. Received {values.Count}, size {_soundComponentCount}.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Start does not call Initialize; it runs only when the controller raises
        /// OnVehicleInitialized after this subscription.
        /// </summary>
        private void Awake()
        {
            _networkIdentity = GetComponent<NetworkIdentity>();
            _vehicleController = GetComponent<PELLANOR.VehiclePhysics2.VehicleController>();
            _vehicleController.OnVehicleInitialized.AddListener(Initialize);
        }
    }
}
