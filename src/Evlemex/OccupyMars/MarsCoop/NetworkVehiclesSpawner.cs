/*
 * Spawns networked vehicles on the server and announces each one to all clients. On non-headless
 * instances the spawner registers itself with the VehiclesSpawner singleton, so client code can
 * reach its Commands. Those Commands need no authority, so any client may ask for a spawn.
 * SpawnLightVehicle maps a VehicleType to a prefab, instantiates it, spawns it on the network and
 * may snap it to the ground. RpcSpawnLightVehicle then fills the battery on every client and
 * raises OnVehicleSpawnedRpc.
 */
using Mirror;
using Evlemex.OccupyMars.MarsCoop;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkVehiclesSpawner : NetworkBehaviour
    {
        [SerializeField]
        private NetworkVehicle3 quadPrefab;

        [SerializeField]
        private NetworkVehicle3 brokenQuadPrefab;

        [SerializeField]
        private NetworkVehicle3 motocrossPrefab;

        [SerializeField]
        private NetworkVehicle3 truckPrefab;


        /// <summary>
        /// Server-side flag, so the starting quad is created once per spawner even if several
        /// clients ask for it.
        /// </summary>
        private bool startingDestroyedQuadSpawned = false;

        private void Start()
        {
            if (Application.isBatchMode == false)
            {
                VehiclesSpawner vehiclesSpawner = MonoSingleton<VehiclesSpawner>.Instance;
                vehiclesSpawner.NetworkVehiclesSpawner = this;
            }
        }

        /// <summary>
        /// requiresAuthority is false, so any client can call this without owning the spawner.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdSpawnStartingDestroyedQuad(Vector3 position, Quaternion rotation)
        {
            if (startingDestroyedQuadSpawned == false)
            {
                startingDestroyedQuadSpawned = true;
                NetworkVehicle3 networkVehicle = SpawnLightVehicle(VehicleType.BrokenQuad, position, rotation, false);
                // The coroutine puts the quad back at the requested position after a delay.
                StartCoroutine(CheckQuadPosition(networkVehicle.transform, position));
            }
        }

        [Command(requiresAuthority = false)]
        public void CmdSpawnLightVehicle(VehicleType vehicleType, Vector3 position, Quaternion rotation, bool snap)
        {
            SpawnLightVehicle(vehicleType, position, rotation, snap);
        }

        [Server]
        private NetworkVehicle3 SpawnLightVehicle(VehicleType vehicleType, Vector3 position, Quaternion rotation, bool snap)
        {
            NetworkVehicle3 vehiclePrefab = null;

            // A type not listed here leaves the prefab null, and the method then returns null
            // without spawning anything.
            switch (vehicleType)
            {
                case VehicleType.Quad:
                    {
                        vehiclePrefab = quadPrefab;
                        break;
                    }

                case VehicleType.BrokenQuad:
                    vehiclePrefab = brokenQuadPrefab;
                    break;

                case VehicleType.Motocross:
                    vehiclePrefab = motocrossPrefab;
                    break;

                case VehicleType.Truck:
                    vehiclePrefab = truckPrefab;
                    break;
            }

            if (vehiclePrefab == null)
            {
                return null;
            }
            else
            {
                NetworkVehicle3 networkVehicle = Instantiate(vehiclePrefab, position, rotation);
                // Spawning must come before the Rpc: Mirror sends a NetworkBehaviour argument by
                // its network identity, which clients can resolve only for a spawned object.
                NetworkServer.Spawn(networkVehicle.gameObject);

                if (snap)
                {
                    // Snapping happens on the server after Spawn; the raycast hit is not used.
                    networkVehicle.transform.SnapToTerrainOnlyDown(100f, out RaycastHit hit, Vector3.up);
                }

                RpcSpawnLightVehicle(networkVehicle);
                return networkVehicle;
            }
        }

        [Server]
        private IEnumerator CheckQuadPosition(Transform quad, Vector3 pos)
        {
            // After five seconds the quad is moved back to its spawn point, wherever physics has
            // taken it in that time.
            yield return new WaitForSeconds(5f);
            quad.position = pos;
        }

        /// <summary>
        /// Raised on each client once per spawned vehicle, with that vehicle's reference holder.
        /// </summary>
        public event System.Action<LightVehicleReferencesHolder> OnVehicleSpawnedRpc;

        [ClientRpc]
        void RpcSpawnLightVehicle(NetworkVehicle3 vehicle)
        {
            if (vehicle == null)
            {
                MarsCoopLog.LogError(this, "Vehicle null");
                return;
            }

            LightVehicleReferencesHolder networkVehicle3 = vehicle.GetComponent<LightVehicleReferencesHolder>();

            // Every client fills the battery locally when the vehicle appears.
            networkVehicle3.GetReference<LightVehicleData>().SetMaxBattery();

            OnVehicleSpawnedRpc?.Invoke(networkVehicle3);
        }
    }
}
