/*
 * Tests a box around this vehicle for other light vehicles. A hit counts only if it carries a
 * LightVehicleEnabler, is not this vehicle's own enabler, and is not one of the vehicles in the
 * attachment holder.
 */
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Systems;
using UltimateSurvval;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.Scripts.Car
{
    public class LightVehicleScanner : VehicleScanner
    {
        [SerializeField] protected LayerMask layerMask;
        [SerializeField] private LightVehicleAttachmentHolder attachmentHolder;
        [SerializeField] private LightVehicleEnabler unitVitals;
        [SerializeField] private Vector3 offset;
        [SerializeField] private Vector3 size;

        public override bool DoesOverlapOtherVehicles()
        {
            // Builds the same rotation the transform already has, from its Euler angles.
            Quaternion boxRotation = Quaternion.Euler(transform.eulerAngles);
            
            // The offset is added in world space, so it does not turn with the vehicle. size / 2
            // gives half extents, and the count is capped by the shared buffer's length.
            var count = Physics.OverlapBoxNonAlloc(transform.position + offset, size / 2, GameControllerSecond.MemoryBuffer.OverlapCast, boxRotation, layerMask);
            
            var result = false;
            for (int i = 0; i < count; i++)
            {
                GameControllerSecond.MemoryBuffer.OverlapCast[i].TryGetComponent(out LightVehicleEnabler enabler);
                
                // unitFound is true when the hit has no LightVehicleEnabler; such hits and this
                // vehicle's own enabler are skipped.
                var unitFound = enabler == null;
                var unitIsThis = enabler == unitVitals;

                if (unitFound || unitIsThis) continue;
                    
                // result becomes true when no attached reference matches the hit
                // vehicle. With no attachments, any other vehicle counts.
                var isAttached = false;
                // Keeps looping after a match. Example: with trailer A attached, a hit on A leaves
                // result unchanged, while a hit on B sets it true.
                foreach (var attachedVehicle in attachmentHolder.AttachedVehiclesReferenesHolders)
                {
                    if (attachedVehicle.GetReference<LightVehicleEnabler>() == enabler)
                    {
                        isAttached = true;
                    }
                }

                if (!isAttached)
                {
                    result = true;
                }

                if (attachmentHolder.AttachedVehiclesReferenesHolders.Count == 0)
                {
                    result = true;
                }
            }
            
            // result is never reset inside the loop, so once one qualifying hit sets it, the
            // answer is true.
            return result;
        }
    }
}
