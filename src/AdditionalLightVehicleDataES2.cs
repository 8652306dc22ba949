/*
 * Builds a saveable snapshot of a VehicleReset's stored vehicle and trailer positions and
 * rotations. Positions pass through StandardCords.GetRelativePosition one element at a time, while
 * the rotation arrays are taken over unchanged. The empty constructor leaves every array null.
 */
using Evlemex.OccupyMars.Rover;
using UnityEngine;

public class AdditionalLightVehicleDataES2
{
    public Vector3[] VehicleCords;
    public Vector3[] TrailerCords;
    public Quaternion[] VehicleRotation;
    public Quaternion[] TrailerRotation;

    public AdditionalLightVehicleDataES2()
    {
    }

    public AdditionalLightVehicleDataES2(VehicleReset vehicleReset)
    {
        VehicleCords = new Vector3[vehicleReset.VehicleCords.Length];
        TrailerCords = new Vector3[vehicleReset.TrailerCords.Length];
        
        // Each array is sized from its source first, so the output keeps the same length and
        // order.
        for (int i = 0; i < vehicleReset.VehicleCords.Length; i++)
        {
            VehicleCords[i] = StandardCords.GetRelativePosition(vehicleReset.VehicleCords[i]);
        }
        
        for (int i = 0; i < vehicleReset.TrailerCords.Length; i++)
        {
            TrailerCords[i] = StandardCords.GetRelativePosition(vehicleReset.TrailerCords[i]);
        }

        VehicleRotation = vehicleReset.VehicleRotation;
        TrailerRotation = vehicleReset.TrailerRotation;
    }
}
