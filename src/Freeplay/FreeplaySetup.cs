/*
 * Sets up a freeplay session in the game scene. Start either begins a new game, saving the chosen
 * start conditions and handing out starting equipment, or loads one, restoring the saved
 * conditions and re-enabling terrain pickups. SetupFreeplay waits for the MapMagic terrain to
 * finish generating, snaps scene objects and the player to it, and then, for new games, attaches
 * the tipper to a trailer. For new games the start-button event runs ChangePosition, a timed
 * sequence of camera blend and vehicle spawns. Start conditions live in static
 * FreeplayStartConditions fields shared with the menu window, and they are persisted as one
 * ordered int list under a single ES2 key.
 */
using Freeplay.Data;
using Evlemex;
using Evlemex.OccupyMars.PlantSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Serialization;

namespace Freeplay
{
    /// <summary>
    /// Group of pre-placed pickup objects for one item; name is compared with
    /// EquipmentData.databaseName to decide which group to activate.
    /// </summary>
    [Serializable]
    internal class TerrainItems
    {
        public string name;
        public List<Transform> pickupPrefabs = new List<Transform>();
    }

    /// <summary>
    /// A building to place. Its prefab is loaded from Resources/Buildings/prefabName and built at
    /// each spawnPlace transform, or attached to an HQ or greenhouse socket picked by
    /// parentBuilding and the socket enum.
    /// </summary>
    [Serializable]
    internal class TerrainBuilding
    {
        public string name;
        public string prefabName;
        public ParentBuilding parentBuilding;
        public SocketsHQ socketHQ;
        public SocketsGreenhouse SocketGreenhouse;

        /// <summary>
        /// Lets Unity read data serialized under the name spownPlace into this field.
        /// </summary>
        [FormerlySerializedAs("spownPlace")]
        public List<Transform> spawnPlace = new List<Transform>();
    }

    public class FreeplaySetup : MonoSingleton<FreeplaySetup>
    {
        /// <summary>
        /// Indexed by FreeplayStartConditions.STARTING_EQUIPMENT, the same index the conditions
        /// window stores from its own list, so the two orders need to correspond.
        /// </summary>
        [SerializeField]
        private List<FreeplayStartEquipment> equipmentsLists = new List<FreeplayStartEquipment>();

        [SerializeField]
        private List<TerrainItems> pickupItems = new List<TerrainItems>();

        [SerializeField]
        private List<TerrainBuilding> spawnBuildings = new List<TerrainBuilding>();

        [SerializeField]
        private List<FreeplayTerrainSnapper> freeplayTerrainSnapper = new List<FreeplayTerrainSnapper>();

        private PlayerEventHandler player;

        [SerializeField]
        private Transform playerSpawn;

        [SerializeField]
        private Transform roverSpawn;

        [SerializeField]
        private Transform trailerSpawn;

        [SerializeField]
        private Transform tipperSpawn;

        [SerializeField]
        private GameObject tipper;

        [SerializeField]
        private Transform CrusherPos;

        [SerializeField]
        private Transform TransformatorPos;

        [SerializeField]
        private Transform SolarPanelPos;

        [SerializeField]
        private Transform BatteryPos;

        private BuildingPiece hqBuilding;
        private BuildingPiece greenhouseBuilding;
        /// <summary>
        /// socketHQ enum values are cast to int and used as indexes into this list, so its order
        /// matters; index 2 is the socket used for the HQ airlock.
        /// </summary>
        private List<string> socketsHQNames = new List<string>
        {
            "socket y (1)",
            "socket y (2)",
            "socket y (3)",
            "socket y (4)",

            "SocketLow45_1",
            "SocketLow45_2",
            "SocketLow45_3",
            "SocketLow45_4",

            "SocketUp",
            "SocketUp1",
            "SocketUp2Window",
            "SocketUp3",

            "SocketUp45_1NearWindow",
            "SocketUp45_2",
            "SocketUp45_3",
            "SocketUp45_4NearWindow",
        };
        /// <summary>
        /// Indexed by the SocketGreenhouse enum cast to int; index 0 is the greenhouse airlock
        /// socket.
        /// </summary>
        private List<string> socketsGreenhouseNames = new List<string>
        {
            "socket x (4)",
            "socket x (5)",
            "Socket_M_1",
            "Socket_M_2",
            "Socket_M_3",
            "Socket_SeedMachine",
            "Socket_SamplingMachine",
            "Socket_L_1",
            "Socket_L_2",
            "Socket_L_3",
            "Socket_Fetrelizer",
        };

