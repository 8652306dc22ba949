/*
 * Moves the Spotty rigidbody with the arrow keys each frame. Up pushes it forward by moveForce
 * through MovePosition, and left or right turns its transform about the up axis. Only one key acts
 * per frame, in that order.
 */
using UnityEngine;

public class MovementForce : MonoBehaviour
{
    [SerializeField]
    private SpottyAI spottyAI;
    [SerializeField]
    private float moveForce = 0.1f;
    [SerializeField]
    private float rotateForce = 10f;

    private void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            spottyAI.SpottyRigidbody.MovePosition(spottyAI.SpottyRigidbody.transform.position + spottyAI.SpottyRigidbody.transform.forward * moveForce);
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            Vector3 eulerAngle = Vector3.up * -1;
            // fixedDeltaTime inside Update makes the turn per frame fixed; for example, 0.02 × 50
            // × 10 gives 10 degrees per frame.
            spottyAI.transform.Rotate(eulerAngle, Time.fixedDeltaTime * 50 * rotateForce);        
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            Vector3 eulerAngle = Vector3.up * 1;
            spottyAI.transform.Rotate(eulerAngle, Time.fixedDeltaTime * 50 * rotateForce);
        }
    }
}
