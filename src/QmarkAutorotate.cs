/*
 * Instantiates the MinimapRange prefab at spawnPlace, scales its first child uniformly to size and
 * parents it to spawnPlace. This happens in Start when selfSpawned is set, or on demand through
 * spawn. Other members reset this object's rotation and hide or destroy the last copy.
 */
using UnityEngine;


public class QmarkAutorotate : MonoBehaviour
{
    [SerializeField] private GameObject MinimapRange, spawnPlace, spawned;
    [SerializeField] private float size = 500;
    [SerializeField] private bool selfSpawned = true;

    private void Start()
    {
        if (!selfSpawned) { return; }
        // spawned only ever holds the latest copy; earlier ones are not tracked.
        spawned = Instantiate(MinimapRange);
        spawned.transform.position = spawnPlace.transform.position;
        spawned.transform.rotation = spawnPlace.transform.rotation;
        // The prefab needs at least one child.
        spawned.transform.GetChild(0).localScale = new Vector3(size, size, size);
        spawned.transform.SetParent(spawnPlace.transform);

        // World rotation is reset only on this Start path.
        transform.rotation = Quaternion.identity;
    }

    [ContextMenu("Spawn")]
    public void spawn()
    {
        spawned = Instantiate(MinimapRange);
        spawned.transform.position = spawnPlace.transform.position;
        spawned.transform.rotation = spawnPlace.transform.rotation;
        spawned.transform.GetChild(0).localScale = new Vector3(size, size, size);
        spawned.transform.SetParent(spawnPlace.transform);
    }

    public void SetRotation()
    {
        transform.rotation = Quaternion.identity;
    }

    public void DisableSpawned()
    {
        spawned.gameObject.SetActive(false);
    }

    [ContextMenu("Destroy")]
    public void Destroy()
    {
        // DestroyImmediate also works in edit mode, where this runs from the context menu.
        DestroyImmediate(spawned.gameObject);
    }
}
