// Stand-in for the bought vehicle-physics kit's PELLANOR.VehiclePhysics2.Powertrain: engine, differentials and wheels hold their settings as set; nothing turns.
using System.Collections.Generic;
using PELLANOR.WheelController3D;

namespace PELLANOR.VehiclePhysics2.Powertrain
{
    [System.Serializable]
    public class Powertrain
    {
        public EngineComponent engine = new EngineComponent();
        public List<DifferentialComponent> differentials = new List<DifferentialComponent>();
        public List<WheelComponent> wheels = new List<WheelComponent>();
    }

    [System.Serializable]
    public class EngineComponent
    {
        /// <summary>Maximum power in kW.</summary>
        public float maxPower;
    }

    [System.Serializable]
    public class DifferentialComponent
    {
        public enum Type { Open, Locked, ViscousLSD }

        public Type differentialType = Type.Open;
    }

    [System.Serializable]
    public class WheelComponent
    {
        public WheelController wheelController;

        public bool IsGrounded => wheelController != null && wheelController.isGrounded;
    }
}
