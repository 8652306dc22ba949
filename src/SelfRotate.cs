/*
 * Spins this object by rotate degrees in local space every physics step.
 */
using UnityEngine;

public class SelfRotate : MonoBehaviour
{
    public Vector3 rotate;

    private void FixedUpdate()
    {
        transform.Rotate(rotate, Space.Self);
    }
}
