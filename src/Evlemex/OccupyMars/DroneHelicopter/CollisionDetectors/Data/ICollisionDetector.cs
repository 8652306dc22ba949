using Evlemex.OccupyMars.DroneHelicopter.Additionals;


using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data
{
    /// <summary>
    /// Contract for an obstacle detector: collision state, per-axis dampening direction and a
    /// time-based strength.
    /// </summary>
    public interface ICollisionDetector
    {
        public bool CustomDetection { get; }
        public bool InCollision { get; }

        public Vector3 Direction { get; }
        public TimedValue Value { get; }
    }
}
