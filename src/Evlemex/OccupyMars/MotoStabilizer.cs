/*
 * Keeps a bike upright by adding, every physics step, an impulse torque that turns the body's up
 * axis toward world up, less the current angular velocity as damping.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars
{
    public class MotoStabilizer : MonoBehaviour
    {
        private Rigidbody ms_Rigidbody;

        private void Awake()
        {
            ms_Rigidbody = GetComponent<Rigidbody>();
            ms_Rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
            ms_Rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        }

        private void FixedUpdate()
        {
            Stabilizer();
        }

        private void Stabilizer()
        {
            var torqueVector = Vector3.Cross(transform.up, Vector3.up);
            // Normalized times magnitude is the cross product itself, whose length is the sine of
            // the tilt; a 30° lean gives 0.5 × 50 = 25 before the x component is cut to 40%.
            Vector3 upright = torqueVector.normalized * torqueVector.magnitude * 50;
            upright.x *= 0.4f;
            upright -= ms_Rigidbody.angularVelocity;

            ms_Rigidbody.AddTorque(upright * ms_Rigidbody.mass * 0.02f, ForceMode.Impulse);
        }
    }

}
