/*
 * Adds visuals only. It spins a blade transform about the chosen axes and eases the spin toward a
 * target taken from engine power, or from CustomParameter in custom mode. If no blades are
 * assigned, the owner's transform is used.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Engines
{
    [Serializable]
    public class DroneEngine : Engine
    {
        private static readonly float SMOOTH_TIME = 0.1f;

        [Header("Visual")]
        [SerializeField]
        private Bool3 rotateAround;
        [SerializeField]
        private float rotationSpeed;
        [SerializeField]
        private float idleRotationSpeed;
        [SerializeField]
        private Transform blades;

        private Vector3 rotationVector;
        private float previousRPM;

        public override void Init(GameObject owner, Batteries.IBattery battery)
        {
            base.Init(owner, battery);

            if (blades == null)
            {
                blades = owner.transform;
            }

            // The chosen axes combine into one vector, so X plus Y spins about the diagonal
            // (1,1,0).
            rotationVector = new()
            {
                x = rotateAround.X ? 1 : 0,
                y = rotateAround.Y ? 1 : 0,
                z = rotateAround.Z ? 1 : 0
            };
        }

        public override void OnVisualization()
        {
            // The target is 0 when the power level is 0; otherwise it blends from idle speed (0
            // when off) to full speed by PowerOutput. The spin moves 10% of the way toward the
            // target per call: from 0 toward 100 it goes 10, then 19.
            float rpm = Mathf.Lerp(previousRPM, powerLevel == 0f ? 0f : Mathf.Lerp(Enabled ? idleRotationSpeed : 0f, rotationSpeed, PowerOutput), SMOOTH_TIME);
            previousRPM = rpm;
            blades.Rotate(rotationVector, rpm * Time.deltaTime);
        }
        public override void OnCustomVisualization()
        {
            // This ignores power and idle speed: CustomParameter maps 0..1 onto 0..rotationSpeed,
            // and Mathf.Lerp clamps values outside that range.
            float rpm = Mathf.Lerp(previousRPM, Mathf.Lerp(0f, rotationSpeed, CustomParameter), SMOOTH_TIME);
            previousRPM = rpm;
            blades.Rotate(rotationVector, rpm * Time.deltaTime);
        }

        [Serializable]
        private struct Bool3
        {
            public bool X;
            public bool Y;
            public bool Z;
        }
    }
}
