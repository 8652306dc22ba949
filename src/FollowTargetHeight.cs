/*
 * Copies the target's whole world position onto this object every frame; target must be assigned.
 */
using UnityEngine;



public class FollowTargetHeight : MonoBehaviour
{

    public Transform target;

    void Update()
    {
        transform.position = target.position;
    }
}
