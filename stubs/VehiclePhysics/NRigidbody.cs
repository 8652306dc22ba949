// Stand-in for the bought vehicle-physics kit's PELLANOR.NPhysics.NRigidbody (sub-stepped rigidbody wrapper): holds its target Rigidbody and the velocities as set; it steps nothing.
using UnityEngine;

namespace PELLANOR.NPhysics
{
    public class NRigidbody : MonoBehaviour
    {
        public Rigidbody targetRigidbody;
        public Vector3 velocity;
        public Vector3 angularVelocity;

        private void Awake()
        {
            if (targetRigidbody == null) targetRigidbody = GetComponent<Rigidbody>();
        }
    }
}
