/*
 * Builds navmeshes for every surface in the list: once in Awake, again five seconds later, and
 * then enables the enableAfterBake objects thirty seconds after Awake. Surfaces added after Awake,
 * for example by TempSpotFix in its Start, are picked up by the delayed second bake.
 */
using System.Collections.Generic;
using UnityEngine.AI;
using UnityEngine;

public class GenerateMesh : MonoBehaviour
{
    public List<NavMeshSurface> surface;
    public List<GameObject> disableAfterBake;
    public List<GameObject> enableAfterBake;

    private void Awake()
    {
        Bake();
        // Invoke finds methods by name. nameof keeps these calls valid if Bake or EnableObjects is
        // renamed.
        Invoke(nameof(Bake), 5);
        Invoke(nameof(EnableObjects), 5 * 6);
    }

    void Bake()
    {
        foreach (NavMeshSurface surfaces in surface)
        {
            surfaces.BuildNavMesh();
        }
    }

    void DisableObjects()
    {
        foreach (GameObject go in disableAfterBake)
        {
            go.SetActive(false);
        }   
    }

    void EnableObjects()
    {
        foreach (GameObject go in enableAfterBake)
        {
            go.SetActive(true);
        }
    }
}
