/*
 * Steers and moves a launched rocket. Update sets the fly direction toward Target, or to
 * DefaultDirection when there is none. FixedUpdate turns the rocket's up axis toward that
 * direction with SmoothDamp and moves its body forward along it. FlyObject must be set before
 * either runs.
 */
using Evlemex.OccupyMars.AntiMeteorite.Data;
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher.Rockets
{
    public class RocketFlyAligner : MonoBehaviour
    {
        public float RotationScale;
        public Transform Target;
        public float SpeedScale;
        public IRocketLauncherSupply FlyObject { get; set; }
        public Vector3 DefaultDirection { get; set; }
        public Vector3 BeginAlignment { get; set; }
        public Vector3 EndAlignment { get; set; }
        public float AlignmentTime { get; set; }
        public bool Active { get; set; }

        public Vector3 rotationVelocity;

        public float distance;
        public float reductionOfVectorBefore;
        public bool isMadeOnce;

        void Update()
        {
            if (!Active)
                return;
            if (Target != null)
                distance = Vector3.Distance(gameObject.transform.position, Target.position);
            // On first coming within 200 units, RotationScale drops a hundredfold, for example
            // from 50 to 0.5. This shortens the SmoothDamp time in FixedUpdate so the rocket turns
            // onto the target faster; isMadeOnce stops the division from repeating.
            if (Target != null && distance<200 && !isMadeOnce)
            {
                isMadeOnce = true;
                RotationScale = RotationScale / 100;
            }
            Vector3 direction = Target == null ? DefaultDirection : (Target.position - FlyObject.Transform.position).normalized;

            FlyObject.FlyDirection = direction;
        }

        void FixedUpdate()
        {
            // Smooth time is RotationSpeed × RotationScale × fixedDeltaTime, and rotationVelocity
            // carries SmoothDamp state between steps. Neither this turn nor the move checks
            // Active.
            FlyObject.Transform.up = Vector3.SmoothDamp(FlyObject.Transform.up, FlyObject.FlyDirection, ref rotationVelocity, FlyObject.RotationSpeed * RotationScale * Time.fixedDeltaTime);
            FlyObject.Body.MovePosition(FlyObject.Body.position + FlyObject.Transform.up * FlyObject.Speed * SpeedScale * Time.fixedDeltaTime);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawRay(FlyObject.Body.position, (Target.position - FlyObject.Transform.position));
        }

    }
}
