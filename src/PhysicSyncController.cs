/*
 * Forces pending Transform changes into the physics scene every fixed step.
 */
using UnityEngine;

public class PhysicSyncController : MonoBehaviour
{
    private void FixedUpdate()
    {
        Physics.SyncTransforms();
    }
}
