/*
 * Each physics step reads the vehicle's local tilt on every axis, decides per axis whether to push
 * back, and applies a local impulse torque. An axis latches on when its tilt exceeds
 * activationLimit, pushes with a sign set by the tilt direction and isUpsideDown while tilt stays
 * above tiltLimit, and unlatches once tilt drops below tiltLimit, so the gap between the two
 * limits acts as hysteresis. A VehicleController on the same object must supply the NRigidbody.
 */
using System;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RigidbodyStabilizer : MonoBehaviour
{
    [SerializeField] private Vector3Bool isUpsideDown = new Vector3Bool(true, false, false);
    [SerializeField] private Vector3 stabilizationTorqueForce = new Vector3(250f, 0f, 250f);
    [SerializeField] private Vector3 tiltLimit = new Vector3(7f, Mathf.Infinity, 7f); //if current tilt axes are over given value - apply stabilization
    [SerializeField] private Vector3 activationLimit = new Vector3(10f, Mathf.Infinity, 10f); //the minimal amount of tilt angle to activate stabilization
    private float prevRigidbodyAngularDrag;
    /// <summary>
    /// Per-axis latch kept between frames: set above activationLimit, cleared below tiltLimit.
    /// </summary>
    private Vector3Bool isStabilizationActivated = new Vector3Bool(false, false, false);
    private Rigidbody rb;
    private NRigidbody vehicleNRigidbody;
    private Vector3 stabilizeSign = new Vector3(1f, 1f, 1f);
    private Vector3 prevStabilizeSign = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Three bools kept in one array so the per-axis loop can index them; the x, y and z properties
    /// read and write that same array.
    /// </summary>
    [Serializable]
    protected class Vector3Bool
    {
        public bool x { get => arrXYZ[0]; 
            set => arrXYZ[0] = value; }
        public bool y { get => arrXYZ[1]; 
            set => arrXYZ[1] = value; }
        public bool z { get => arrXYZ[2];
            set => arrXYZ[2] = value; }

        public bool[] arrXYZ = new bool[3];

        public Vector3Bool(bool x, bool y, bool z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        vehicleNRigidbody = GetComponent<VehicleController>().vehicleNRigidbody;
    }

    private void FixedUpdate()
    {
        // The sign array is rebuilt every step, so an axis defaults to 0 unless a branch below
        // sets it.
        float[] stabilizeSignArr = PrepareForStabilization();
        stabilizeSign = FromArray(stabilizeSignArr);

        Stabilize();
        prevStabilizeSign = stabilizeSign;
    }

    private float[] PrepareForStabilization()
    {
        float[] stabilizeSignArr = new float[3];
        float[] tiltAngles = ToArray(GetCurrentTiltAngles());

        for (int i = 0; i < stabilizeSignArr.Length; i++)
        {
            float currentTiltAngle = tiltAngles[i];
            float activationLimit = this.activationLimit[i];
            bool isUpsideDown = this.isUpsideDown.arrXYZ[i];
            float tiltLimit = ToArray(this.tiltLimit)[i];

            // Example on x with activationLimit 10 and tiltLimit 7: a tilt of 12 latches and
            // pushes, 8 keeps pushing, 6 clears; a tilt that rises only to 9 never latches and
            // gets no push. The infinite y limits keep y from ever latching.
            if (Mathf.Abs(currentTiltAngle) > activationLimit)
            {
                isStabilizationActivated.arrXYZ[i] = true;
            }

            if (Mathf.Abs(currentTiltAngle) > tiltLimit && isStabilizationActivated.arrXYZ[i])
            {
                // Positive tilt gives +1 unless isUpsideDown flips it; with the default x setting
                // of true, a tilt of 12 gives -1.
                if ((currentTiltAngle > 0f) != isUpsideDown)
                {
                    stabilizeSignArr[i] = 1f;
                }
                else
                {
                    stabilizeSignArr[i] = -1f;
                }

            }

            // At exactly tiltLimit neither branch runs: the sign is 0 from the fresh array but the
            // latch stays set.
            if (Mathf.Abs(currentTiltAngle) < tiltLimit && isStabilizationActivated.arrXYZ[i])
            {
                isStabilizationActivated.arrXYZ[i] = false;
                stabilizeSignArr[i] = 0f;
            }
        }

        return stabilizeSignArr;
    }

    private void Stabilize()
    {
        var rigidbodyAngularVelocity = vehicleNRigidbody.angularVelocity;
        // Applied in Impulse mode every physics step while an axis has a nonzero sign, so the
        // default 250 on x and z is added once per step.
        rb.AddRelativeTorque(
            new Vector3(
                (stabilizeSign.x == 0f && !isStabilizationActivated.x) ? 0f : stabilizationTorqueForce.x * stabilizeSign.x,
                (stabilizeSign.y == 0f && !isStabilizationActivated.y) ? 0f : stabilizationTorqueForce.y * stabilizeSign.y,
                (stabilizeSign.z == 0f && !isStabilizationActivated.z) ? 0f : stabilizationTorqueForce.z * stabilizeSign.z),
            ForceMode.Impulse);
    }

    private void StopRotation()
    {
        rb.angularVelocity = new Vector3(
            (stabilizeSign.x == 0f && !isStabilizationActivated.x) ? 0f : rb.angularVelocity.x,
            (stabilizeSign.y == 0f && !isStabilizationActivated.y) ? 0f : rb.angularVelocity.y,
            (stabilizeSign.z == 0f && !isStabilizationActivated.z) ? 0f : rb.angularVelocity.z);
    }

    private Vector3 GetCurrentTiltAngles()
    {
        return new Vector3(
            GetCurrentTiltAngle(transform.localEulerAngles.x),
            GetCurrentTiltAngle(transform.localEulerAngles.y),
            GetCurrentTiltAngle(transform.localEulerAngles.z));
    }

    /// <summary>
    /// Maps a 0 to 360 Euler value to a signed tilt: 350 gives -10, 90 stays 90, and 180 stays 180.
    /// </summary>
    private float GetCurrentTiltAngle(float localEulerAngleAxis)
    {
        localEulerAngleAxis %= 360;

        if (localEulerAngleAxis > 180) return localEulerAngleAxis - 360;
        return localEulerAngleAxis;
    }

    private Vector3 FromArray(float[] arr)
    {
        return new Vector3(arr[0], arr[1], arr[2]);
    }

    private float[] ToArray(Vector3 v)
    {
        return new float[] { v.x, v.y, v.z };
    }
}
