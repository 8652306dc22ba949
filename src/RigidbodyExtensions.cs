using UnityEngine;

/// <summary>
/// Copies the physics settings of one rigidbody onto another, so a carried object gets back what it had before.
/// </summary>
public static class RigidbodyExtensions
{
    public static void SetParameters(this Rigidbody rigidbody, Rigidbody source)
    {
        if (rigidbody == null || source == null || rigidbody == source)
            return;
        rigidbody.mass = source.mass;
        rigidbody.drag = source.drag;
        rigidbody.angularDrag = source.angularDrag;
        rigidbody.useGravity = source.useGravity;
        rigidbody.isKinematic = source.isKinematic;
        rigidbody.constraints = source.constraints;
        rigidbody.interpolation = source.interpolation;
        rigidbody.collisionDetectionMode = source.collisionDetectionMode;
    }
}
