/*
 * Extends rover save data with two toggle states, sonar radar and differential lock, which are
 * read from whether their panel buttons are active. One constructor builds from an older data
 * object by copying its positions and rotations.
 */
using UnityEngine;

public class RoverDataES2_V40 : RoverDataES2_V32
{
    public bool sonarRadarEnabled;
    public bool lockDiffEnabled;

    public RoverDataES2_V40()
    { 
    }

    /// <summary>
    /// The base copy constructor runs first, and then the four fields are assigned again from
    /// oldData. Neither flag is set here, so both stay false.
    /// </summary>
    public RoverDataES2_V40(RoverDataES2_V32 oldData) : base(oldData)
    {
        RoverCords = oldData.RoverCords;
        TrailerCords = oldData.TrailerCords;
        RoverRotation = oldData.RoverRotation;
        TrailerRotation = oldData.TrailerRotation;
    }

    public RoverDataES2_V40(Transform rover, bool driving, CrainManipulation CM, RoverPanelController RPC, RoverDirtController RDC, Evlemex.OccupyMars.Rover.VehicleReset roverReset, RoverData roverData) : base(rover, driving, CM, RPC, RDC, roverReset, roverData)
    {
        sonarRadarEnabled = RPC.sonarRadarButton.activeSelf;
        lockDiffEnabled = RPC.lockDifferential.activeSelf;
    }
    
}
