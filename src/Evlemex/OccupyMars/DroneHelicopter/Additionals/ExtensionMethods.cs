/*
 * Chooses, for each axis, whichever of two equivalent Euler angles lies nearer a reference angle,
 * so an accumulated rotation stays continuous.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Additionals
{

    public static class ExtensionMethods
    {
        /// <summary>
        /// Возвращает "ближайшие" углы.
        /// </summary>
        public static Vector3 GetClosestAngles(this Vector3 baseRotation, Vector3 rotation)
        {
            // Only the −360 alternative is tried. Example: base x = -10 and rotation x = 350 gives
            // a second angle of -10, which is nearer, so -10 is returned. On a tie the second
            // angle wins.
            Vector3 secondAngles = new(rotation.x - 360, rotation.y - 360, rotation.z - 360);

            return new()
            {
                x = (Mathf.Abs(baseRotation.x - rotation.x) < Mathf.Abs(baseRotation.x - secondAngles.x)) ? rotation.x : secondAngles.x,
                y = (Mathf.Abs(baseRotation.y - rotation.y) < Mathf.Abs(baseRotation.y - secondAngles.y)) ? rotation.y : secondAngles.y,
                z = (Mathf.Abs(baseRotation.z - rotation.z) < Mathf.Abs(baseRotation.z - secondAngles.z)) ? rotation.z : secondAngles.z
            };
        }
    }
}
