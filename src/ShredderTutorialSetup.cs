/*
 * Prepares the shredder tutorial scene once the base tutorial setup has finished. It registers the
 * rock destroyer with ObjectSpawnObserver, hands out the starting items, spawns the configured
 * buildings and turns on the tutorial shortcuts in TutorialHelper. Items come from the first
 * equipment list: inventory and hotbar entries go straight into those containers, and every other
 * entry is matched by name against spawnBuildings and built at its spawn places, one per second.
 * Building the BigShredder also builds the kilopower source and links the two with a power cable.
 * In parallel, the rover, its tyl and the tipper are moved to their spawn points, and the rover is
 * charged, fitted with tools and coupled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvival.Building;
using Freeplay;
using Freeplay.Data;
using Evlemex.OccupyMars.Scripts.CableSystem;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.Trailer;

public class ShredderTutorialSetup : TutorialSetup
{
    /// <summary>
    /// Only element 0 is read (by SetBuildings), so the list needs at least one entry.
    /// </summary>
    [SerializeField]
    private List<FreeplayStartEquipment> equipmentsLists = new List<FreeplayStartEquipment>();
    /// <summary>
    /// Searched by name in SpawnBuilding; each entry supplies the Resources prefab name, the parent
    /// kind and the transforms to build at.
    /// </summary>
    [SerializeField]
    private List<TerrainBuilding> spawnBuildings = new List<TerrainBuilding>();
    /// <summary>
    /// Added to every spawn position in SpawnRoverAndTipper; the default lifts the vehicles 1 unit
    /// above their markers.
    /// </summary>
    [SerializeField]
    private Vector3 offset = new Vector3(0, 1, 0);
    [Space(10)]
    [SerializeField]
    private string kilopowerPrefabName;
    [SerializeField]
    private BaseRockDestroyer rockDestroyer;
    [SerializeField]
    private Transform kilopowerSpawnTransform;
    [SerializeField]
    private Transform roverSpawn, trailerSpawn, tipperSpawn;
    [SerializeField]
    private GameObject tipper;
    /// <summary>
    /// Copied into the static TutorialHelper.TimeToChange when the tutorial starts.
    /// </summary>
    [SerializeField]
    private float timeToChangeSemiTrailer;

    /// <summary>
    /// Passed to CopyRecipeInventory at start; nothing else in this class reads it.
    /// </summary>
    private List<string> recipeInventoryCopy = new List<string>();
    /// <summary>
    /// Seconds that SpawnConstruction waits after each building before it places the next one.
    /// </summary>
    private float waitAfterBuildTime = 1f;

    private GameObject shredderBuilding;


    /// <summary>
    /// Null until SpawnConstruction has built a BigShredder entry.
    /// </summary>
    public GameObject ShredderBuilding { get { return shredderBuilding; } }

    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();

        // Runs before SetBuildings, so the component is registered before the first buildings are
        // reported to ObjectSpawnObserver.
        InitializeRockDisposer();
        MonoSingleton<InventoryController>.Instance.CopyRecipeInventory(recipeInventoryCopy);
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        SetBuildings();

        // These flags are static and stay set until OnTutorialEnd clears them.
        TutorialHelper.SkipCraftTime = true;

        TutorialHelper.SpeedUpSemiTrailerChange = true;
        TutorialHelper.TimeToChange = timeToChangeSemiTrailer;

        // The coroutine runs up to its first wait before TuneRover is called. So the tipper is
        // already at its spawn point when TuneRover couples it, while the rover and tyl are only
        // moved about 0.8 s later.
        StartCoroutine(SpawnRoverAndTipper());
        TuneRover();
    }

    private void InitializeRockDisposer()
    {
        var rockDisposerAsRedisposableComponent = new RockDisposableComponent(rockDestroyer);
        rockDisposerAsRedisposableComponent.Initialize();
        ObjectSpawnObserver.AddComponent(rockDisposerAsRedisposableComponent);
    }

    /// <summary>
    /// Readies the rover: full battery, semi-trailer and tyl coupled, welder and hamer tools
    /// unlocked and active, and the tipper bucket filled. The RoverEnabler component is disabled at
    /// the end.
    /// </summary>
    private void TuneRover()
    {
        var rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;

        rover.batteryController.SetBatteryToMaximum(true);
        rover.CheckLowBatteryMessages();

        ConnectSemiTrailer(rover);

        // Starts isDuringUnload as true; UnloadTrailerStep later clears it and waits for it to
        // become true again.
        MonoSingleton<CrainManipulation>.Instance.RPC.isDuringUnload = true;

        // Only bits whose connectType is welder or hamer are unlocked and switched on; all other
        // bits are left as they are.
        var allChangeBits = RoverChangeBitController.Instance.GetComponentsInChildren<ChangeRoverBit>();
        foreach (var bit in allChangeBits)
        {
            if (bit.connectType == CrainEnd.welder)
            {
                bit.UnlockRoverTool(CrainEnd.welder);
                bit.Tool.active = true;
            }
            else if (bit.connectType == CrainEnd.hamer)
            {
                bit.UnlockRoverTool(CrainEnd.hamer);
                bit.Tool.active = true;
            }
        }

        // Attaches the rover's tyl as a trailer through the hitch module of the VehicleController
        // above the rover.
        rover.GetComponentInParent<VehicleController>().moduleManager.GetModule<TrailerHitchModule>().AttachTrailer(MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<VehicleController>());
        tipper.GetComponentInChildren<RoverBucket>().FillBucket();
        // The battery is set to maximum a second time, after coupling and filling, just before the
        // component is disabled.
        rover.batteryController.SetBatteryToMaximum(true);
        rover.enabled = false;
    }

    /// <summary>
    /// Clears the two shortcut flags; TimeToChange keeps its last value.
    /// </summary>
    public void OnTutorialEnd()
    {
        TutorialHelper.SkipCraftTime = false;

        TutorialHelper.SpeedUpSemiTrailerChange = false;
    }

    /// <summary>
    /// The tipper's SemiTrailerData attaches itself, as the Tipper type, to the Trailer on the
    /// rover's tyl.
    /// </summary>
    private void ConnectSemiTrailer(RoverEnabler rover)
    {
        var tylScript = rover.tyl.GetComponent<Trailer>();
        tipper.transform.GetComponent<SemiTrailerData>().AttachSemiTrailerFromLoad(tylScript, Trailer.SemiTruckType.Tipper);
    }


    /// <summary>
    /// The tipper is placed at once. After 0.2 s the camera blend starts. One frame plus 0.6 s
    /// later, tyl is turned to match the rover root's rotation. One frame after that, the rover is
    /// made kinematic and the root and tyl are placed at their spawns plus offset, all facing 180°
    /// yaw.
    /// </summary>
    private IEnumerator SpawnRoverAndTipper()
    {
        tipper.transform.position = tipperSpawn.transform.position + offset;
        tipper.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        yield return new WaitForSeconds(0.2f);
        CameraBlend.instance.Init(false, null, 2.21F);
        yield return null;

        yield return new WaitForSeconds(0.6f);
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.rotation = MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.transform.rotation;
        yield return null;
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.ChangeIsKinematic(true);
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.position = roverSpawn.position + offset;
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.transform.root.rotation = Quaternion.Euler(0f, 180f, 0f);
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.position = trailerSpawn.position + offset;
        MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
    }

    /// <summary>
    /// Inventory entries go to the main inventory and Hotbar entries to the hotbar container; any
    /// other place starts a building coroutine. The leftover count from TryAddItem is not used.
    /// </summary>
    private void SetBuildings()
    {
        List<EquipmentData> itemsData = equipmentsLists[0].GetAllEquipments();

        for (int i = 0; i < itemsData.Count; i++)
        {
            var item = itemsData[i];

            if (item.place == SpownPlace.Inventory)
            {
                int aleft;
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(item.databaseName, item.stack, out aleft);
            }
            else if (item.place == SpownPlace.Hotbar)
            {
                int aleft;
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(item.databaseName, item.stack, out aleft);
            }
            else
            {
                StartCoroutine(SpawnBuilding(item));
            }
        }
    }

    /// <summary>
    /// Stops at the first spawnBuildings entry whose name equals the item's databaseName, and
    /// builds it only if its parentBuilding is None; with no match nothing happens. The coroutine
    /// never waits, so its work is done in the frame it starts.
    /// </summary>
    private IEnumerator SpawnBuilding(EquipmentData item)
    {
        for (int i = 0; i < spawnBuildings.Count; i++)
        {
            if (spawnBuildings[i].name == item.databaseName)
            {
                if (spawnBuildings[i].parentBuilding == ParentBuilding.None)
                {
                    StartCoroutine(SpawnConstruction(i, item));
                }

                yield break;
            }
        }

        yield break;
    }

    /// <summary>
    /// Builds one copy per spawn place, up to the item's stack. With 3 spawn places and a stack of
    /// 2, places 0 and 1 get buildings 1 s apart and place 2 is skipped. Each copy is loaded from
    /// Resources under Buildings/ and reported to ObjectSpawnObserver.
    /// </summary>
    private IEnumerator SpawnConstruction(int index, EquipmentData item)
    {
        for (int j = 0; j < spawnBuildings[index].spawnPlace.Count; j++)
        {
            if (j < item.stack)
            {
                var spawnedBuilding = BuildingHelpers.buildObjectFromAnotherScript(Resources.Load("Buildings/" + spawnBuildings[index].prefabName) as GameObject, spawnBuildings[index].spawnPlace[j].position, spawnBuildings[index].spawnPlace[j].eulerAngles, true);
                ObjectSpawnObserver.OnObjectSpawned(spawnedBuilding.gameObject);

                // For the BigShredder, its reference is kept and a kilopower building is built at
                // kilopowerSpawnTransform. Then hub 0 of each building's "PowerHub (2)" is linked
                // by a power cable.
                if (item.databaseName == "BigShredder")
                {
                    shredderBuilding = spawnedBuilding.gameObject;

                    var sourceBuilding = BuildingHelpers.buildObjectFromAnotherScript(Resources.Load("Buildings/" + kilopowerPrefabName) as GameObject, kilopowerSpawnTransform.position, kilopowerSpawnTransform.eulerAngles, true);
                    ObjectSpawnObserver.OnObjectSpawned(sourceBuilding.gameObject);

                    var cableCreator = new CableConnectorCreator();
                    // The observer is subscribed only around createCable, so the cable from this
                    // call is reported and the creator holds no handler afterwards.
                    cableCreator.OnCableSpawned += ObjectSpawnObserver.OnObjectSpawned;
                    cableCreator.createCable(
                        SubstanceType.Power,
                        new CableConnectorCreator.ConnectedHubs(spawnedBuilding, "PowerHub (2)", 0),
                        new CableConnectorCreator.ConnectedHubs(sourceBuilding, "PowerHub (2)", 0),
                        new Vector3(0f, 0f, 0f),
                        new Vector3(0f, 0f, 0f),
                        Quaternion.identity);

                    cableCreator.OnCableSpawned -= ObjectSpawnObserver.OnObjectSpawned;
                }

                yield return new WaitForSeconds(waitAfterBuildTime);
            }
        }
    }
}
