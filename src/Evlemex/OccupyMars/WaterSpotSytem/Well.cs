/*
 * Runs a well building that sits on a water spot. Its efficiency comes from how far it stands from
 * the spot. On each production update it reports water, plus methane and oxygen from any powered
 * tank upgrades, and pushes those amounts into substance section stores. When tanks are built on
 * or removed from its sockets, the matching power and substance devices are added to or taken out
 * of the shared sections, and the removal can cascade from an upgrade to the tank on it. State is
 * saved to ES2 as a WellES2 record. On load, socket attachments are rebuilt and any bottle item
 * left waiting for pickup is restored. The info panel and status sprites read the last production
 * values and the section stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival.Building;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Building;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    /// <summary>
    /// Well building on a water spot that tracks attached tanks and upgrades, produces substances
    /// through section managers, and saves through WellES2.
    /// </summary>
    public class Well : OnSpotBuilding<WaterSpot,WaterSpotNotMono,WellES2> , IErrorOffsetSnapper
    {
        /// <summary>
        /// Largest distance at which a child piece still counts as sitting on a socket's offset for
        /// its name; OnLoad, onUpgradeDeath and onUpgradeDeathSocketSub all compare against it.
        /// </summary>
        [UnityEngine.SerializeField] float positionOffsetError = 0.01f;
        [UnityEngine.SerializeField] float rotationOffsetError = 0.01f;
        public float PositionOffsetError { get { return positionOffsetError; } set { positionOffsetError = value; } }
        public float RotationOffsetError { get { return rotationOffsetError; } set { rotationOffsetError = value; } }
        /// <summary>
        /// hasMethaneTank and hasOxygenThank decide whether After10MinutesUpdate runs methane or
        /// oxygen production. Each flag turns true when the first tank of its kind is attached and
        /// false when that kind's count drops back to zero.
        /// </summary>
        public bool hasWaterTank, hasMethaneTank, hasOxygenThank;
        /// <summary>
        /// Spot efficiency in the range 0 to 1, set by OnConnectToSpot and forced to 0 when the
        /// build finishes off a spot; it is saved and restored through WellES2.
        /// </summary>
        public float efficiency;
        public Socket leftUpgradeSocket, rightUpgradeSocket, leftTankSocket, centerTankSocket, rightTankSocket;

        /// <summary>
        /// One count per tank kind, raised in DoAfterBuilding and lowered in onUpgradeDeathSub, so
        /// that the has-tank flags only clear when the last tank of a kind goes.
        /// </summary>
        public int oxygenTankCount = 0, methaneTankCount = 0, waterTankCount = 0;
        public SingleSectionManager _singleSectionManager;
        /// <summary>
        /// Substance sections for water, methane and oxygen. Each production method writes its
        /// reported rate into device 0 of its section, so each section needs at least one device.
        /// </summary>
        public WaterSectionManager _waterSectionManager, _MethaneSectionManager, _OxygenSectionManager;
        public SinglePowerDevice _singlePowerDevice;

        /// <summary>
        /// One power device per attached oxygen or methane tank. The production loops walk these
        /// lists, and each powered entry adds one share of output.
        /// </summary>
        [SerializeField]
        private List<SinglePowerDevice> oxygenPowerList = new List<SinglePowerDevice>(), methanPowerList = new List<SinglePowerDevice>();

        public GameObject dustParticleAfterBuild;

        /// <summary>
        /// Amounts from the latest production update, cleared at the start of each one; the info
        /// panel multiplies the water value by 6 for display.
        /// </summary>
        public float lastProduction, lastProductionOxygen, lastProductionMethane;

        /// <summary>
        /// The water share from the last update; methane and oxygen reports are scaled by
        /// currentWellEficiency, so water must be computed first.
        /// </summary>
        private float currentWellEficiency, currentOxygenEfficiency, currentMethanEfficiency;

        public float CurrentWellEficiency { get => currentWellEficiency; set => currentWellEficiency = value; }
        public float CurrentOxygenEfficiency { get => currentOxygenEfficiency; set => currentOxygenEfficiency = value; }
        public float CurrentMethanEfficiency { get => currentMethanEfficiency; set => currentMethanEfficiency = value; }

        public WellPanel wellPanel;

        /// <summary>
        /// Treats a power device with zero current demand as satisfied, so a well drawing nothing
        /// never counts as short of power.
        /// </summary>
        public bool IsEnoughValue()
        {
            if (_singlePowerDevice.GetValuePerHourNow() != 0)
            {
                if (_singlePowerDevice.isEnoughValue())
                {
                    return true;
                }
                return false;

            }
            else
            {
                return true;
            }

        }


        /// <summary>
        /// Upgrade sockets stay locked until BuildFinish confirms the well was placed on a spot.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            leftUpgradeSocket.notSnap = true;
            rightUpgradeSocket.notSnap = true;
        }

        protected override void BuildFinish()
        {
            base.BuildFinish();

            // Off a spot, any supports on the upgrade sockets are cleared and efficiency drops to
            // 0; the well is also never registered with the water spot controller.
            if (!BuildedOnSpot)
            {
                leftUpgradeSocket.ClearSupportPiece();
                rightUpgradeSocket.ClearSupportPiece();
                efficiency = 0f;
            }
            else
            {
                leftUpgradeSocket.notSnap = false;
                rightUpgradeSocket.notSnap = false;

                GameControllerSecond.Instance.WaterSpotController.AddWell(this);
            }

            // Re-runs the controller's simulation for the spot whenever one is known, so the
            // displayed values reflect this well right after building.
            if(SpotNotMono != null)
            {
                GameControllerSecond.Instance.WaterSpotController.SimulateWellsValues(SpotNotMono);
            }
        }

        /// <summary>
        /// Restores efficiency and the spot link from the save entry. Saves below version 30, or
        /// saves whose spot ID is -1, re-detect the spot by position. If that still finds nothing,
        /// the well is queued on the controller's waiting list, and the controller is asked to hook
        /// the event that fixes waiting wells later.
        /// </summary>
        protected override void LoadOnBuildFinish()
        {
            base.LoadOnBuildFinish();

            if (ES2.Exists(GetSaveString())){
                WellES2 wellES2 = ES2.Load<WellES2>(GetSaveString());
                efficiency = wellES2.efficiency;

                if (wellES2.buildedOnWaterSpot)
                {
                    if(DataManager.Instance.SaveFileManager.SaveVersion != null && DataManager.Instance.SaveFileManager.SaveVersion < 30)
                    {
                        // This path returns before buildedOnSpot is set, so old saves rely on
                        // CheckSpot or the waiting-list fix to link the spot.
                        CheckSpot(out var _);
                        if (SpotNotMono == null)
                        {
                            GameControllerSecond.Instance.WaterSpotController.WellsWaitingForChunkAfterBrokenSaveSevrsion42.Add(this);
                            GameControllerSecond.Instance.WaterSpotController.AssignEventForFixWellsWaitingForChunkAfterBrokenSaveSevrsion42();
                        }
                        return;
                    }

                    buildedOnSpot = true;

                    // -1 is written by WellES2 when the well was on a spot but had no spot object
                    // at save time.
                    if (wellES2.waterSpotId == -1)
                    {
                        CheckSpot(out var _);// look if spot doesnt exist
                        if(SpotNotMono == null)
                        {
                            GameControllerSecond.Instance.WaterSpotController.WellsWaitingForChunkAfterBrokenSaveSevrsion42.Add(this);
                            GameControllerSecond.Instance.WaterSpotController.AssignEventForFixWellsWaitingForChunkAfterBrokenSaveSevrsion42();
                        }
                        return;
                    }

                    // The normal case: the spot is found by its saved ID and nothing more is
                    // needed.
                    SpotNotMono = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(wellES2.waterSpotId) as WaterSpotNotMono;
                    if (SpotNotMono != null && GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(wellES2.waterSpotId) is WaterSpotNotMono)
                    {
                        return;
                    }

                    CheckSpot(out var _);// when not get create spot
                    if (SpotNotMono == null)
                    {
                        GameControllerSecond.Instance.WaterSpotController.WellsWaitingForChunkAfterBrokenSaveSevrsion42.Add(this);
                        GameControllerSecond.Instance.WaterSpotController.AssignEventForFixWellsWaitingForChunkAfterBrokenSaveSevrsion42();
                    }
                }
            }
        }

        /// <summary>
        /// The formula reduces to (max - distance) / (max - spotRange), clamped to 0..1. For
        /// example, with max 10, spot range 2 and distance 6 it gives (10 - 6) / 8 = 0.5. A
        /// distance within the spot range gives 1, and one at or past max gives 0.
        /// </summary>
        protected override void OnConnectToSpot(WaterSpot selectedSpot, float distance)
        {
            base.OnConnectToSpot(selectedSpot,distance);
            efficiency = (selectedSpot.GetMaxRange() - selectedSpot.GetSpotRange() - (distance - selectedSpot.GetSpotRange())) * 100f / (selectedSpot.GetMaxRange() - selectedSpot.GetSpotRange());
            efficiency = Mathf.Clamp01(efficiency / 100f);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Skips unregistering when the game controller instance no longer exists.
            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.WaterSpotController.RemoveWell(this);
            }
        }

        /// <summary>
        /// Substance types other than methane, oxygen and water report 0.
        /// </summary>
        public float GetLastProduction(SubstanceType subsType)
        {
            switch (subsType)
            {
                case SubstanceType.Methane:
                    return lastProductionMethane;
                case SubstanceType.Oxygen:
                    return lastProductionOxygen;
                case SubstanceType.Water:
                    return lastProduction;
            }
            return 0;
        }


        /// <summary>
        /// Inspector context-menu action that depletes the linked spot directly; it needs
        /// SpotNotMono to be set.
        /// </summary>
        [ContextMenu("Deplete spot")]
        public void DepleteWaterSpot()
        {
            SpotNotMono.DepleteWaterSpot();
        }

        /// <summary>
        /// Runs one production step and returns the water amount. With simulate true, the power
        /// section is recalculated first and no store receives anything, so only the reported
        /// values change. Water is computed first, because methane and oxygen scale their reports
        /// by the efficiency it sets.
        /// </summary>
        public float After10MinutesUpdate(float waterShare, bool simulate = false)
        {
            float howManyProductionLess = 0;
            lastProductionMethane = 0;
            lastProductionOxygen = 0;
            lastProduction = 0;
            if (simulate)
            {
                _singlePowerDevice.getSection().Recalculate();
            }

            var water = waterProduction(simulate, waterShare);
            if (hasMethaneTank)
            {
                methaneProduction(ref howManyProductionLess, simulate);
            }
            if (hasOxygenThank)
            {
                oxygenProduction(ref howManyProductionLess, simulate);
            }

            return water;
        }

        /// <summary>
        /// Because lastProduction was just reset, it ends equal to waterShare. That same share
        /// becomes CurrentWellEficiency and is written as both the day and night rate of water
        /// section device 0.
        /// </summary>
        private float waterProduction(bool simulate, float waterShare)
        {

            if (!simulate)
            {
                _waterSectionManager.AddGeneratedToStore(waterShare);
            }

            lastProduction += waterShare;

            // Dividing by 1 leaves waterShare unchanged, so the water share itself is the
            // efficiency factor the other substances use.
            CurrentWellEficiency = waterShare / 1;

            _waterSectionManager.deviceInSection[0].SetValuePerHourDay(lastProduction);
            _waterSectionManager.deviceInSection[0].SetValuePerHourNight(lastProduction);

            return lastProduction;
        }


        /// <summary>
        /// Each powered methane tank adds efficiency × WELL_UPGRADE_METHANE_PRODUCTION / 6 to the
        /// store and that amount times the water share to the report. For example, with efficiency
        /// 0.5, two powered tanks and share 1, the report is 2 × 0.5 × C / 6.
        /// CurrentMethanEfficiency divides the running total by one sixth, which is the same as
        /// multiplying it by 6.
        /// </summary>
        private void methaneProduction(ref float howManyProductionLess, bool simulate)
        {
            for (int i = 0; i < methanPowerList.Count; i++)
            {
                float methaneStorage;
                if (methanPowerList[i].isEnoughValue())
                {
                    howManyProductionLess += 0.166666667f;
                    methaneStorage = efficiency * Values.ElecSubsValue.WELL_UPGRADE_METHANE_PRODUCTION / 6;

                    lastProductionMethane += methaneStorage * currentWellEficiency;

                    CurrentMethanEfficiency = lastProductionMethane / 0.166666667f;

                    if (!simulate)
                    {
                        _MethaneSectionManager.AddGeneratedToStore(methaneStorage);
                    }
                }
                else
                {
                    // With this factor at 0, an unpowered tank adds nothing to the counter, the
                    // store or the report.
                    float howMuchValueIsStorage = 0;

                    howManyProductionLess += 0.166666667f * howMuchValueIsStorage;
                    methaneStorage = efficiency * howMuchValueIsStorage * Values.ElecSubsValue.WELL_UPGRADE_METHANE_PRODUCTION / 6;
                    lastProductionMethane += methaneStorage;

                    CurrentMethanEfficiency = lastProductionMethane / 0.166666667f;
                    if (!simulate)
                    {
                        _MethaneSectionManager.AddGeneratedToStore(methaneStorage);
                    }
                }
            }

            // Publishes the summed methane rate on device 0 of the methane section as both its day
            // and night value.
            _MethaneSectionManager.deviceInSection[0].SetValuePerHourDay(lastProductionMethane);
            _MethaneSectionManager.deviceInSection[0].SetValuePerHourNight(lastProductionMethane);

        }

        /// <summary>
        /// Same scheme as methane, but using WELL_UPGRADE_OXYGEN_PRODUCTION and a one-third share,
        /// so CurrentOxygenEfficiency is the running oxygen total multiplied by 3.
        /// </summary>
        private void oxygenProduction(ref float howManyProductionLess, bool simulate)
        {
            for (int i = 0; i < oxygenPowerList.Count; i++)
            {
                float oxygenStorage;
                if (oxygenPowerList[i].isEnoughValue())
                {
                    howManyProductionLess += 0.3333333334f;
                    oxygenStorage = efficiency * Values.ElecSubsValue.WELL_UPGRADE_OXYGEN_PRODUCTION / 6;

                    lastProductionOxygen += oxygenStorage * currentWellEficiency;

                    CurrentOxygenEfficiency = lastProductionOxygen / 0.3333333334f;

                    if (!simulate)
                    {
                        _OxygenSectionManager.AddGeneratedToStore(oxygenStorage);
                    }
                }
                else
                {
                    // The factor is 0, so an oxygen tank without enough power contributes zero.
                    float howMuchValueIsStorage = 0;

                    howManyProductionLess += 0.3333333334f * howMuchValueIsStorage;
                    oxygenStorage = efficiency * howMuchValueIsStorage * Values.ElecSubsValue.WELL_UPGRADE_OXYGEN_PRODUCTION / 6;
                    lastProductionOxygen += oxygenStorage;

                    CurrentOxygenEfficiency = lastProductionOxygen / 0.3333333334f;

                    if (!simulate)
                    {
                        _OxygenSectionManager.AddGeneratedToStore(oxygenStorage);
                    }
                }
            }

            _OxygenSectionManager.deviceInSection[0].SetValuePerHourDay(lastProductionOxygen);
            _OxygenSectionManager.deviceInSection[0].SetValuePerHourNight(lastProductionOxygen);
        }

        float power;
        /// <summary>
        /// Returns efficiency when power is sufficient and 0 otherwise. For example, efficiency 0.5
        /// with power gives 0.5, and without power gives 0.
        /// </summary>
        public override float GetProduction()
        {
            power = IsEnoughValue() ? 1 : 0;
            float waterSpot = 1;
            return power * waterSpot * efficiency;
        }

        /// <summary>
        /// Opens a socket for snapping; BuildFinish does the same for both upgrade sockets once the
        /// well is on a spot.
        /// </summary>
        public void UnlockSocket(Socket socket)
        {
            socket.notSnap = false;
        }

        public void UnlockSocket()
        {
        }


        /// <summary>
        /// Registers a newly built tank by its piece name. Oxygen and methane tanks add their power
        /// device to the shared power section and their own list, and every tank adds its substance
        /// device to the matching section. Unknown names change nothing, and onUpgradeDeathSub
        /// undoes each case.
        /// </summary>
        public void DoAfterBuilding(BuildingPiece _build)
        {
            switch (_build.Name)
            {
                case "OxygenTankWell":
                    hasOxygenThank = true;
                    oxygenTankCount++;

                    var _powerOxy = _build.GetComponent<SinglePowerDevice>();
                    oxygenPowerList.Add(_powerOxy);
                    _singleSectionManager.AddToSection(_powerOxy);

                    var _waterOxy = _build.GetComponent<SingleWaterDevice>();
                    _OxygenSectionManager.AddToSection(_waterOxy);


                    break;


                case "MethaneTankWell":
                    hasMethaneTank = true;
                    methaneTankCount++;

                    var _powerMeth = _build.GetComponent<SinglePowerDevice>();
                    methanPowerList.Add(_powerMeth);
                    _singleSectionManager.AddToSection(_powerMeth);

                    var _waterMeth = _build.GetComponent<SingleWaterDevice>();
                    _MethaneSectionManager.AddToSection(_waterMeth);

                    break;


                case "WaterTankWell":
                    hasWaterTank = true;
                    waterTankCount++;

                    var _waterWater = _build.GetComponent<SingleWaterDevice>();
                    _waterSectionManager.AddToSection(_waterWater);

                    break;
            }
        }

        /// <summary>
        /// References to pieces on the side sockets; onUpgradeDeath clears the upgrade and tank
        /// references of a side together.
        /// </summary>
        public GameObject leftUpgradeObj, rightUpgradeObj, leftTankObj, rightTankObj;
        public void doAfterBuildingOnLeftSocketUpgrade(BuildingPiece _build)
        {
            leftUpgradeObj = _build.gameObject;
        }
        public void doAfterBuildingOnRightSocketUpgrade(BuildingPiece _build)
        {
            rightUpgradeObj = _build.gameObject;

            // A right-side upgrade has its position corrected, and so does its step-by-step build
            // component if it has one.
            if (_build.TryGetComponent<WellUpgrade>(out var wellUpgrade))
            {
                wellUpgrade.FixPosition();

                if (wellUpgrade.TryGetComponent<BuildStepByStep>(out var buildStepByStep))
                    buildStepByStep.FixPosition();
            }
        }

        public void doAfterBuildingOnLeftSocketTank(BuildingPiece _build)
        {
            leftTankObj = _build.gameObject;
        }
        public void doAfterBuildingOnRightSocketTank(BuildingPiece _build)
        {
            rightTankObj = _build.gameObject;

        }

        /// <summary>
        /// Hides the default water plug; onUpgradeDeath shows it again when the center tank is
        /// removed.
        /// </summary>
        public void disableDefaultWaterPlug(BuildingPiece _build)
        {
            transform.Find("DefaultWaterPlug").gameObject.SetActive(false);

        }

        /// <summary>
        /// A plugged cable marks the center tank socket as occupied by exactly one piece, and
        /// unplugging marks it empty.
        /// </summary>
        public void OnCablePlugStatusChange(bool pluged)
        {
            centerTankSocket.howManyPieceIsPlaced = pluged ? 1 : 0;
        }


        public DeviceCreatedItem waterCreatedItem, oxygenCreatedItem;

        /// <summary>
        /// Rebuilds socket state after loading. Each child piece is matched to the first socket
        /// that has an offset for its name within PositionOffsetError. That socket's count goes up,
        /// the piece is attached to this well, and the socket's callback fires, which replays the
        /// same after-building handlers used during play. The saved bottle item, if any, is then
        /// restored.
        /// </summary>
        protected override void OnLoad()
        {
            BuildingPiece[] buildingPieces = GetComponentsInChildren<BuildingPiece>();
            Socket[] sockets = GetComponentsInChildren<Socket>();

            foreach (var buildPiece in buildingPieces)
            {
                foreach (var socket in sockets)
                {
                    // Each piece/socket pair is wrapped separately, so one failure is logged and
                    // matching continues with the next pair.
                    try
                    {
                        if (socket.GetPieceOffsetByName(buildPiece.Name, out Socket.PieceOffset pieceOffset) &&
                        Vector3.Distance(buildPiece.transform.position, socket.transform.position + socket.transform.TransformVector(pieceOffset.PositionOffset)) <
                        PositionOffsetError)
                        {
                            socket.howManyPieceIsPlaced += 1;
                            buildPiece.AttachedOn = GetComponent<BuildingPiece>();
                            if (socket.DoAfterBuilding != null)
                            {
                                socket.DoAfterBuilding.Invoke(buildPiece);
                            }

                            break;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Debug.LogError("Exception caught: " + ex.Message);
                        Debug.LogError("Stack Trace: " + ex.StackTrace);
                    }
                }
            }

            if (ES2.Exists(GetSaveString()))
            {
                try
                {
                    WellES2 wellES2 = ES2.Load<WellES2>(GetSaveString());

                    // A saved "Water" entry restores a water bottle, and any other name restores
                    // an oxygen bottle. Either one is made visible again with a single item.
                    if (wellES2.createdItem[0])
                    {
                        if (wellES2.createdItemName[0] == "Water")
                        {
                            ItemData waterBottle;
                            MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Water Bottle", out waterBottle);
                            SavableItem newSavableItem = new SavableItem(waterBottle, 1);
                            waterCreatedItem.ItemToAdd = newSavableItem;
                            waterCreatedItem.gameObject.SetActive(true);
                        }
                        else
                        {
                            ItemData oxygenBottle;
                            MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Oxygen Bottle", out oxygenBottle);
                            SavableItem newSavableItem = new SavableItem(oxygenBottle, 1);
                            oxygenCreatedItem.ItemToAdd = newSavableItem;
                            oxygenCreatedItem.gameObject.SetActive(true);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Exception caught: " + ex.Message);
                    Debug.LogError("Stack Trace: " + ex.StackTrace);
                }
            }
        }


        public void onSave()
        {

            try
            {
                // Uses the same key that GetSaveString builds, so LoadOnBuildFinish and OnLoad
                // read back what is written here.
                ES2.Save<WellES2>(new WellES2(this),
                "BuildingSpecificData?tag=" + piece.ID.ToString() + "Well");
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }

        public override WellES2 CreateOnSpotBuildingES2Type()
        {
            return new WellES2(this);
        }

        public override string GetSaveString()
        {
            return $"BuildingSpecificData?tag={piece.ID.ToString()}Well";
        }

        /// <summary>
        /// Reverses DoAfterBuilding for a removed tank. The count goes down, and the has-tank flag
        /// clears only at zero. The power device leaves the shared section and its list, and the
        /// substance device is destroyed in its section.
        /// </summary>
        protected void onUpgradeDeathSub(BuildingPiece UBP)
        {

            switch (UBP.Name)
            {
                case "OxygenTankWell":
                    oxygenTankCount -= 1;
                    if (oxygenTankCount == 0)
                    {
                        hasOxygenThank = false;
                    }


                    var _powerOxy = UBP.GetComponent<SinglePowerDevice>();
                    oxygenPowerList.Remove(_powerOxy);
                    _singleSectionManager.RemoveFromSection(_powerOxy);


                    var _waterOxy = UBP.GetComponent<SingleWaterDevice>();
                    _OxygenSectionManager.DestroyInSection(_waterOxy);


                    break;


                case "MethaneTankWell":
                    methaneTankCount -= 1;
                    if (methaneTankCount == 0)
                    {
                        hasMethaneTank = false;
                    }

                    var _powerMeth = UBP.GetComponent<SinglePowerDevice>();
                    methanPowerList.Remove(_powerMeth);
                    _singleSectionManager.RemoveFromSection(_powerMeth);

                    var _waterMeth = UBP.GetComponent<SingleWaterDevice>();
                    _MethaneSectionManager.DestroyInSection(_waterMeth);

                    break;


                case "WaterTankWell":
                    waterTankCount -= 1;
                    if (waterTankCount == 0)
                    {
                        hasWaterTank = false;
                    }

                    var _waterWater = UBP.GetComponent<SingleWaterDevice>();
                    _waterSectionManager.DestroyInSection(_waterWater);

                    break;
            }
        }

        /// <summary>
        /// Handles the tank sitting on an upgrade that died. The tank socket is locked again, and
        /// if it held a piece, the first child matching its offset is unregistered and its
        /// materials are handed back. Save data for that piece is deleted and the piece is
        /// destroyed.
        /// </summary>
        protected void onUpgradeDeathSocketSub(BuildingPiece UBP, Socket socket)
        {
            socket.notSnap = true;
            if (socket.howManyPieceIsPlaced > 0)
            {
                socket.howManyPieceIsPlaced = 0;
                foreach (var item in GetComponentsInChildren<BuildingPiece>())
                {
                    if (socket.GetPieceOffsetByName(item.Name, out Socket.PieceOffset _pieceOffset) &&
                        Vector3.Distance(item.transform.position, socket.transform.position + socket.transform.TransformVector(_pieceOffset.PositionOffset)) <
                        PositionOffsetError)
                    {
                        onUpgradeDeathSub(item);
                        var og = item.GetComponent<BuildStepByStep>();
                        if (og)
                        {
                            // The refund follows the dying upgrade's damage type. Intentional
                            // damage sends items to the inventory, and default damage drops them.
                            // A finished build returns all its items and an unfinished one returns
                            // only those placed so far.
                            var howToDrop = UBP.GetComponent<EntityEventHandler>().damageType;
                            if (og.Progres >= og.CompletMax)
                            {
                                if (howToDrop == EntityEventHandler.DamageType.Intentional)
                                {
                                    og.addAllToInventory();
                                }
                                else if (howToDrop == EntityEventHandler.DamageType.Default)
                                {
                                    og.dropAllItems();
                                }
                            }
                            else
                            {
                                if (howToDrop == EntityEventHandler.DamageType.Intentional)
                                {
                                    og.addCurrentToInventory();
                                }
                                else if (howToDrop == EntityEventHandler.DamageType.Default)
                                {
                                    og.dropCurrentItems();
                                }
                            }
                        }
                        BuildingData.DeleteDataInside(item.ID, item.transform, gameObject);
                        Destroy(item.gameObject);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the socket the dead piece occupies and empties it. An upgrade socket clears both
        /// references for its side and cascades to the tank socket on that side. Tank sockets only
        /// clear their own reference before being unregistered, and any other socket is handled
        /// like the right tank socket.
        /// </summary>
        public void onUpgradeDeath(BuildingPiece UBP)
        {
            foreach (var socket in GetComponentsInChildren<Socket>())
            {
                if (socket.GetPieceOffsetByName(UBP.Name, out Socket.PieceOffset _pieceOffset) &&
                    Vector3.Distance(UBP.transform.position, socket.transform.position + socket.transform.TransformVector(_pieceOffset.PositionOffset)) <
                    PositionOffsetError)
                {
                    socket.howManyPieceIsPlaced = 0;
                    if (socket.gameObject == leftUpgradeSocket.gameObject)
                    {
                        leftUpgradeObj = null;
                        leftTankObj = null;
                        Socket ltSocket = leftTankSocket;
                        onUpgradeDeathSocketSub(UBP, ltSocket);
                    }
                    else if (socket.gameObject == rightUpgradeSocket.gameObject)
                    {
                        rightUpgradeObj = null;
                        rightTankObj = null;
                        Socket rtSocket = rightTankSocket;
                        onUpgradeDeathSocketSub(UBP, rtSocket);
                    }
                    else
                    {
                        if (socket == centerTankSocket)
                        {
                            // Removing the center tank brings back the default water plug that
                            // disableDefaultWaterPlug hid.
                            transform.Find("DefaultWaterPlug").gameObject.SetActive(true);
                        }
                        else if (socket == leftTankSocket)
                        {
                            leftTankObj = null;
                        }
                        else
                        {
                            rightTankObj = null;
                        }
                        onUpgradeDeathSub(UBP);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the power section as gained versus demanded, with the gained sum multiplied by 6.
        /// While energy can be produced, 5 is added to both sides. For example, gained 0.5 and
        /// demand 4 give "8.00 / 9.00", and zero demand shows a fixed "5.0 / 5.0".
        /// </summary>
        public void setMapDetailedInfoPower(PieceVitals vitals, BasePanel basePanel)
        {
            if (MainTimeControler.powerManager.canProduceEnergy)
            {
                if (_singlePowerDevice.getSection().GetValuePerHourNow() == 0)
                {
                    basePanel.BuildingInfoPanel.SetValuePowerText(true, "5.0" + " / " + "5.0");
                }
                else
                {
                    float valueGained = 0;
                    for (int i = 0; i < _singlePowerDevice.getSection().deviceInSection.Count; i++)
                    {
                        valueGained += _singlePowerDevice.getSection().deviceInSection[i].getValueGained();
                    }
                    basePanel.BuildingInfoPanel.SetValuePowerText(true, (valueGained * 6 + 5).ToString("F2") + " / " + (_singlePowerDevice.getSection().GetValuePerHourNow() + 5).ToString("F2"));
                }
            }
            else
            {
                float valueGained = 0;
                for (int i = 0; i < _singlePowerDevice.getSection().deviceInSection.Count; i++)
                {
                    valueGained += _singlePowerDevice.getSection().deviceInSection[i].getValueGained();
                }
                basePanel.BuildingInfoPanel.SetValuePowerText(true, (valueGained * 6).ToString("F2") + " / " + _singlePowerDevice.getSection().GetValuePerHourNow().ToString("F2"));
            }

        }


        /// <summary>
        /// Re-simulates the spot's wells first when the spot is found, so the water rate shown is
        /// current. Only the water, power and water-store rows are made visible.
        /// </summary>
        public void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {
            CheckSpot(out var spotChecked);
            
            if(spotChecked)
            {
                GameControllerSecond.Instance.WaterSpotController.SimulateWellsValues(SpotNotMono);
            }

            setMapDetailedInfoPower(vitals, basePanel);

            basePanel.BuildingInfoPanel.SetValueWaterText(true, (lastProduction * 6).ToString("F2"));
            basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineWaterText(true, _waterSectionManager.getActualStore().ToString("F2") + " / " + _waterSectionManager.getMaxStore().ToString("F2"));
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazineMethaneText(false, "");
        }

        /// <summary>
        /// Colors the energy sprite by the same ratio the panel shows. For example, gained 0.5 and
        /// demand 4 give 8 / 9, about 0.89, while energy can be produced; without it the ratio is
        /// gained × 6 over demand alone.
        /// </summary>
        public void spriteEnergy(PieceVitals vitals)
        {
            if (MainTimeControler.powerManager.canProduceEnergy)
            {
                if (_singlePowerDevice.getSection().GetValuePerHourNow() == 0)
                {
                    vitals.spriteColorFromParameter(1);
                }
                else
                {
                    float valueGained = 0;
                    for (int i = 0; i < _singlePowerDevice.getSection().deviceInSection.Count; i++)
                    {
                        valueGained += _singlePowerDevice.getSection().deviceInSection[i].getValueGained();
                    }
                    vitals.spriteColorFromParameter((valueGained * 6 + 5) / (_singlePowerDevice.getSection().GetValuePerHourNow() + 5));
                }
            }
            else
            {
                float valueGained = 0;
                for (int i = 0; i < _singlePowerDevice.getSection().deviceInSection.Count; i++)
                {
                    valueGained += _singlePowerDevice.getSection().deviceInSection[i].getValueGained();
                }
                vitals.spriteColorFromParameter(valueGained * 6 / _singlePowerDevice.getSection().GetValuePerHourNow());
            }
        }


        public void spriteOxygen(PieceVitals vitals)
        {
            vitals.spriteNoColor();
        }

        /// <summary>
        /// Fill ratio of the water store, from 0 when empty to 1 when full.
        /// </summary>
        public void spriteWater(PieceVitals vitals)
        {
            vitals.spriteColorFromParameter(_waterSectionManager.getActualStore() / _waterSectionManager.getMaxStore());
        }

        /// <summary>
        /// Shows the bottle with its collider off and takes howMany from the water store right
        /// away. activateCreatedWaterBottle must be called later to let it be picked up and to
        /// raise the fill event.
        /// </summary>
        public void createWaterBottle(float howMany, SavableItem newSavableItem)
        {
            waterCreatedItem.ItemToAdd = newSavableItem;
            waterCreatedItem.gameObject.SetActive(true);
            waterCreatedItem.GetComponent<Collider>().enabled = false;
            _waterSectionManager.consumeSomeWater(ref howMany);
        }

        public void activateCreatedWaterBottle()
        {
            waterCreatedItem.GetComponent<Collider>().enabled = true;
            GameEvents.Instance.CallOnFillWaterBottle(1);
        }

        /// <summary>
        /// Oxygen counterpart: the amount is taken from the oxygen section, and
        /// ActivateCreatedOxygenBottle enables pickup later.
        /// </summary>
        public void CreateOxygenBottle(float howMany, SavableItem newSavableItem)
        {
            oxygenCreatedItem.ItemToAdd = newSavableItem;
            oxygenCreatedItem.gameObject.SetActive(true);
            oxygenCreatedItem.GetComponent<Collider>().enabled = false;
            _OxygenSectionManager.consumeSomeWater(ref howMany);
        }

        public void ActivateCreatedOxygenBottle()
        {
            oxygenCreatedItem.GetComponent<Collider>().enabled = true;
            GameEvents.Instance.CallOnFillOxygenTank(1);
        }

        protected override void ToggleParticle(bool value)
        {
            base.ToggleParticle(value);
            // The after-build dust effect follows the same on/off state as the base particles.
            dustParticleAfterBuild.SetActive(value);
        }
    }

    /// <summary>
    /// Serialized well record. waterSpotId is -1 when the well is on a spot but has no spot object,
    /// and stays 0 when it is off a spot. The one-slot arrays record a bottle waiting for pickup,
    /// with water taking precedence if both are active.
    /// </summary>
    [System.Serializable]
    public class WellES2 : OnSpotBuildingES2
    {
        public bool[] createdItem;
        public string[] createdItemName;
        public int waterSpotId;
        public float efficiency;
        public bool buildedOnWaterSpot;
        public WellES2()
        { }
        public WellES2(Well well)
        {
            buildedOnWaterSpot = well.BuildedOnSpot;
            if (well.BuildedOnSpot)
            {
                if(well.SpotNotMono != null)
                {
                    waterSpotId = well.SpotNotMono.ID;
                }
                else
                {
                    waterSpotId = -1;
                }
            }

            efficiency = well.efficiency;

            createdItem = new bool[1];
            createdItemName = new string[1];
            if (well.waterCreatedItem.gameObject.activeSelf)
            {
                createdItem[0] = true;
                createdItemName[0] = "Water";
            }
            else if (well.oxygenCreatedItem.gameObject.activeSelf)
            {
                createdItem[0] = true;
                createdItemName[0] = "Oxygen";
            }
            else
            {
                createdItem[0] = false;
                createdItemName[0] = "";
            }
        }
    }
}
