/*
 * Each physics step, moves the object smootSpeed of the way (0.125 by default) toward Target's
 * position plus offset, then turns it to face Target.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform Target;

    public float smootSpeed = 0.125f;
    public Vector3 offset;

    private void FixedUpdate()
    {
        Vector3 desiredPositon = Target.position + offset;
        Vector3 smothtedPosition = Vector3.Lerp(transform.position, desiredPositon, smootSpeed);
        transform.position = smothtedPosition;
        transform.LookAt(Target);
    }
}
