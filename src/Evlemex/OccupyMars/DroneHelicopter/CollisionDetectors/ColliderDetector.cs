/*
 * Counts overlapping colliders through trigger callbacks instead of polling, and reports a
 * collision while the count is non-zero. Objects with the shared player-trigger name are skipped
 * on both enter and exit, which keeps the count balanced.
 */
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data;
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors
{
    [RequireComponent(typeof(Collider))]
    public class ColliderDetector : CollisionDetector
    {
        [SerializeField]
        private Collider triggerCollider;

        private int counter;

        public override bool CustomDetection
        {
            get => false;
        }

        public override bool InCollision
        {
            get => counter != 0;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.name == PLAYER_TRIGGER)
            {
                return;
            }

            counter++;
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.name == PLAYER_TRIGGER)
            {
                return;
            }

            counter--;
        }

        /// <summary>
        /// Left empty because the callbacks keep the count. With CustomDetection false, the
        /// controller never calls this method.
        /// </summary>
        public override void Detect()
        {

        }
    }
}
