using UnityEngine;

/// <summary>
/// Spawner which will override SpawnerBase class only to spawn its objects on Start.
/// </summary>
public class RockSpawner : SpawnerBase
{
    /// <summary>
    /// Unity calls Start once, so objects spawn once when the spawner first becomes active.
    /// </summary>
    private void Start()
    {
        SpawnObjects();
    }
}
