/*
 * Damps a fragment's motion, and removes only this component once the fragment has been slow long
 * enough.
 */
using UnityEngine;

public class RockPhysics : MonoBehaviour
{
    const float TIME_OF_DESTROY_WITHOUT_MOVEMENT = 3;
    const float MAX_VELOCITY = 2;

    Rigidbody _rb;
    float nonMovingTime = 0;

    void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        if (_rb == null)
        {
            Clear();
        }
    }

    void FixedUpdate()
    {
        if (_rb.velocity.magnitude > MAX_VELOCITY)
        {
            // Dividing by 2 halves the speed, so 6 becomes 3. Slow steps add up, and more than 3 s
            // of them removes the component.
            _rb.velocity /= MAX_VELOCITY;
            nonMovingTime = 0;
        }
        else
        {
            nonMovingTime += Time.fixedDeltaTime;
        }

        if (nonMovingTime > TIME_OF_DESTROY_WITHOUT_MOVEMENT)
        {
            Clear();
        }
    }

    void Clear()
    {
        Destroy(this);
    }
}
