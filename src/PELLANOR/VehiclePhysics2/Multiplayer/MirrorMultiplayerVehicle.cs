/*
 * Keeps a Mirror-networked vehicle's driver inputs, rigidbody velocities, sound states and light
 * state in step across peers. Awake hooks Initialize to the controller's initialization event, and
 * Update sends nothing every frame until that has run. An owning client that is not the host
 * pushes its state to the server through Commands. The server, including a host, broadcasts each
 * vehicle's state to all clients through ClientRpcs, which apply it only on pure clients that do
 * not own the vehicle. Sound state travels as three parallel per-component lists whose length must
 * match the receiver's component count.
 */
#region

using System.Collections.Generic;
using Mirror;
using Mirror.Experimental;
using UnityEngine;
using Vehicle = PELLANOR.VehiclePhysics2.Vehicle;

#endregion

namespace PELLANOR.VehiclePhysics2.Multiplayer
{
/// <summary>
///     Network synchronization for Mirror.
/// </summary>
[RequireComponent(typeof(NetworkIdentity))]
[RequireComponent(typeof(VehicleController))]
public class MirrorMultiplayerVehicle : NetworkBehaviour
{
    /// <summary>
    /// Parallel per-component lists refilled each sending frame, where index i always refers to
    /// soundManager.components[i].
    /// </summary>
    private List<bool> _isPlaying = new List<bool>();
    private List<float> _pitches = new List<float>();
    /// <summary>
    /// Expected length of incoming sound lists. It is set in Initialize and refreshed only on
    /// sending frames, so a client that never sends keeps the value from Initialize.
    /// </summary>
    private int _soundComponentCount;
    private List<float> _volumes = new List<float>();
    /// <summary>
    /// Stays false until the controller's initialization event fires, and Update returns early
    /// until then.
    /// </summary>
    private bool _initialized;
    private NetworkIdentity _networkIdentity;
    private VehicleController _vehicleController;

    #region Commands and RPCs

    /// <summary>
    /// Runs on the server when called by the owning client, so the server's simulation and its
    /// later broadcasts use the client's steering value.
    /// </summary>
    [Command]
    private void CmdSteeringInput(float value)
    {
        _vehicleController.input.Steering = value;
    }


    /// <summary>
    /// Runs on every client. The guard skips the host, which already holds the value, and the
    /// owning client, whose live input would otherwise be overwritten by its own echoed value.
    /// </summary>
    [ClientRpc]
    private void RpcSteeringInput(float value)
    {
        if (isClientOnly && !hasAuthority)
        {
            _vehicleController.input.Steering = value;
        }
    }


    [Command]
    private void CmdBrakesInput(float value)
    {
        _vehicleController.input.Brakes = value;
    }


    [ClientRpc]
    private void RpcBrakesInput(float value)
    {
        if (isClientOnly && !hasAuthority)
        {
            _vehicleController.input.Brakes = value;
        }
    }


    [Command]
    private void CmdThrottleInput(float value)
    {
        _vehicleController.input.Throttle = value;
    }


    [ClientRpc]
    private void RpcThrottleInput(float value)
    {
        if (isClientOnly && !hasAuthority)
        {
            _vehicleController.input.Throttle = value;
        }
    }


    [Command]
    private void CmdLightsState(int value)
    {
        _vehicleController.effectsManager.lightsManager.SetStateFromInt(value);
    }


    [ClientRpc]
    private void RpcLightsState(int value)
    {
        if (isClientOnly && !hasAuthority)
        {
            _vehicleController.effectsManager.lightsManager.SetStateFromInt(value);
        }
    }


    /// <summary>
    /// Writing velocity directly replaces whatever the server's own physics computed for this
    /// vehicle on that frame.
    /// </summary>
    [Command]
    private void CmdVelocity(Vector3 value)
    {
        _vehicleController.vehicleRigidbody.velocity = value;
    }


    [ClientRpc]
    private void RpcVelocity(Vector3 value)
    {
        if (isClientOnly && !hasAuthority)
        {
            _vehicleController.vehicleRigidbody.velocity = value;
        }
    }
    
    [Command]
    private void CmdAngVel(Vector3 value)
    {
        _vehicleController.vehicleRigidbody.angularVelocity = value;
    }


    [ClientRpc]
    private void RpcAngVel(Vector3 value)
    {
        // Same guard as the other RPCs in inverted form: it returns unless this is a pure client
        // without authority.
        if (isClientOnly != true || hasAuthority)
        {
            return;
        }

        _vehicleController.vehicleRigidbody.angularVelocity = value;
    }
    
