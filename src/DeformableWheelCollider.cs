/*
 * Each physics step, while the wheel touches a collider carrying DeformableTerrain, dents that
 * terrain at the contact point with collisionRadius.
 */
using UnityEngine;

public class DeformableWheelCollider : MonoBehaviour
{

    private WheelCollider wheel;
    private DeformableTerrain deformableTerrain;

    public int collisionRadius = 1;

    void Awake()
    {
        wheel = GetComponent<WheelCollider>();
    }

    void FixedUpdate()
    {
        WheelHit hit;
        if (wheel.GetGroundHit(out hit))
        {
            if (hit.collider.gameObject.GetComponent<DeformableTerrain>())
            {
                deformableTerrain = hit.collider.gameObject.GetComponent<DeformableTerrain>();
                deformableTerrain.AddDepression(hit.point, collisionRadius);
            }
        }
    }

    
}
