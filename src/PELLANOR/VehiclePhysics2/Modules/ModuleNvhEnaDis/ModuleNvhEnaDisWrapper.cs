using UnityEngine;

namespace PELLANOR.VehiclePhysics2.Modules.ModuleNvhEnaDis
{
    /// <summary>
    /// VehicleModule wrapper that enables you to access individual VehicleModules in Unity inspector.
    /// </summary>
    [System.Serializable]
    public class ModuleNvhEnaDisWrapper : ModuleWrapper
    {
        /// <summary>
        /// Serialized instance that the inspector edits.
        /// </summary>
        public ModuleNvhEnaDis module = new ModuleNvhEnaDis();


        public override VehicleModule GetModule()
        {
            return module;
        }

        public override void SetModule(VehicleModule module)
        {
            // Passing any other module type leaves this field null.
            this.module = module as ModuleNvhEnaDis;
        }
    }
}
