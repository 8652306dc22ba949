using UnityEngine;
using UnityEngine.AI;

public class QuickRebake : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Bakes once at start and needs a NavMeshSurface on this same object.
        gameObject.GetComponent<NavMeshSurface>().BuildNavMesh();
    }
}
