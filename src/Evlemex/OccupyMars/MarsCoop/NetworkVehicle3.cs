/*
 * Keeps one drivable vehicle in step across a Mirror session. The client that is driving sends its
 * controller input, rigidbody velocities, engine sound states and light states every frame through
 * a Command, and the server relays them to every client with a ClientRpc. The server-owned SyncVar
 * isUsed tells all clients whether someone is driving. The driver also keeps its own flag,
 * isUsedLocally, so the hook can tell its own release apart from another player's. Driving begins
 * when BaseVehicleEnabler fires OnVehicleEnabled and isUsed is set once ManageInteractRespondSelf
 * runs; it ends on OnVehicleDisabled or a forced ragdoll fall.
 */
using System;
using System.Collections.Generic;
using Mirror;
using PELLANOR.Vehicle;
using PELLANOR.VehiclePhysics2;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkVehicle3 : MainNetworkBehaviour
    {
        /// <summary>
        /// Its HeadParent is cloned as the visible head shown on other clients while another player
        /// drives.
        /// </summary>
        [SerializeField]
        private PlayerProfile.VehicleProfileUpdater actorProfileUpdater;
        
        /// <summary>
        /// Payload that goes from the driver through the server to all clients; the three lists run
        /// in parallel, one entry per component in vehicleController.soundManager.components, in
        /// the same order.
        /// </summary>
        [Serializable]
        public struct VehicleControllerNetworkData
        {
            public float Steering;
            public float Throttle;
            public float Brakes;
            public Vector3 Velocity;
            public Vector3 AngularVelocity;
            public List<bool> IsPlaying;
            public List<float> Pitches;
            public List<float> Volumes;
            /// <summary>
            /// Integer form of the lights manager state, produced by GetIntState and handed to
            /// SetLightsState on receivers.
            /// </summary>
            public int LightsState;
            public bool RearLightsOn;
            public bool FrontLightsOn;

            public VehicleControllerNetworkData(float steering, float throttle, float brakes, Vector3 velocity, Vector3 angularVelocity, List<bool> isPlaying, List<float> pitches, List<float> volumes, int lightsState, bool rearLightsOn, bool frontLightsOn)
            {
                Steering = steering;
                Throttle = throttle;
                Brakes = brakes;
                Velocity = velocity;
                AngularVelocity = angularVelocity;
                IsPlaying = isPlaying;
                Pitches = pitches;
                Volumes = volumes;
                LightsState = lightsState;
                RearLightsOn = rearLightsOn;
                FrontLightsOn = frontLightsOn;
            }
        }

        VehicleControllerNetworkData debugData;

        /// <summary>
        /// Created in OnVehicleUsedOthers and destroyed in OnVehicleStopBeingUsedOthers, so it is
        /// set only on clients that saw another player start driving.
        /// </summary>
        private GameObject multiplayerHead;

        private NetworkTransformUnreliable networkTransform;
        private GameObjectSynchronizer gameObjectSynchronizer;
        private NetworkInteractablesController networkInteractablesController;
        private VehicleControllerSync vehicleControllerSync;
        private System.Collections.IEnumerator wheelsRotationCoroutine;

        private GameObject localVehicleGameObject;
        private LightVehicleEnabler lightVehicleEnabler;
        private PELLANOR.VehiclePhysics2.VehicleController vehicleController;
        private BaseVehicleEnabler baseVehicleEnabler;

        /// <summary>
        /// True only on the client whose own BaseVehicleEnabler enabled the vehicle; it gates
        /// per-frame sending in Update and makes RpcSyncVehicleData ignore this client's own
        /// relayed data.
        /// </summary>
        private bool isUsedLocally = false;

        /// <summary>
        /// Written only on the server through CmdUpdateIsUsed; the hook runs on clients whenever
        /// the value changes.
        /// </summary>
        [SyncVar(hook = nameof(OnIsUsedUpdated))] private bool isUsed;

        public override void OnStartClient()
        {
            // A headless batch-mode instance skips all setup, so none of the component fields or
            // listeners are wired there.
            if (Application.isBatchMode)
            {
                return;
            }

            networkTransform = GetComponent<NetworkTransformUnreliable>();
            gameObjectSynchronizer = GetComponent<GameObjectSynchronizer>();
            vehicleControllerSync = GetComponent<VehicleControllerSync>();
            lightVehicleEnabler = GetComponentInChildren<LightVehicleEnabler>();
            vehicleController = GetComponent<PELLANOR.VehiclePhysics2.VehicleController>();
            baseVehicleEnabler = GetComponentInChildren<BaseVehicleEnabler>();
            networkInteractablesController = GetComponent<NetworkInteractablesController>();

            
 
            // These listeners are the only way into local use, so a BaseVehicleEnabler must exist
            // among the children.
            baseVehicleEnabler.OnVehicleEnabled.AddListener(onVehicleEnabledLocal);
            baseVehicleEnabler.OnVehicleDisabled.AddListener(onVehicleDisabledLocal);

            gameObjectSynchronizer.Initialize(gameObject);

            // The interactables controller is optional on the prefab.
            if (networkInteractablesController != null)
            {
                networkInteractablesController.Initialize(gameObject);
            }
        }

        /// <summary>
        /// Local use starts here, but isUsed is not set yet; it becomes true only after
        /// ManageInteractRespondSelf, so other clients switch to remote mode from that point on.
        /// </summary>
        private void onVehicleEnabledLocal()
        {
            isUsedLocally = true;
            MonoSingleton<PlayerRagdollController>.Instance.OnForceRagdollFall += onForceRagdollFall;
            GiveAuthorityToSelf();
        }

        /// <summary>
        /// A forced ragdoll fall ends driving exactly as leaving the vehicle does.
        /// </summary>
        private void onForceRagdollFall()
        {
            onVehicleDisabledLocal();
        }

        /// <summary>
        /// This only asks the server to clear isUsed; the local flag and authority are reset later,
        /// when the hook sees false.
        /// </summary>
        private void onVehicleDisabledLocal()
        {
            CmdUpdateIsUsed(false);
        }
        
        /// <summary>
        /// Mirror Commands require authority by default, so this works only after
        /// GiveAuthorityToSelf has taken effect.
        /// </summary>
        [Command]
        void CmdUpdateIsUsed(bool isUsed)
        {
            this.isUsed = isUsed;
        }


        //o syncvar
        void OnIsUsedUpdated(bool wasUsed, bool isUsedNow)
        {
            // Example: the driver leaves, CmdUpdateIsUsed(false) runs on the server, and the hook
            // fires with (true, false). On the driver this branch clears isUsedLocally and drops
            // authority; on every other client the else branch restores local mode.
            if (isUsedLocally)
            {
                if (!isUsedNow)
                {
                    isUsedLocally = false;
                    RemoveAuthorityFromSelf();
                }
            }
            else
            {
                // A change to false with wasUsed also false does nothing, so other clients only
                // undo the remote setup after having applied it.
                if (isUsedNow)
                {
                    OnVehicleUsedOthers();

                }
                else if(wasUsed)
                {
                    //byl uzywany a przestal
                    OnVehicleStopBeingUsedOthers();
                }
            }

            
        }

        /// <summary>
        /// The Command is sent only if the local enable event has already fired, so isUsed becomes
        /// true for others only for a vehicle this client really entered.
        /// </summary>
        public override void ManageInteractRespondSelf()
        {
            base.ManageInteractRespondSelf();

            if (isUsedLocally)
            {
                CmdUpdateIsUsed(true);
            }
        }

        public override void OnHostResponseFalse()
        {
            base.OnHostResponseFalse();
           

        }
        


        /// <summary>
        /// Runs on the driver every frame, so each frame sends one Command.
        /// </summary>
        private void Update()
        {
            if (isUsedLocally)
            {
                OwnerUpdate();
            }
        }



        private void OwnerUpdate()
        {
            int count = vehicleController.soundManager.components.Count;
            List<bool> isPlayings = new List<bool>();
            List<float> pitches = new List<float>();
            List<float> volumes = new List<float>();
            

            //inicjalizacja list jezeli jest taka potrzeba
            if (volumes.Count != count)
            {
                volumes = new List<float>(new float[count]);
                pitches = new List<float>(new float[count]);
                isPlayings = new List<bool>(new bool[count]);
            }

            // Each sound component reports its state through out parameters, stored at the same
            // index in the three lists.
            for (int i = 0; i < vehicleController.soundManager.components.Count; i++)
            {
                vehicleController.soundManager.components[i].GetNetworkState(out bool isPlaying, out float pitch, out float volume);
                volumes[i] = pitch;
                pitches[i] = volume;
                isPlayings[i] = isPlaying;
            }



            // Input values come from the controller's input, velocities from its rigidbody, and
            // light flags from the LightVehicleEnabler.
            VehicleControllerNetworkData networkData = new VehicleControllerNetworkData(vehicleController.input.Steering, vehicleController.input.Throttle, vehicleController.input.Brakes,
                        vehicleController.vehicleRigidbody.velocity, vehicleController.vehicleRigidbody.angularVelocity, isPlayings, pitches, volumes, vehicleController.effectsManager.lightsManager.GetIntState(), lightVehicleEnabler.RearLightsOn, lightVehicleEnabler.lightsTurnedOn);

            CmdSyncVehicleData(networkData);
        }

        /// <summary>
        /// The server relays the data unchanged to all clients, including the sender.
        /// </summary>
        [Command]
        void CmdSyncVehicleData(VehicleControllerNetworkData vehicleControllerNetworkData)
        {
            RpcSyncVehicleData(vehicleControllerNetworkData);
        }

        /// <summary>
        /// Setting CantBeUsed stops this client from entering a vehicle that someone else is
        /// driving; the remote instance type makes VehicleControllerSync follow the received data.
        /// </summary>
        private void OnVehicleUsedOthers()
        {
            baseVehicleEnabler.CantBeUsed = true;
            baseVehicleEnabler.actorObj.SetActive(true);

            lightVehicleEnabler.OnVehicleUseByOtherPlayer();

            vehicleControllerSync.SetMultiplayerInstanceType(MultiplayerInstanceType.Remote);

            multiplayerHead = Instantiate(actorProfileUpdater.HeadParent);
            multiplayerHead.gameObject.SetActive(true);
        }


        /// <summary>
        /// Undoes OnVehicleUsedOthers step by step and returns the sync to local mode.
        /// </summary>
        private void OnVehicleStopBeingUsedOthers()
        {
            vehicleControllerSync.SetMultiplayerInstanceType(MultiplayerInstanceType.Local);

            baseVehicleEnabler.CantBeUsed = false;
            baseVehicleEnabler.actorObj.SetActive(false);
            lightVehicleEnabler.OnVehicleStopBeingUseByOtherPlayer();
            

            Destroy(multiplayerHead);
        }

        [ClientRpc]
        void RpcSyncVehicleData(VehicleControllerNetworkData vehicleControllerNetworkData)
        {
            // The driver also receives its own relayed data and skips it, so its local simulation
            // is not overwritten.
            if (isUsedLocally)
            {
                return;
            }

            vehicleControllerSync.SetSteeringInput(vehicleControllerNetworkData.Steering);
            vehicleControllerSync.SetThrottleInput(vehicleControllerNetworkData.Throttle);
            vehicleControllerSync.SetBrakesInput(vehicleControllerNetworkData.Brakes);
            vehicleControllerSync.SetVelocity(vehicleControllerNetworkData.Velocity);
            vehicleControllerSync.SetAngVel(vehicleControllerNetworkData.AngularVelocity);

            vehicleControllerSync.SetVolumes(vehicleControllerNetworkData.Volumes);
            vehicleControllerSync.SetPitch(vehicleControllerNetworkData.Pitches);
            vehicleControllerSync.SetIsPlaying(vehicleControllerNetworkData.IsPlaying);
            
            vehicleControllerSync.SetLightsState(vehicleControllerNetworkData.LightsState);

            // Lights are toggled only when the received flag differs, so the per-frame data does
            // not switch them again on every frame.
            if (lightVehicleEnabler.RearLightsOn != vehicleControllerNetworkData.RearLightsOn)
            {
                lightVehicleEnabler.SwitchRearLights(vehicleControllerNetworkData.RearLightsOn);
            }

            if (lightVehicleEnabler.lightsTurnedOn != vehicleControllerNetworkData.FrontLightsOn)
            {
                lightVehicleEnabler.SetLights(vehicleControllerNetworkData.FrontLightsOn);
            }
        }

        void OnCollisionEnter(Collision other)
        {
            
        }

        private void OnDrawGizmos()
        {
            // Draws a one-unit sphere at the vehicle's position in the editor.
            Gizmos.DrawSphere(transform.position, 1);
        }

    }

}
