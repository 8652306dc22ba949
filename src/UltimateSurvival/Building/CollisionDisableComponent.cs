/*
 * Lets a player pass through a door while it moves. Interacting turns the door's collider into a
 * trigger. After the animation ends it becomes solid again, unless a CCDrivenController is still
 * inside, in which case that happens when it leaves the trigger.
 */
using UnityEngine;

namespace UltimateSurvival.Building
{
    public class CollisionDisableComponent : DoorAdditionalComponent
    {
        private bool playerInCollider = false;

        /// <summary>
        /// Set by OnInteract; both collider helpers read it, so OnInteract must run before them.
        /// </summary>
        private Door door;

        public override bool OnInteract(Door door)
        {
            this.door = door;
            EnableCollider(true);

            return true;
        }

        public override void OnAnimationEnded(Door door)
        {
            if (playerInCollider)
                return;

            DisableCollider();
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.TryGetComponent(out CCDrivenController player))
            {
                playerInCollider = true;
            }
        }

        public void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out CCDrivenController player))
            {
                DisableCollider();

                playerInCollider = false;
            }
        }

        private void DisableCollider()
        {
            door.Collider.isTrigger = false;

            if (door.Collider is MeshCollider collider)
            {
                collider.convex = false;
            }
        }

        private void EnableCollider(bool enabled)
        {
            // Unity only lets a MeshCollider act as a trigger when convex, so convexity is
            // switched along with isTrigger.
            if (door.Collider is MeshCollider collider)
            {
                collider.convex = enabled;
            }

            door.Collider.isTrigger = enabled;
        }
    }
}
