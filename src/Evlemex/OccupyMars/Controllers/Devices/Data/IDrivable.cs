/*
 * Exposes two Vector2 joystick inputs and two integer button values for driving.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    public interface IDrivable
    {
        Vector2 RightJoy { get; }
        Vector2 LeftJoy { get; }
        int RightButton { get; }
        int LeftButton { get; }
    }
}
