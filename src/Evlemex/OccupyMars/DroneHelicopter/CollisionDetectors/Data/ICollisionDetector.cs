/*
 * Detector contract: detection mode, collision state, affected direction, activation and a polling
 * hook, built on an interface exposing only a TimedValue.
 */
using Evlemex.OccupyMars.DroneHelicopter.Additionals;


using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data
{
    public interface ICollisionDetector : ITimedValue
    {
        public bool CustomDetection { get; }
        public bool InCollision { get; }

        public Vector3 Direction { get; }
        public TimedValue Value { get; }

        void Enable();

        void Disable();

        void Detect();
    }

    public interface ITimedValue
    {
        TimedValue Value { get; }
    }
}
