/*
 * Finds a GenericVitals for this object. A component assigned in the inspector takes priority.
 * Otherwise the search walks from this transform up through each parent and returns the first
 * GenericVitals it finds.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Rover
{
    internal sealed class RoverDrivingColliderVitalsSearchSource : MonoBehaviour
    {
        [SerializeField] private GenericVitals declaredVitals;

        public bool TrySearchForVitals(out GenericVitals vitals)
        {
            if (declaredVitals)
            {
                vitals = declaredVitals;
                return true;
            }
            
            vitals = null;
            
            var root = transform;
            // The loop stops at the first match or when the parent of the root is null. On
            // failure, vitals stays null.
            while (!vitals && root)
            {
                if(root.TryGetComponent(out vitals))
                    return true;
                
                root = root.parent;
            }
            
            return false;
        }
    }
}
