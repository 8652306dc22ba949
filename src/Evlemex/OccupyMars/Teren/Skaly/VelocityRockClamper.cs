/*
 * Keeps a loose rock's rigidbody under control. Each physics step caps its speed, and the rock
 * stops colliding with any character controller it touches. It is frozen as kinematic while
 * touching the MAPMAGIC layer at more than two contact points, and released when contact ends with
 * two or fewer.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Teren.Skaly
{
    // Ta klasa har kontroluje predkosc kamykow jesli na skutk tarcia zostalyby "wystrzelone" w powietrze z zbyt duza predkoscia
    public class VelocityRockClamper : MonoBehaviour
    {
        [SerializeField] float maxVelocity = 1;
        [SerializeField] private Rigidbody rigidbody;
        
        public void SetRigidbody(Rigidbody rigidbody)
        {
            this.rigidbody = rigidbody;
        }
        
        private void FixedUpdate()
        {
            if (rigidbody == null)
            {
            return;
            }
            // Scaling the normalized vector keeps the direction: velocity (3,4,0), magnitude 5,
            // with maxVelocity 1 becomes (0.6,0.8,0).
            if (rigidbody.velocity.magnitude > maxVelocity)
            {
                rigidbody.velocity = rigidbody.velocity.normalized * maxVelocity;
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.collider.TryGetComponent(out CharacterController characterController))
            {
                // Only the rock's collider from the first contact is excluded, and the rock's
                // velocity is then zeroed.
                Physics.IgnoreCollision(characterController, collision.GetContact(0).thisCollider);
                rigidbody.velocity = Vector3.zero;
            }

            if (collision.contactCount > 2 && collision.gameObject.layer == Values.LayerValue.MAPMAGIC)
            {
                rigidbody.isKinematic = true;
                rigidbody.velocity = Vector3.zero;
            }
        }
        
        private void OnCollisionExit(Collision collision)
        {
            if (collision.contactCount <= 2 && collision.gameObject.layer == Values.LayerValue.MAPMAGIC)
            {
                rigidbody.isKinematic = false;
            }
        }
    }
}