    [Command]
    private void CmdVolumes(List<float> values)
    {
        // Values are applied by index, so entry i goes to components[i]; null components are
        // skipped but still occupy a slot.
        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            if (_vehicleController.soundManager.components[i] != null)
            {
                _vehicleController.soundManager.components[i].SetVolume(values[i]);
            }
        }
    }


    [ClientRpc]
    private void RpcVolumes(List<float> values)
    {
        if (isClientOnly != true || hasAuthority)
        {
            return;
        }

        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            var sc = _vehicleController.soundManager.components[i];
            if (sc != null)
            {
                sc.SetVolume(values[i]);
            }
        }
    }


    [Command]
    private void CmdPitch(List<float> values)
    {
        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            var sc = _vehicleController.soundManager.components[i];
            if (sc != null)
            {
                sc.SetPitch(values[i]);
            }
        }
    }


    [ClientRpc]
    private void RpcPitch(List<float> values)
    {
        if (isClientOnly != true || hasAuthority)
        {
            return;
        }

        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            var sc = _vehicleController.soundManager.components[i];
            if (sc != null)
            {
                sc.SetPitch(values[i]);
            }
        }
    }


    /// <summary>
    ///     Play/Pause states for all sound components.
    /// </summary>
    /// <param name="values"></param>
    [Command]
    private void CmdIsPlaying(List<bool> values)
    {
        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            var sc = _vehicleController.soundManager.components[i];
            if (sc != null)
            {
                // Play or Stop is called only when the requested state differs from the source's
                // current state, so a sound already playing is not restarted every frame.
                if (values[i] && !sc.Source.isPlaying)
                {
                    sc.Play();
                }
                else if (!values[i] && sc.Source.isPlaying)
                {
                    sc.Stop();
                }
            }
        }
    }


    [ClientRpc]
    private void RpcIsPlaying(List<bool> values)
    {
        if (isClientOnly != true || hasAuthority)
        {
            return;
        }

        if (!CheckSoundComponentListSize(ref values))
        {
            return;
        }

        for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
        {
            var sc = _vehicleController.soundManager.components[i];
            if (sc != null)
            {
                if (values[i] && !sc.Source.isPlaying)
                {
                    sc.Play();
                }
                else if (!values[i] && sc.Source.isPlaying)
                {
                    sc.Stop();
                }
            }
        }
    }

    #endregion


    /// <summary>
    ///     Checks size of the lists related to sound components.
    ///     Would be more elegant to do it via dictionary but Mirror doesn't have a way to send dictionaries.
    /// </summary>
    /// <returns>True if list sizes are valid, false otherwise.</returns>
    private bool CheckSoundComponentListSize<T>(ref List<T> values)
    {
        // For example, if the sender has 6 sound components and the receiver's count is 5, then 6
        // != 5, a warning is logged and the whole update is dropped rather than partly applied.
        // The ref parameter is only read.
        if (values.Count != _soundComponentCount)
        {
            Debug.LogWarning($"SoundComponent list size mismatch. Received {values.Count}, size {_soundComponentCount}.");
            return false;
        }

        return true;
    }


    private void Awake()
    {
        _networkIdentity = GetComponent<NetworkIdentity>();
        _vehicleController = GetComponent<VehicleController>();
        // Initialize is subscribed here, before any network callback, so it runs whenever the
        // controller finishes setting up.
        _vehicleController.OnVehicleInitialized.AddListener(Initialize);
    }


    private void Update()
    {
        // Initialization is done via event by the vehicle controller as the physics initialization is not synchronous and
        // some components may not be intelized on time.
        if (_initialized != true)
        {
            return;
        }

        // Only the owning client or the server sends; a pure client that does not own the vehicle
        // only receives.
        if (hasAuthority != true && isServer != true)
        {
            return;
        }

        // Refreshed on every sending frame so the outgoing lists and the receive check follow
        // sound components added or removed at runtime.
        _soundComponentCount = _vehicleController.soundManager.components.Count;

        // A host has isClientOnly false, so it takes the server branch and broadcasts directly
        // instead of sending Commands to itself.
        if (isClientOnly)
        {
            CmdSteeringInput(_vehicleController.input.Steering);
            CmdThrottleInput(_vehicleController.input.Throttle);
            CmdBrakesInput(_vehicleController.input.Brakes);
            CmdVelocity(_vehicleController.vehicleRigidbody.velocity);
            CmdAngVel(_vehicleController.vehicleRigidbody.angularVelocity);

            // Sounds
            var soundCount = _vehicleController.soundManager.components.Count;
            // The lists are reallocated only when the component count changes. For example, after
            // InitLists they are empty, so with 4 components the first frame creates three lists
            // of 4 default entries, which the loop below then overwrites.
            if (_volumes.Count != soundCount)
            {
                _volumes = new List<float>(new float[soundCount]);
                _pitches = new List<float>(new float[soundCount]);
                _isPlaying = new List<bool>(new bool[soundCount]);
            }

            for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
            {
                _vehicleController.soundManager.components[i].GetNetworkState(out var isPlaying,
                                                                              out var outVolume,
                                                                              out var pitch);
                _volumes[i] = outVolume;
                _pitches[i] = pitch;
                _isPlaying[i] = isPlaying;
            }

            // Sent every frame whether or not anything changed.
            CmdVolumes(_volumes);
            CmdPitch(_pitches);
            CmdIsPlaying(_isPlaying);
            CmdLightsState(_vehicleController.effectsManager.lightsManager.GetIntState());
        }
        else if (isServer)
        {
            // Runs for every vehicle on the server, including those owned by remote clients, so
            // state received through Commands is relayed to the other clients.
            RpcSteeringInput(_vehicleController.input.Steering);
            RpcThrottleInput(_vehicleController.input.Throttle);
            RpcBrakesInput(_vehicleController.input.Brakes);
            RpcVelocity(_vehicleController.vehicleRigidbody.velocity);
            RpcAngVel(_vehicleController.vehicleRigidbody.angularVelocity);
            
            // Sounds
            var soundCount = _vehicleController.soundManager.components.Count;
            if (_volumes.Count != soundCount)
            {
                _volumes = new List<float>(new float[soundCount]);
                _pitches = new List<float>(new float[soundCount]);
                _isPlaying = new List<bool>(new bool[soundCount]);
            }

            for (var i = 0; i < _vehicleController.soundManager.components.Count; i++)
            {
                _vehicleController.soundManager.components[i].GetNetworkState(out var isPlaying,
                                                                              out var outVolume,
                                                                              out var pitch);
                _volumes[i] = outVolume;
                _pitches[i] = pitch;
                _isPlaying[i] = isPlaying;
            }

            RpcVolumes(_volumes);
            RpcPitch(_pitches);
            RpcIsPlaying(_isPlaying);
            RpcLightsState(_vehicleController.effectsManager.lightsManager.GetIntState());
        }
    }


    #region Overrides

    public override void OnStartClient()
    {
        base.OnStartClient();
        // Starts from empty lists so the count check in Update reallocates them at the first send.
        InitLists();
    }


    public override void OnStartServer()
    {
        base.OnStartServer();
        InitLists();
    }

    #endregion


    private void InitLists()
    {
        _volumes = new List<float>();
        _pitches = new List<float>();
        _isPlaying = new List<bool>();
    }


    private void Initialize()
    {
        // Authority is read once, when the vehicle finishes initializing, and the controller is
        // told whether this instance is the owner.
        var instanceType = _networkIdentity.hasAuthority
                               ? Vehicle.MultiplayerInstanceType.Owner
                               : Vehicle.MultiplayerInstanceType.NotOwner;

        var networkRigidbody = GetComponent<NetworkRigidbody>();
        var networkTransform = GetComponent<NetworkTransform>();

        // Having both components only produces a warning; setup continues either way.
        if (networkRigidbody != null && networkTransform != null)
        {
            Debug.LogWarning("Both Mirror NetworkRigidbody and NetworkTransform are present. Use one.");
        }

        if (networkRigidbody == null)
        {
            Debug.Log("No NetworkRigidbody attached to the vehicle. Vehicle will be kinematic.");
        }

        // The second argument is true when no NetworkRigidbody exists, the case the log above
        // reports as a kinematic vehicle.
        _vehicleController.SetMultiplayerInstanceType(instanceType, networkRigidbody == null);

        // Sound manager lists need to be initialized accordingly
        _soundComponentCount = _vehicleController.soundManager.components.Count;
        // The lists are cleared so the first sending frame sizes them to the current component
        // count.
        InitLists();
        _initialized = true;
    }
}
}
