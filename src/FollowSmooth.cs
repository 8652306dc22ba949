/*
 * Each LateUpdate moves this object a fixed fraction, speed, of the remaining gap toward the
 * followed transform, and slerps its rotation by the same fraction. With border on, these changes
 * are skipped within 0.05 units or 1.4 degrees.
 */
using UnityEngine;

public class FollowSmooth : MonoBehaviour
{
    public Transform gameobjectToFollow;
    public float speed;
    public bool border = true;

    // Update is called once per frame
    void LateUpdate()
    {
        // For example, speed 0.1 closes 10% of the gap each frame, so the approach slows as it
        // nears.
        if (!border || Vector3.Distance(transform.position, gameobjectToFollow.position) > 0.05f)
            transform.position = new Vector3(transform.position.x + (gameobjectToFollow.position.x - transform.position.x) * speed,
                                             transform.position.y + (gameobjectToFollow.position.y - transform.position.y) * speed,
                                             transform.position.z + (gameobjectToFollow.position.z - transform.position.z) * speed);
        if (!border || Quaternion.Angle(transform.rotation, gameobjectToFollow.rotation) > 1.4f)
            transform.rotation = Quaternion.SlerpUnclamped(transform.rotation, gameobjectToFollow.rotation, speed);
    }
}
