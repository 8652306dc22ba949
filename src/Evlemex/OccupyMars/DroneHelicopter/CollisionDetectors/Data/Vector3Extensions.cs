/*
 * Computes the per-axis product used to scale each axis separately. Example: (2,3,4) times
 * (1,0,-1) gives (2,0,-4).
 */
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data
{
    public static class Vector3Extensions
    {
        public static Vector3 Multiply(this Vector3 vector, Vector3 otherVector)
        {
            return new()
            {
                x = vector.x * otherVector.x,
                y = vector.y * otherVector.y,
                z = vector.z * otherVector.z
            };
        }
    }
}
