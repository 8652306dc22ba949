// Stand-in for the bought vehicle-physics kit's PELLANOR.VehiclePhysics2.Modules (VehicleModule, ModuleWrapper, ModuleManager, ModuleCategory): the manager gathers the modules of the vehicle's wrapper components, finds them by type and runs their Update/FixedUpdate.
using System.Collections.Generic;

namespace PELLANOR.VehiclePhysics2.Modules
{
    public enum ModuleCategory { Other, Control, Trailer, EnaDis }

    [System.Serializable]
    public abstract class VehicleModule
    {
        public bool isEnabled = true;

        protected VehicleController vehicleController;

        public VehicleController VehicleController => vehicleController;

        /// <summary>A module runs while it is enabled and its vehicle is awake.</summary>
        public bool Active => isEnabled && vehicleController != null && vehicleController.IsAwake;

        public void SetVehicleController(VehicleController vc) { vehicleController = vc; }

        public virtual void Initialize() { }
        public virtual void Update() { }
        public virtual void FixedUpdate() { }
        public virtual ModuleCategory GetModuleCategory() => ModuleCategory.Other;
    }

    public abstract class ModuleWrapper : UnityEngine.MonoBehaviour
    {
        public abstract VehicleModule GetModule();
        public abstract void SetModule(VehicleModule module);
    }

    [System.Serializable]
    public class ModuleManager
    {
        public List<VehicleModule> modules = new List<VehicleModule>();

        private VehicleController owner;

        /// <summary>Gathers the modules of the ModuleWrapper components on the vehicle and its children and initializes them.</summary>
        public void Initialize(VehicleController vc)
        {
            Gather(vc);
            foreach (VehicleModule module in modules)
                module.Initialize();
        }

        /// <summary>Finds a module by type; one not yet known is looked for again among the vehicle's wrappers.</summary>
        public T GetModule<T>() where T : VehicleModule
        {
            T found = Find<T>();
            if (found == null && owner != null)
            {
                Gather(owner);
                found = Find<T>();
            }
            return found;
        }

        public void Update()
        {
            foreach (VehicleModule module in modules) module.Update();
        }

        public void FixedUpdate()
        {
            foreach (VehicleModule module in modules) module.FixedUpdate();
        }

        internal void SetOwner(VehicleController vc) { Gather(vc); }

        private T Find<T>() where T : VehicleModule
        {
            foreach (VehicleModule module in modules)
                if (module is T found) return found;
            return null;
        }

        private void Gather(VehicleController vc)
        {
            owner = vc;
            foreach (ModuleWrapper wrapper in vc.GetComponentsInChildren<ModuleWrapper>(true))
            {
                VehicleModule module = wrapper.GetModule();
                if (module != null && !modules.Contains(module)) modules.Add(module);
            }
            foreach (VehicleModule module in modules)
                module.SetVehicleController(vc);
        }
    }
}

namespace PELLANOR.VehiclePhysics2.Modules.SpeedLimiter
{
    /// <summary>Cuts the throttle while the vehicle is faster than speedLimit (m/s, as VehicleController.Speed).</summary>
    [System.Serializable]
    public class SpeedLimiterModule : VehicleModule
    {
        public float speedLimit = float.MaxValue;

        public override void FixedUpdate()
        {
            if (Active && vehicleController.Speed > speedLimit)
                vehicleController.input.Throttle = 0f;
        }

        public override ModuleCategory GetModuleCategory() => ModuleCategory.Control;
    }

    public class SpeedLimiterModuleWrapper : ModuleWrapper
    {
        public SpeedLimiterModule module = new SpeedLimiterModule();

        public override VehicleModule GetModule() => module;
        public override void SetModule(VehicleModule module) { this.module = module as SpeedLimiterModule; }
    }
}

namespace PELLANOR.VehiclePhysics2.Modules.Trailer
{
    /// <summary>The towing vehicle's hitch: attaching links it with the trailer vehicle's TrailerModule.</summary>
    [System.Serializable]
    public class TrailerHitchModule : VehicleModule
    {
        public TrailerModule attachedTrailerModule;

        public void AttachTrailer(VehicleController trailer)
        {
            if (trailer == null) return;
            TrailerModule trailerModule = trailer.moduleManager.GetModule<TrailerModule>();
            if (trailerModule == null) return;
            attachedTrailerModule = trailerModule;
            trailerModule.attachedHitch = this;
            trailer.Wake();
        }

        public override ModuleCategory GetModuleCategory() => ModuleCategory.Trailer;
    }

    /// <summary>The trailer vehicle's side of the link.</summary>
    [System.Serializable]
    public class TrailerModule : VehicleModule
    {
        public TrailerHitchModule attachedHitch;

        public bool Attached => attachedHitch != null;

        public override ModuleCategory GetModuleCategory() => ModuleCategory.Trailer;
    }

    public class TrailerHitchModuleWrapper : ModuleWrapper
    {
        public TrailerHitchModule module = new TrailerHitchModule();

        public override VehicleModule GetModule() => module;
        public override void SetModule(VehicleModule module) { this.module = module as TrailerHitchModule; }
    }

    public class TrailerModuleWrapper : ModuleWrapper
    {
        public TrailerModule module = new TrailerModule();

        public override VehicleModule GetModule() => module;
        public override void SetModule(VehicleModule module) { this.module = module as TrailerModule; }
    }
}

namespace PELLANOR.VehiclePhysics2.Modules.MotorcycleModule
{
    /// <summary>Answers wheelie, stoppie and grounded from the two wheels' grounded state (front first, rear second).</summary>
    [System.Serializable]
    public class MotorcycleModule : VehicleModule
    {
        public bool SuspensionAnimationEnabled { get; set; } = true;

        public bool IsGrounded => vehicleController != null && vehicleController.IsGrounded();
        public bool IsWheelie => WheelGrounded(1) && !WheelGrounded(0);
        public bool IsStoppie => WheelGrounded(0) && !WheelGrounded(1);

        private bool WheelGrounded(int index)
        {
            return vehicleController != null && vehicleController.Wheels.Count > index && vehicleController.Wheels[index].IsGrounded;
        }

        public override ModuleCategory GetModuleCategory() => ModuleCategory.Control;
    }

    public class MotorcycleModuleWrapper : ModuleWrapper
    {
        public MotorcycleModule module = new MotorcycleModule();

        public override VehicleModule GetModule() => module;
        public override void SetModule(VehicleModule module) { this.module = module as MotorcycleModule; }
    }
}
