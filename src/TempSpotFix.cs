/*
 * In Start, looks up the player mesh object by path and adds this object's NavMeshSurface to its
 * GenerateMesh list. That surface is then baked by GenerateMesh's delayed Bake.
 */
using UnityEngine.AI;
using UnityEngine;

public class TempSpotFix : MonoBehaviour
{
    public GameObject playermesh;

    void Start()
    {
        TemporaryPlayerSetup();
    }

    public void TemporaryPlayerSetup()
    {
        // GameObject.Find only finds active objects. If nothing is found, the next line throws a
        // NullReferenceException.
        playermesh = GameObject.Find("Male_Player/PlayerMesh");
        playermesh.GetComponent<GenerateMesh>().surface.Add(gameObject.GetComponent<NavMeshSurface>());
    }
}
