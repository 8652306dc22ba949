/*
 * Tracks the first rock the given destroyer spawns, the RockDestroyerFinal children of that rock,
 * and any loot those children's MineableObject components spawn. Dispose destroys everything
 * recorded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.CableSystem
{
    public class RockDisposableComponent : IDisposableComponent
    {
        private List<GameObject> spawnedObjects = new List<GameObject>();
        private readonly BaseRockDestroyer rockDestroyer;

        /// <summary>
        /// The destroyer is fixed at construction; Initialize subscribes to it.
        /// </summary>
        public RockDisposableComponent(BaseRockDestroyer rockDestroyer)
        {
            this.rockDestroyer = rockDestroyer;
        }
        
        public void Initialize()
        {
            rockDestroyer.OnRockSpawned += OnRockDamaged;
        }

        private void OnRockDamaged(GameObject rock)
        {
            // Unsubscribing on the first call means only the first spawned rock is tracked.
            rockDestroyer.OnRockSpawned -= OnRockDamaged;
            
            spawnedObjects.Add(rock);

            // Without an argument, GetComponentsInChildren skips inactive children.
            var rockDestroyerFinals = rock.GetComponentsInChildren<RockDestroyerFinal>();
            foreach (var rockDestroyerFinal in rockDestroyerFinals)
            {
                spawnedObjects.Add(rockDestroyerFinal.gameObject);
            }
            
            foreach (var rockDestroyerFinal in rockDestroyerFinals)
            {
                if (rockDestroyerFinal.TryGetComponent<UltimateSurvival.MineableObject>(out var mineableObject))
                {
                    // Loot spawned later by these children is added through OnLootSpawned, so
                    // Dispose also destroys that loot.
                    mineableObject.OnPickupSpawned += OnLootSpawned;
                }
            }
        }

        private void OnLootSpawned(GameObject lootObject)
        {
            spawnedObjects.Add(lootObject);
        }

        public void Dispose()
        {
            // Null checks skip objects that were already destroyed elsewhere.
            foreach (var spawnedObject in spawnedObjects)
            {
                if (spawnedObject != null)
                {
                    GameObject.Destroy(spawnedObject);
                }
            }
            
            spawnedObjects.Clear();
        }
    }
}
