using Evlemex.OccupyMars.DroneHelicopter.Batteries;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Engines
{
    /// <summary>
    /// Engine lifecycle: Init with owner and battery, On and Off, and a per-frame Update that runs
    /// one of the two visualisation hooks.
    /// </summary>
    public interface IEngine
    {
        public void Update();

        public void On();
        public void Off();

        public void OnVisualization();
        public void OnCustomVisualization();

        public void Init(GameObject owner, IBattery battery);
    }

}
