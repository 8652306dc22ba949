/*
 * Engine contract: a battery-backed power source with on/off state, a requested potential, power
 * readings and two visual hooks.
 */
using Evlemex.OccupyMars.DroneHelicopter.Batteries;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Engines
{
    public interface IEngine
    {
        VisualizationType Visualisation { get; set; }

        float CustomParameter { get; set; }

        float PowerPotential { get; set; }

        float AbsolutePower { get; }

        float PowerOutput { get; }

        bool Enabled { get; }

        public void Update();

        public void On();
        public void Off();

        public void OnVisualization();
        public void OnCustomVisualization();

        public void Init(GameObject owner, IBattery battery);
    }

    /// <summary>
    /// None runs no hook, Yes runs the power-driven one, and Custom runs the one driven by
    /// CustomParameter.
    /// </summary>
    public enum VisualizationType
    { None, Yes, Custom }

}
