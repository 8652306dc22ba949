/*
 * Prepares the plant-growing tutorial scene after the base setup has run. It spawns the room
 * building while forwarding spawned objects to ObjectSpawnObserver, then creates and connects each
 * configured cable with that observer injected. It then disables the tablet's inventory button and
 * places the first equipment list's items into the inventory or hotbar.
 */
using Freeplay.Data;
using Evlemex.OccupyMars.BuildingRoomSystem.Tools;
using Evlemex.OccupyMars.ElecSubsSystem;
using UltimateSurvival;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlantsGrowingTutorialSetup : TutorialSetup
{
    [SerializeField] private BuildingRoomCreator                   buildingRoomCreator;
    [SerializeField] private List<CableCreatorReferences> cableCreatorReferences = new List<CableCreatorReferences>();
    [SerializeField] private List<FreeplayStartEquipment>          equipmentsLists    = new List<FreeplayStartEquipment>();
    public override IEnumerator StartTutorial() {

        yield return base.StartTutorial();

        // The handler is attached only around InitOnPlay, so only buildings spawned during that
        // call reach the observer.
        buildingRoomCreator.OnBuildingSpawned += ObjectSpawnObserver.OnObjectSpawned;
        buildingRoomCreator.InitOnPlay();
        buildingRoomCreator.OnBuildingSpawned -= ObjectSpawnObserver.OnObjectSpawned;

        foreach (var cableCreatorReference in cableCreatorReferences)
        {
            cableCreatorReference.InjectTutorialDisposer(ObjectSpawnObserver);
            cableCreatorReference.CreateAndConnectCable();
        }
        
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        
        SetBuildings();
    }

    void SetBuildings()
    {
        // Only the first equipment list is read.
        var mainEquipments = equipmentsLists[0].GetAllEquipments();
        for (int i = 0; i < mainEquipments.Count; i++)
        {
            var equipment = mainEquipments[i];
            // Items with any other placement are skipped, and the counts TryAddItem reports are
            // discarded.
            if (equipment.place == SpownPlace.Inventory)
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(equipment.databaseName, equipment.stack, out int a);
            else if (equipment.place == SpownPlace.Hotbar)
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(equipment.databaseName, equipment.stack, out int b);
        }
    }
}
