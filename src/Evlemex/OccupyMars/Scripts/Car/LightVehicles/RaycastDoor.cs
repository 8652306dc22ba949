/*
 * Adds a check to door interaction. A closed door always returns true. An open door returns false
 * when any collider within radius carries a CCDrivenController.
 */
using Evlemex.OccupyMars.Scripts.Extensions;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UltimateSurvival.MultiplayerSystem;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Scripts.Car.LightVehicles
{
    public class RaycastDoor : DoorAdditionalComponent
    {
        [SerializeField] private float radius = 1f;

        public override bool OnInteract(Door door)
        {
            if (!door.IsOpen)
            {
                return true;
            }
            
            // No layer mask is passed, so colliders on all layers are counted, up to the shared
            // buffer's length.
            var count = Physics.OverlapSphereNonAlloc(transform.position, radius, GameControllerSecond.MemoryBuffer.OverlapCast);

            for (int i = 0; i < count; i++)
            {
                if (GameControllerSecond.MemoryBuffer.OverlapCast[i].TryGetComponent(out CCDrivenController ccController))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Nothing is done when the animation ends.
        /// </summary>
        public override void OnAnimationEnded(Door door)
        {
        }
    }
}
