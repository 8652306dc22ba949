using UnityEngine;

public class BaseSpawner : MonoBehaviour
{
    [SerializeField]
    GameObject objectToSpawn;
    // Start is called before the first frame update
    void Start()
    {
        // Makes one unparented copy at the prefab's own position each time this component starts.
        Object.Instantiate(objectToSpawn);
    }
}
