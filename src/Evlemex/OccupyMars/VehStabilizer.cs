/*
 * Steadies a vehicle while it is in the air. It damps spin harder the longer it stays airborne,
 * and once pitch or roll passes 45° it also adds a righting torque. Touching the ground resets the
 * damping.
 */
using PELLANOR.VehiclePhysics2;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars
{
    /// <summary>
    /// Выравнивает машину в воздухе
    /// </summary>
    public class VehStabilizer : MonoBehaviour
    {
        public bool stabilize;
        public VehicleController vehContr;
        private Rigidbody ms_Rigidbody;
        private float lerp;
        public float force = .02f;
        public float stabilizeForce = .2f;

        void Start()
        {
            ms_Rigidbody = GetComponent<Rigidbody>();
            vehContr = GetComponent<VehicleController>();
        }

        void Update()
        {
            // Update only sets the flag; FixedUpdate acts on it.
            if (vehContr.IsGrounded())
            {
                stabilize = false;
                lerp = 0;
            }
            else
            {
                stabilize = true;
            }
        }

        void FixedUpdate()
        {
            if (stabilize)
            {
                Stabilizer();
            }
        }

        void Stabilizer()
        {
            // Lerp(0, 1, t) clamps t, so lerp grows by deltaTime × stabilizeForce per physics
            // step, up to 1; with 0.2 and a 0.02 s step it gains 0.004, so after one second
            // angular velocity is scaled by 0.8 each step.
            lerp = Mathf.Lerp(0f, 1f, lerp + Time.deltaTime * stabilizeForce);
            // force is overwritten here, so its inspector value has no effect once stabilizing
            // starts.
            force = 1 - lerp;
            ms_Rigidbody.angularVelocity *= force;

            float xrot = transform.localEulerAngles.x;
            // Maps Euler angles from 0–360 to −180–180, e.g. 350 becomes −10.
            xrot = xrot > 180 ? xrot - 360 : xrot;
            float zrot = transform.localEulerAngles.z;
            zrot = zrot > 180 ? zrot - 360 : zrot;

            if (zrot <= -45 || zrot >= 45 || xrot <= -45 || xrot >= 45)
            {
                Stable();
            }
        }

        void Stable()
        {
            var torqueVector = Vector3.Cross(transform.up, Vector3.up);
            // Same righting torque as MotoStabilizer, but with gain 5 instead of 50.
            Vector3 upright = torqueVector.normalized * torqueVector.magnitude * 5;
            upright.x *= 0.4f;
            upright -= ms_Rigidbody.angularVelocity;

            ms_Rigidbody.AddTorque(upright * ms_Rigidbody.mass * 0.02f, ForceMode.Impulse);
        }
    }
}
