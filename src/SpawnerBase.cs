using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Places objects at its spawn points: at each point one of the prefabs, picked at random,
/// turned like the point. Without spawn points the spawner's own position is used. Subclasses
/// decide when SpawnObjects runs.
/// </summary>
public class SpawnerBase : MonoBehaviour
{
    [SerializeField] protected GameObject[] objectsToSpawn = new GameObject[0];
    [SerializeField] protected Transform[] spawnPoints = new Transform[0];
    [Tooltip("Spawned objects become children of the spawner.")]
    [SerializeField] protected bool parentToSpawner;

    protected readonly List<GameObject> spawned = new List<GameObject>();

    public IReadOnlyList<GameObject> Spawned => spawned;

    public virtual void SpawnObjects()
    {
        if (objectsToSpawn == null || objectsToSpawn.Length == 0)
            return;

        if (spawnPoints == null || spawnPoints.Length == 0)
        {
            SpawnAt(transform);
            return;
        }

        foreach (Transform point in spawnPoints)
        {
            if (point != null)
                SpawnAt(point);
        }
    }

    protected GameObject SpawnAt(Transform point)
    {
        GameObject prefab = objectsToSpawn[Random.Range(0, objectsToSpawn.Length)];
        if (prefab == null)
            return null;

        GameObject created = Instantiate(prefab, point.position, point.rotation, parentToSpawner ? transform : null);
        spawned.Add(created);
        return created;
    }
}
