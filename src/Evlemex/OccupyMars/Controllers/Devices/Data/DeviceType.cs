/*
 * Device kinds whose Description attributes give plural labels, with None labelled All.
 */
using System.ComponentModel;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    public enum DeviceType
    {
        [Description("All")]
        None,
        [Description("Rovers")]
        Rover,
        [Description("Drones")]
        Drone
    }
}
