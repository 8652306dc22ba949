/*
 * Marks a building that OutpostIconChecker tracks, and holds an outpost reference.
 */
using UnityEngine;

public class OutpostDestroyedObject : MonoBehaviour
{
    public MapMagicOutpost mmo;

    void Start()
    {
    }
}
