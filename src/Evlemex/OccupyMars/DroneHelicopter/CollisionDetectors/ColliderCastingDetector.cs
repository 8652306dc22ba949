/*
 * Polls for overlap itself. Each Detect call tests a sphere of the configured radius at the
 * object's position against the mask, ignoring triggers. The result is kept for InCollision until
 * the next call.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors
{
    public class ColliderCastingDetector : CollisionDetector
    {
        [SerializeField]
        private float radius;
        [SerializeField]
        private LayerMask collisionMask;

        private Transform ownTransform;
        private bool inCollision;

        public override bool CustomDetection
        {
            // True makes the controller call Detect on each tick. Without those calls, inCollision
            // keeps its last value.
            get => true;
        }

        public override bool InCollision
        {
            get => inCollision;
        }

        protected Transform OwnTransform
        {
            get
            {
                if (ownTransform != null)
                {
                    return ownTransform;
                }

                return ownTransform = transform;
            }
        }

        public override void Detect()
        {
            inCollision = Physics.CheckSphere(OwnTransform.position, radius, collisionMask, QueryTriggerInteraction.Ignore);
        }
    }
}
