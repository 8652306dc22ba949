/*
 * Oxygen and power upgrades for a vehicle. Each upgrade has an int value, a parent transform and a
 * DragBuilderStatic upgrade. Each also has add and remove calls keyed by a socket index, which
 * receive the drag builder part and its builder.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;

public interface IVehicleExtensions
{
    /// <summary>
    /// Only the oxygen side also links a SingleWaterDevice, and that device can be reassigned.
    /// </summary>
    SingleWaterDevice OxygenDevice { get; set; }
    int OxygenExtension { get; set; }
    int PowerExtension { get; set; }
    Transform OxygenExtensionParent { get; set; }
    Transform PowerExtensionParent { get; set; }
    DragBuilderStatic OxygenUpgrade
    {
        get;
    }
    DragBuilderStatic PowerUpgrade
    {
        get;
    }

    void AddOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB);
    void RemoveOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB);
    void AddPowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB);
    void RemovePowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB);
}
