/*
 * Contract for a charge store: it reports its fill ratio and amount, toggles charging and
 * draining, adds charge, and attempts withdrawals.
 */
using UnityEngine;

#nullable enable
namespace Evlemex.OccupyMars.DroneHelicopter.Batteries
{
    public interface IBattery
    {
        public float Percentage { get; }
        public float Amount { get; }

        public bool IsRechargeable { get; set; }
        public bool IsConsumable { get; set; }

        public void Charge(float amount);
        public bool Consume(float amount);
    }
}
