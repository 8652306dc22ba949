/*
 * Abstract base for components that report overlap with other vehicles.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.Car
{
    public abstract class VehicleScanner : MonoBehaviour
    {
        public abstract bool DoesOverlapOtherVehicles();
    }
}