        /// <summary>
        /// Seconds waited after each build step before the next one.
        /// </summary>
        private float waitAfterBuildTime = 1f;
        private SingleTerrainType freeplayTerrainType;

        public void SetFreeplayTerrainType(SingleTerrainType freeplayTerrainType)
        {
            this.freeplayTerrainType = freeplayTerrainType;
        }
        /// <summary>
        /// player must be assigned here because ChangePosition and SetupFreeplayEnumerator both
        /// move it.
        /// </summary>
        private void Start()
        {
            BrokenQuadSpawner.InitBrokenQuadSpawner(playerSpawn);
            MonoSingleton<VehiclesSpawner>.Instance.InitRoverSpawner(roverSpawn);

            // Only new games subscribe, so a loaded game never runs the ChangePosition intro
            // sequence.
            if (DataManager.isLoadData == false)
                DataManager.OnStartButtonClick += OnStartGame;

            player = GameController.LocalPlayer;

            if (DataManager.isLoadData)
                LoadFreeplay();
            else
                NewFreeplay();

            DiscordController.Instance.UpdateActivity(DiscordController.Instance.desList[2]);
        }

        private void NewFreeplay()
        {
            MonoSingleton<GameControllerSecond>.Instance.PlayerState1 =
                GameControllerSecond.PlayerState.Outside;
            MonoSingleton<GameControllerSecond>.Instance.airlockInAnimation = null;

            // The position of each value in this list is the save format: LoadFreeplay reads these
            // entries back by index, so adding or reordering entries has to be mirrored there.
            ES2.Save(new List<int>
            {
                FreeplayStartConditions.TERRAIN_TYPES,
                FreeplayStartConditions.WEALTH_RESOURCES,
                FreeplayStartConditions.INTENSIFICATION_WEATHER,
                FreeplayStartConditions.STARTING_EQUIPMENT,
                FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE,
                FreeplayStartConditions.CONSUMPTION_PARAMETERS,
                FreeplayStartConditions.SEED_NUMBER,
                FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS,
                FreeplayStartConditions.DIFFICULTY_LEVEL,
            }, "GameData?tag=FreeplayStartConditions");

            SetStartEquipments();
            MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager
                .SetupFreeplayEventTimers();
        }

        private void LoadFreeplay()
        {
            // Indexes 1 to 6 map to the fields in the order NewFreeplay saved them.
            var freeplayStartConditions = new List<int>(
                ES2.LoadList<int>("GameData?tag=FreeplayStartConditions"));
            FreeplayStartConditions.WEALTH_RESOURCES = freeplayStartConditions[1];
            FreeplayStartConditions.INTENSIFICATION_WEATHER = freeplayStartConditions[2];
            FreeplayStartConditions.STARTING_EQUIPMENT = freeplayStartConditions[3];
            FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = freeplayStartConditions[4];
            FreeplayStartConditions.CONSUMPTION_PARAMETERS = freeplayStartConditions[5];
            FreeplayStartConditions.SEED_NUMBER = freeplayStartConditions[6];

            // Longer lists carry the achievements and difficulty entries. For shorter ones,
            // difficulty is recomputed and achievements derived from it (difficulty 0 gives 0,
            // anything else gives 1). Both are appended in save order and the list is written
            // back, so the next load reads them from the list.
            if (freeplayStartConditions.Count >= 8)
            {
                FreeplayStartConditions.DIFFICULTY_LEVEL = freeplayStartConditions[8];
                FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = freeplayStartConditions[7];
            }
            else
            {
                FreePlayPanel.CheckDifficultyLevel();
                if (FreeplayStartConditions.DIFFICULTY_LEVEL == 0)
                    FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 0;
                else
                    FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 1;
                freeplayStartConditions.Add(FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS);
                freeplayStartConditions.Add(FreeplayStartConditions.DIFFICULTY_LEVEL);
                ES2.Save(freeplayStartConditions, "GameData?tag=FreeplayStartConditions");
            }

            LoadStartPickups();
        }

