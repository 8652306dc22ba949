/*
 * The vehicle side of carrying a SpottyAI robot: the robot reference, an in-vehicle flag, the
 * door, and queries for transform, position and motion.
 */
using Evlemex.OccupyMars;
using UltimateSurvival.Building;
using UnityEngine;

public interface IVehicleEnablerSpottySupport
{
    bool IsRobotIn { get; set; }
    SpottyAI Spotty { get; set; }

    Door RoverDoor { get; }
    Transform GetVehicleTransformForSpotty();
    Vector3 GetSpottyInVehiclePosition();
    bool IsVehicleMoving();
}
