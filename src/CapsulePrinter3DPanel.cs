/*
 * Ties a printer panel to a capsule's power device and keys its saved queue to the capsule's
 * building piece. Awake registers a fixed power draw on the device and takes the BuildingPiece
 * found on the device's object, and OnDestroy removes that same draw along with any listener. The
 * panel reads its power state from the device, and subscribeEvent makes energyChange run whenever
 * the device's gained value changes.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.Electricity;
using UnityEngine;
using UnityEngine.Events;


public class CapsulePrinter3DPanel : Printer3DPanel
{
    [SerializeField]
    private BuildingPiece buildingPiece;
    [SerializeField]
    private SinglePowerDevice capsulePowerDevice;
    [SerializeField]
    protected float powerNeeded = 0;
    protected bool updateEventSubscribed = false;
    public const string SAVE_IDENTIFIER = "CapsulePrinter";

    protected override string ID
    {
        get
        {
            // Without a building piece the ID is empty, so save and the V21/V23 loaders use the
            // same key as LoadV20, which has no suffix.
            if (!buildingPiece) return "";
            return buildingPiece.ID.ToString();
        }
    }


    public override void save()
    {
        // The CapsulePanel tag keeps capsule saves apart from the base panel's PrinterPanel
        // entries.
        ES2.Save(new Printer3DES2_V23(this), "BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER + "" + ID);
    }

    protected override void LoadV20()
    {
        // Oldest format: the key carries no building ID.
        if (!ES2.Exists("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER))
            return;
        Printer3DES2 fromES2 = ES2.Load<Printer3DES2>("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER);
        LoadPrintingQueue(fromES2);

    }
    protected override void LoadV21()
    {
        if (!ES2.Exists("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER + "" + ID))
            return;
        Printer3DES2 fromES2 = ES2.Load<Printer3DES2>("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER + "" + ID);
        LoadPrintingQueue(fromES2);
    }
    protected override void LoadV23()
    {
        if (!ES2.Exists("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER + "" + ID))
            return;
        Printer3DES2_V23 fromES2 = ES2.Load<Printer3DES2_V23>("BuildingSpecificData?tag=CapsulePanel" + SAVE_IDENTIFIER + "" + ID);
        LoadPrintingQueueV23(fromES2);
    }

    public override void Awake()
    {

        // This check runs before base.Awake, which sets awaked, so the power draw is added only on
        // the first call.
        if (awaked)
            return;
        base.Awake();
        capsulePowerDevice.AddPowerUsedByDevice(powerNeeded, powerNeeded);
        // buildingPiece is overwritten with the one on the power device's object.
        buildingPiece = capsulePowerDevice.GetComponent<BuildingPiece>();

    }

    public override bool HasPower()
    {
        return capsulePowerDevice.isEnoughValue();
    }

    protected override float GetPowerValueGained()
    {
        return capsulePowerDevice.getValueGained();
    }

    protected override float GetPowerValueNeeded()
    {
        return capsulePowerDevice.GetValuePerHourNow();
    }
    public virtual void subscribeEvent()
    {
        if (!updateEventSubscribed)
        {
            updateEventSubscribed = true;
            // Runs once right away so the error panel and input lock match the current power
            // before any change event arrives.
            energyChange();
            capsulePowerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
        }
    }

    public virtual void unSubscribeEvent()
    {
        if (updateEventSubscribed)
        {
            updateEventSubscribed = false;
            capsulePowerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        unSubscribeEvent();
        capsulePowerDevice.RemovePowerUsedByDevice(powerNeeded, powerNeeded);
    }
}