        /// <summary>
        /// Records the terrain type first, because the coroutine reads freeplayTerrainType to
        /// offset and snap objects.
        /// </summary>
        public void SetupFreeplay()
        {
            SetFreeplayTerrainType(DataManager.Instance.MapMagicData
                .GetFreeplayTerrainType());

            StartCoroutine(SetupFreeplayEnumerator());
        }

        /// <summary>
        /// Records only the terrain type; unlike SetupFreeplay it starts no snapping coroutine.
        /// </summary>
        public void LoadFreeplayOnSceneLoaded()
        {
            SetFreeplayTerrainType(DataManager.Instance.MapMagicData
                .GetFreeplayTerrainType());
        }

        protected IEnumerator SetupFreeplayEnumerator()
        {
            // Defers all work to the next frame.
            yield return null;

            // Offsets the player by minus the terrain position; the final position is set from
            // playerSpawn once generation ends.
            GameController.LocalPlayer.transform.position -= freeplayTerrainType.terrainPosition;

            // Three waits in order: the MapMagic object exists, it has at least two child
            // transforms, and it reports it is no longer generating.
            while (!MonoSingleton<GameControllerSecond>.Instance.MapMagicObject)
                yield return null;

            while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject
                .transform.childCount < 2)
                yield return null;

            while (MonoSingleton<GameControllerSecond>.Instance.MapMagicObject.IsGenerating())
                yield return null;

            // Horizontal snapping runs first and the player is placed. One frame later a second
            // pass snaps with SnapToTerrain.
            foreach (FreeplayTerrainSnapper freeplayTerrainSnapper in freeplayTerrainSnapper)
                freeplayTerrainSnapper.SnapToTerrainXZ(freeplayTerrainType);

            player.transform.position = playerSpawn.position;

            yield return null;

            foreach (FreeplayTerrainSnapper freeplayTerrainSnapper in freeplayTerrainSnapper)
                freeplayTerrainSnapper.SnapToTerrain(freeplayTerrainType);

            yield return null;

            // The tipper is attached only in new games.
            if (!DataManager.isLoadData)
                StartCoroutine(SetupTrailer());
        }

        /// <summary>
        /// Picks the equipment list for the chosen set; for example, STARTING_EQUIPMENT 3 selects
        /// the fourth list. Terrain items activate pre-placed pickups and the rest go into
        /// inventory containers. If InventoryController is missing, those items are skipped and an
        /// error is logged.
        /// </summary>
        private void SetStartEquipments()
        {
            List<EquipmentData> currentEquipments =
                equipmentsLists[FreeplayStartConditions.STARTING_EQUIPMENT]
                .GetAllEquipments();

            for (int i = 0; i < currentEquipments.Count; i++)
            {
                EquipmentData item = currentEquipments[i];

                if (item.place == SpownPlace.Terrain)
                    StartCoroutine(PrepareObjectAtTerrain(item));
                else
                {
                    if (!InventoryController.Instance)
                        Debug.LogError("FreeplaySetup InventoryController.Instance not defined");
                    else
                        AddItemToPlayerInventory(item);
                }
            }
        }

