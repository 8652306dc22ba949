/*
 * Tutorial setup that builds the map tutorial's base. It registers a map-pin disposer with the
 * spawn observer and spawns the building rooms. It then fills the water tanks, configures the
 * warehouse oxygen and water, creates and connects the cables, powers the kilopower unit and
 * recalculates the warehouse sections. StartTutorial afterwards sets which tablet buttons are
 * available.
 */
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.Scripts.CableSystem;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class MapRadarTutorialSetup : TutorialSetup
{
    [SerializeField] private List<CableCreatorReferences> cableRefrences = new List<CableCreatorReferences>();
    [SerializeField] private List<BuildingRoomCreator> buildingRefrences = new List<BuildingRoomCreator>();
    [SerializeField] private BuildingPiece waterTanks;
    [SerializeField] private BuildingPiece warehause;
    [SerializeField] private BuildingPiece kilopower;
    public override void Setup()
    {
        base.Setup();

        // The disposer is initialized and registered with the observer before any buildings or
        // cables are created below.
        MapPinDisposableComponent mapPinDisposer = new MapPinDisposableComponent();
        mapPinDisposer.Initialize();
        ObjectSpawnObserver.AddComponent(mapPinDisposer);

        foreach (BuildingRoomCreator reference in buildingRefrences)
        {
            // The observer listens only while InitOnPlay runs, so only buildings spawned by that
            // call reach it. Unsubscribing afterwards keeps later spawns by the same creator out.
            reference.OnBuildingSpawned += ObjectSpawnObserver.OnObjectSpawned;
            reference.InitOnPlay();
            reference.OnBuildingSpawned -= ObjectSpawnObserver.OnObjectSpawned;
        }

        // The water tank store is set to its maximum, and currentStoreValueBeforeUpdate is set to
        // the same maximum so both values start full.
        waterTanks.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>().setSubstance(SubstanceType.Water);
        waterTanks.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>().setActualStore(waterTanks.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>().maxStoreValue);
        waterTanks.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>().currentStoreValueBeforeUpdate = waterTanks.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice>().maxStoreValue;

        // Warehouse oxygen starts at the first oxygen section's max store, and the oxygen and
        // water rates are set to 10 for both day and night.
        warehause.pieceParameters.oxygenDevice.setActualStore(warehause.GetBuilding().OxygenSections[0].getMaxStore());
        warehause.pieceParameters.oxygenDevice.SetValuePerHourNight(10);
        warehause.pieceParameters.oxygenDevice.SetValuePerHourDay(10);
        warehause.pieceParameters.waterDevice.SetValuePerHourNight(10);
        warehause.pieceParameters.waterDevice.SetValuePerHourDay(10);
        warehause.pieceParameters.oxygenDevice.currentStoreValueBeforeUpdate = warehause.pieceParameters.oxygenDevice.getActualStore();
        // The sections are recalculated here after the store changes, and again at the end once
        // cables and power are in place.
        warehause.GetBuilding().OxygenSections[0].Recalculate();
        warehause.GetBuilding().WaterSections[0].Recalculate();

        foreach (CableCreatorReferences reference in cableRefrences)
        {
            // Each cable gets the spawn observer injected before it is created and connected.
            reference.InjectTutorialDisposer(ObjectSpawnObserver);
            reference.CreateAndConnectCable();
        }

        kilopower.GetComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>().setSupply(true);

        warehause.GetBuilding().OxygenSections[0].Recalculate();
        warehause.GetBuilding().WaterSections[0].Recalculate();
    }

    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();
        // Runs after the base tutorial start; false is passed for inventory and map, and true for
        // tech tree, build and robot.
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.MAP, false);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.TECHTREE, true);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.BUILD, true);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.ROBOT, true);
    }
}
