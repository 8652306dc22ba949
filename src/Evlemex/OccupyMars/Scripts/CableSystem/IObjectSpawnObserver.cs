/*
 * Declares adding and removing IDisposableComponent entries, a callback for a spawned GameObject,
 * and disposing the observer.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.CableSystem
{
    public interface IObjectSpawnObserver
    {
        void AddComponent(IDisposableComponent disposableComponent);

        void RemoveComponent(IDisposableComponent disposableComponent);

        void OnObjectSpawned(GameObject objectToSpawn);

        void Dispose();
    }
}