        /// <summary>
        /// Routes the item to the container for its place, and TryAddItem's out value is discarded.
        /// Terrain is routed elsewhere by SetStartEquipments, so any place not listed here throws.
        /// </summary>
        private void AddItemToPlayerInventory(EquipmentData itemEquipment)
        {
            switch (itemEquipment.place)
            {
                case SpownPlace.Inventory:
                    InventoryController.Instance.mainInventory.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                case SpownPlace.Hotbar:
                    InventoryController.Instance.hotbar.m_HotbarContainer.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                case SpownPlace.Helmet:
                    InventoryController.Instance.HelmetItemContainer.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                case SpownPlace.OxygenTank:
                    InventoryController.Instance.OxygenTankItemContainer.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                case SpownPlace.Battery:
                    InventoryController.Instance.BatteryItemContainer.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                case SpownPlace.WaterTank:
                    InventoryController.Instance.WaterItemContainer.TryAddItem(
                        itemEquipment.databaseName, itemEquipment.stack, out _);
                    break;

                default:
                    throw new ArgumentException("Can't add item with spawn place: " 
                        + "SpownPlace." + Enum.GetName(typeof(SpownPlace),
                        itemEquipment.place) + "!");
            }
        }

        /// <summary>
        /// Takes the first pickup group whose name equals the item's database name, writes the
        /// stack into each ItemPickup's default amount (and into its ItemParentSaver when present),
        /// and activates every object in that group. With no match nothing happens. It never yields
        /// a value, so StartCoroutine runs it to completion at once.
        /// </summary>
        private IEnumerator PrepareObjectAtTerrain(EquipmentData item)
        {
            for (int i = 0; i < pickupItems.Count; i++)
            {
                if (item.databaseName == pickupItems[i].name)
                {
                    for (int j = 0; j < pickupItems[i].pickupPrefabs.Count; j++)
                    {

                        if (pickupItems[i].pickupPrefabs[j]
                            .TryGetComponent(out ItemPickup itemPickup))
                        {
                            itemPickup.m_DefaultAmount = item.stack;

                            if (itemPickup.ItemParentSaver)
                                itemPickup.ItemParentSaver.SetStack(itemPickup.gameObject,
                                    itemPickup.m_DefaultAmount);
                        }

                        pickupItems[i].pickupPrefabs[j].gameObject.SetActive(true);
                    }
                    yield break;
                }
            }
            yield break;
        }

