using Evlemex.OccupyMars.DroneHelicopter.Additionals;
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data
{
    public interface ICollisionDetector : ITimedValue
    {
        bool CustomDetection { get; }

        Vector3 Direction { get; }

        bool InCollision { get; }

        void Enable();

        void Disable();

        void Detect();
    }

    /// <summary>
    /// ICollisionDetector inherits this, so every detector also exposes a TimedValue.
    /// </summary>
    public interface ITimedValue
    {
        TimedValue Value { get; }
    }
}
