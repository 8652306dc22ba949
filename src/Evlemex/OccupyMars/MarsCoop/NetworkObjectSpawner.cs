/*
 * When the process runs in batch mode, Start swaps this placeholder for a network-spawned instance
 * of the prefab at the same position and rotation, then unspawns the placeholder. In the editor a
 * yellow sphere marks the spot.
 */
using Mirror;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkObjectSpawner : NetworkBehaviour
    {
        [SerializeField] private GameObject spawnedObjectPrefab;

        void Start()
        {
            if (Application.isBatchMode)
                Spawn();
        }

        /// <summary>
        /// Mirror runs this body only on an active server.
        /// </summary>
        [Server]
        private void Spawn()
        {
            GameObject spawned = Instantiate(spawnedObjectPrefab);
            spawned.transform.position = transform.position;
            spawned.transform.rotation = transform.rotation;
            NetworkServer.Spawn(spawned);
            NetworkServer.UnSpawn(this.gameObject);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(transform.position, 0.5f);
        }
    }
}