        /// <summary>
        /// Builds one piece per spawnPlace while the index is below item.stack; for example, stack
        /// 2 with three places builds at places 0 and 1. MainWorkshop and GreenHouse pieces are
        /// remembered for later socket placement, and each gets an iris airlock on a fixed socket.
        /// </summary>
        private IEnumerator SpawnConstruction(int index, EquipmentData item)
        {
            for (int i = 0; i < spawnBuildings[index].spawnPlace.Count; i++)
            {
                if(i < item.stack)
                {
                    bool isNeedAirlock = false;
                    string airlockSocket = "";

                    BuildingPiece newPiece = BuildingHelpers.buildObjectFromAnotherScript(
                        Resources.Load("Buildings/" +
                        spawnBuildings[index].prefabName) as GameObject,
                        spawnBuildings[index].spawnPlace[i].position,
                        spawnBuildings[index].spawnPlace[i].eulerAngles, true);

                    if(item.databaseName == "MainWorkshop")
                    {
                        hqBuilding = newPiece;
                        isNeedAirlock = true;
                        airlockSocket = socketsHQNames[2];
                    }

                    if (item.databaseName == "GreenHouse")
                    {
                        greenhouseBuilding = newPiece;
                        MainTimeControler.gHManager.AddBuildingWithPlants(
                            newPiece.GetComponent<IBuildingWithPlants>());
                        isNeedAirlock = true;
                        airlockSocket = socketsGreenhouseNames[0];
                    }

                    // The wait comes before the airlock is attached to the new piece, and a second
                    // wait follows it, spacing builds by waitAfterBuildTime.
                    yield return new WaitForSeconds(waitAfterBuildTime);

                    if (isNeedAirlock)
                    {
                        BuildingHelpers.buildObjectFromAnotherScriptToSocked(
                            Resources.Load(
                                "Buildings/airlock_iris_buildable") as GameObject,
                            newPiece, airlockSocket, 0, false);

                        yield return new WaitForSeconds(waitAfterBuildTime);
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the prefab to a socket of hqBuilding or greenhouseBuilding, so it depends on
        /// SpawnConstruction having assigned that piece first.
        /// </summary>
        private IEnumerator SpawnInsideConstruction(int index)
        {
            var socketName = GetSocketName(spawnBuildings[index]);
            var targetPiece = GetTargetPiece(spawnBuildings[index]);

            BuildingHelpers.buildObjectFromAnotherScriptToSocked(
                Resources.Load(
                    "Buildings/" + spawnBuildings[index].prefabName) as GameObject,
                targetPiece, socketName, 0, false);

            yield return new WaitForSeconds(waitAfterBuildTime);
        }

        /// <summary>
        /// Any parent other than HQ uses the greenhouse list; for example, a SocketGreenhouse that
        /// casts to 3 selects "Socket_M_2".
        /// </summary>
        private string GetSocketName(TerrainBuilding building)
        {
            return building.parentBuilding != ParentBuilding.HQ
                ? socketsGreenhouseNames[(int)building.SocketGreenhouse]
                : socketsHQNames[(int)building.socketHQ];
        }

        /// <summary>
        /// After one second, attaches the tipper as a Tipper semi-trailer to the first Trailer
        /// found in the scene.
        /// </summary>
        private IEnumerator SetupTrailer()
        {
            yield return new WaitForSeconds(1f);

            tipper.GetComponent<SemiTrailerData>().AttachSemiTrailerFromLoad(
                FindObjectOfType<Trailer>(), Trailer.SemiTruckType.Tipper);
        }

        /// <summary>
        /// Uses the same HQ-or-greenhouse rule as GetSocketName, so the socket name and the piece
        /// always come from the same building.
        /// </summary>
        private BuildingPiece GetTargetPiece(TerrainBuilding building)
        {
            return building.parentBuilding != ParentBuilding.HQ
                ? greenhouseBuilding : hqBuilding;
        }

        /// <summary>
        /// On load, re-shows terrain pickups from the selected equipment list. A group is activated
        /// only if its item appears with a non-zero stack and the Terrain place; unlike
        /// PrepareObjectAtTerrain, no stack amounts are written.
        /// </summary>
        private void LoadStartPickups()
        {
            List<EquipmentData> currentEquipments =
                equipmentsLists[FreeplayStartConditions.STARTING_EQUIPMENT]
                .GetAllEquipments();

            for (int i = 0; i < pickupItems.Count; i++)
            {
                EquipmentData equipment = currentEquipments
                    .Find(s => s.databaseName == pickupItems[i].name);

                if (equipment != null && 
                    equipment.stack != 0 && 
                    equipment.place == SpownPlace.Terrain)
                {
                    for (int j = 0; j < pickupItems[i].pickupPrefabs.Count; j++)
                        pickupItems[i].pickupPrefabs[j].gameObject.SetActive(true);
                }
            }
        }

        private void OnStartGame()
        {
            StartCoroutine(ChangePosition());
        }

        /// <summary>
        /// Timeline after the start click: the camera blend is reset and the player moved at once,
        /// a 4.21 blend starts at 1.8 s, the broken quad spawns at 9 s, and at 13 s a rover spawns
        /// for equipment set 0.
        /// </summary>
        private IEnumerator ChangePosition()
        {
            CameraBlend.instance.ResetBlend(true);
            player.transform.position = playerSpawn.position;
            player.transform.rotation = playerSpawn.rotation;
            yield return new WaitForSeconds(0.6f);

            yield return new WaitForSeconds(1.2f);

            CameraBlend.instance.Init(false, null, 4.21f);
            yield return new WaitForSeconds(7.2f);

            if (!DataManager.isLoadData)
                BrokenQuadSpawner.SpawnBrokenQuad(playerSpawn);

            yield return new WaitForSeconds(4f);

            if (FreeplayStartConditions.STARTING_EQUIPMENT == 0)
            {
                MonoSingleton<VehiclesSpawner>.Instance
                    .SpawnLightVehicle(VehicleType.Rover,
                    roverSpawn.position, roverSpawn.rotation, true);
            }
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so this is also
        /// correct for loaded games.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnStartButtonClick -= OnStartGame;
        }
    }
}
