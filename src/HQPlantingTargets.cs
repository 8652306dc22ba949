/*
 * Moves MultiTarget targets 1 to 3 onto an incubator slot, a hydroponic seeding slot and a given
 * panel, and advances the target step when asked.
 */
using UnityEngine;
using Evlemex.QuestSystem;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.DeviceManagment.Devices;
using Evlemex.OccupyMars.Phases.Behaviors;
using Evlemex.OccupyMars.HQ.Facility;
using Evlemex.OccupyMars.PlantSystem;

public class HQPlantingTargets : MultiTarget
{
    public void SetIncubator(Transform incubator)
    {
        Transform incSlot = incubator.GetComponentInChildren<Incubator>().transform;
        GetTransformByID(1).position = incSlot.position;
    }

    public void SetHydroponic(Transform hydroponic)
    {
        // The seeding slot is the first child three levels down, so the hydroponic hierarchy must
        // keep that shape.
        Transform seedingSlot = hydroponic.GetChild(0).GetChild(0).GetChild(0);
        GetTransformByID(2).position = seedingSlot.position;
    }

    public void SetPanelTarget(Transform t)
    {
        GetTransformByID(3).position = t.position;
    }

    public void SetNext()
    {
        NextStep();
    }
}
