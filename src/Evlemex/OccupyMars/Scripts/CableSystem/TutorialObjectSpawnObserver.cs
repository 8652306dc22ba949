/*
 * Collects spawned GameObjects and registered IDisposableComponent instances. Dispose first
 * disposes the components, then destroys the objects. Any BuildingHolder on an object is taken out
 * of GameControllerSecond's allBuildings list before the object is destroyed.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.CableSystem
{
    public class TutorialObjectSpawnObserver : IObjectSpawnObserver
    {
        private List<GameObject> spawnedObjects = new List<GameObject>();
        private List<IDisposableComponent> disposableComponents = new List<IDisposableComponent>();

        public void OnObjectSpawned(GameObject objectToSpawn)
        {
            // objectToSpawn.gameObject is the same object as objectToSpawn.
            spawnedObjects.Add(objectToSpawn.gameObject);
        }
        
        public void AddComponent(IDisposableComponent disposableComponent)
        {
            disposableComponents.Add(disposableComponent);
        }
        
        /// <summary>
        /// The component is disposed even if it was never added; Remove then simply finds nothing.
        /// </summary>
        public void RemoveComponent(IDisposableComponent disposableComponent)
        {
            disposableComponent.Dispose();
            disposableComponents.Remove(disposableComponent);
        }

        public void Dispose()
        {
            // Components are disposed before the objects are destroyed, so their own cleanup runs
            // first.
            foreach (var disposableComponent in disposableComponents)
            {
                disposableComponent.Dispose();
            }
            
            foreach (var spawnedObject in spawnedObjects)
            {
                if (spawnedObject != null)
                {
                    // Removing the holder from allBuildings keeps the list from holding a
                    // reference to a destroyed building.
                    if (spawnedObject.TryGetComponent<BuildingHolder>(out var holder))
                    {
                        if (GameControllerSecond.Instance.allBuildings.Contains(holder))
                        {
                            GameControllerSecond.Instance.allBuildings.Remove(holder);
                        }
                    }
                    
                    GameObject.Destroy(spawnedObject);
                }
            }
            
            spawnedObjects.Clear();
        }
    }
}
