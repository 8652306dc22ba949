/*
 * Each physics step of an ongoing collision, dents the assigned DeformableTerrain at every contact
 * point with collisionRadius.
 */
using UnityEngine;

public class PhysicsDeformer : MonoBehaviour {

    public DeformableTerrain deformableMesh;

    public int collisionRadius = 1;
    
    void OnCollisionStay(Collision collision)
    {
        foreach (var point in collision.contacts)
        {
            deformableMesh.AddDepression(point.point, collisionRadius);
        }
    }
}
