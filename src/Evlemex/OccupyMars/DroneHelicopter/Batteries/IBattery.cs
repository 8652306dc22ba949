using UnityEngine;

#nullable enable
namespace Evlemex.OccupyMars.DroneHelicopter.Batteries
{
    /// <summary>
    /// Charge store shared by the engines. Consume returns false when a draw is refused, and
    /// Percentage 0 means empty.
    /// </summary>
    public interface IBattery
    {
        public float Percentage { get; }
        public float Amount { get; }

        public bool IsRechargeable { get; }
        public bool IsConsumable { get; }

        public void Charge(float amount);
        public bool Consume(float amount);
    }
}
