/*
 * Particle collision handler: each hit calls HideFire on a Fire on the struck object or its
 * children, or else on a Subfire on the object itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class Extinction : MonoBehaviour
{
    public List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
    ParticleSystem.Particle[] particles;
    void OnEnable()
    {
        collisionEvents.Clear();
    }
    void OnParticleCollision(GameObject other)
    {
        if (other.GetComponentInChildren<Fire>())
        {
            other.GetComponentInChildren<Fire>().HideFire();
        }
        else if(other.GetComponent<Subfire>()) {
            other.GetComponent<Subfire>().HideFire();
        }
    }
}
