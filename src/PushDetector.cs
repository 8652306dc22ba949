/*
 * Pushes objects that carry PushObject or BigSnowman when the character controller on this object
 * runs into them. Their rigidbody constraints are cleared, and a force scaled by the player's
 * rigidbody speed is applied at the contact point.
 */
using UnityEngine;

public class PushDetector : MonoBehaviour
{
    PushObject _currentObject;
    Rigidbody playerRB;

    void Start()
    {
        playerRB = GetComponent<Rigidbody>();
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        var pushObject = hit.gameObject.GetComponent<PushObject>();
        var snowman = hit.gameObject.GetComponent<BigSnowman>();
        if (pushObject != null || snowman!=null)
        {
            hit.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;  //freeze position to None
            // At a speed of 4 m/s the power is 5, so the force is the move direction plus 0.35
            // upward, times 5.
            float power = 1.25f * playerRB.velocity.magnitude; //Control the power
            Vector3 forceApplied = (hit.moveDirection + Vector3.up * 0.35f) * power;
            hit.rigidbody.AddForceAtPosition(forceApplied, hit.point);
        }
    }
}
