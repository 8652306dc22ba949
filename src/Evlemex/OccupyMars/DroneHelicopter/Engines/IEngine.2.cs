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

        void Init(GameObject owner, IBattery battery);

        void On();

        void Off();

        void OnVisualization();

        void OnCustomVisualization();
    }

    /// <summary>
    /// None is 0, so an unset Visualisation reads as None; reordering the members shifts their
    /// numbers.
    /// </summary>
    public enum VisualizationType
    { None, Yes, Custom }
}
