/*
 * Holds the rover's persistent state and upgrade bookkeeping, and ties it into the DataManager
 * lifecycle. Start subscribes to the new-game, save, load and load-finish events, and OnDestroy
 * removes them. LoadGame chooses the battery and rover record formats by save version and converts
 * older rover records forward. It then runs a chain of Load_Vxx methods in which each one first
 * calls the older one, so fields are applied from oldest to newest. SaveGame always writes the
 * newest formats, V40 for the rover and V33 for the batteries. The Add/Remove extension callbacks
 * keep the extension counters, oxygen capacity and battery controller in step as drag-builder
 * parts are attached or removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Evlemex.OccupyMars.Rover;
using UnityStandardAssets.Vehicles.Car;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Messages;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UltimateSurvival;

public class RoverData : MonoBehaviour, IVehicleExtensions
{
    public ChangeRoverBit _roverChangeBit;
    public CrainManipulation CM;
    public RoverDirtController RDC;



    [SerializeField] private SingleWaterDevice oxygenDevice;
    public SingleWaterDevice OxygenDevice { get => oxygenDevice; set => oxygenDevice = value; }

    /// <summary>
    /// Counts the attached oxygen extensions. AddOxygenExtension increments it and
    /// RemoveOxygenExtension decrements it, and each passes the new count to RPC.enableOxygenExt.
    /// </summary>
    [SerializeField]
    private int oxygenExtension;
    public int OxygenExtension { get => oxygenExtension; set => oxygenExtension = value; }
    /// <summary>
    /// Counts the attached power extensions in the same way, through AddPowerExtension,
    /// RemovePowerExtension and RPC.enableBatteryExt.
    /// </summary>
    [SerializeField]
    private int powerExtension;
    public int PowerExtension { get => powerExtension; set => powerExtension = value; }

    [SerializeField] private Transform oxygenExtensionParent;
    public Transform OxygenExtensionParent
    {
        get
        {
            return oxygenExtensionParent;
        }
        set
        {
            oxygenExtensionParent = value;
        }
    }

    [SerializeField] private Transform powerExtensionParent;
    public Transform PowerExtensionParent
    {
        get
        {
            return powerExtensionParent;
        }
        set
        {
            powerExtensionParent = value;
        }
    }

    [SerializeField] private VehicleReset roverReset;

    /// <summary>
    /// Holds one flag per entry of pickupCupboardItems, at the same index. Start fills it with
    /// false, Load_V4 replaces the whole list from the save, and PickItem sets single entries.
    /// </summary>
    [HideInInspector] public List<bool> itemsIsPickup = new List<bool>();
    public List<GameObject> pickupCupboardItems;

    [SerializeField] private DragBuilderStatic oxygenUpgrade;
    public DragBuilderStatic OxygenUpgrade => oxygenUpgrade;
    [SerializeField] private DragBuilderStatic powerUpgrade;
    public DragBuilderStatic PowerUpgrade => powerUpgrade;

    [SerializeField] private CarryRigidbodies carryRigidbodies;
    public CarryRigidbodies CarryRigidbodies => carryRigidbodies;

    [SerializeField] private GameObject dustMask;

    void Start()
    {
        DataManager.OnNewGame += NewGame;
        DataManager.OnSaveData += SaveGame;
        DataManager.OnLoadData += LoadGame;
        DataManager.OnLoadFinish += StartGame;

        // While a load or a new game is in progress, the body is made kinematic so physics does
        // not move it before its state is applied.
        if (DataManager.isLoadData || DataManager.createNewGame)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }

        for (int i = 0; i < pickupCupboardItems.Count; i++)
        {
            itemsIsPickup.Add(false);
        }
        // The store starts at half capacity, for example 100 when the max is 200. On a load,
        // Load_V4 later overwrites it with the saved value.
        OxygenDevice.setActualStore(OxygenDevice.getMaxStore() / 2);
        CM.RPC.setOxygenLevel();
    }
    void OnDestroy()
    {
        DataManager.OnNewGame -= NewGame;
        DataManager.OnSaveData -= SaveGame;
        DataManager.OnLoadData -= LoadGame;
        DataManager.OnLoadFinish -= StartGame;
        DataManager.OnLoadFinish -= DisableRover;
    }

    private void NewGame()
    {
        // The rover snaps down to terrain within 100 units, raised by 0.25 on Y. Then
        // CreateItemOnSocket is called for sockets 0 and 1, both with second argument 0.
        UltimateSurvival.Extensions.SnapToTerrainOnlyDown(transform, 100f, out RaycastHit hit, new Vector3(0f, 0.25f, 0f));
        oxygenUpgrade.CreateItemOnSocket(0, 0);
        oxygenUpgrade.CreateItemOnSocket(1, 0);
    }

    /// <summary>
    /// The reset-point data is applied first, then Load_V4 restores the main state.
    /// </summary>
    void Load_V20(RoverDataES2_V20 fromES2)
    {
        LoadDataFromResetRover(fromES2);
        Load_V4(fromES2);
    }

    void Load_V32(RoverDataES2_V32 fromES2)
    {
        Load_V20(fromES2);

        // Each saved point is converted with GetCordsPosition and written into roverReset by
        // index, so roverReset.VehicleCords needs at least RoverCords.Length slots.
        for (int i = 0; i < fromES2.RoverCords.Length; i++)
        {
            roverReset.VehicleCords[i] = StandardCords.GetCordsPosition(fromES2.RoverCords[i]);
        }

        // This loop is also bounded by RoverCords.Length, so both TrailerCords and
        // roverReset.TrailerCords need at least that many entries.
        for (int i = 0; i < fromES2.RoverCords.Length; i++)
        {
            roverReset.TrailerCords[i] = StandardCords.GetCordsPosition(fromES2.TrailerCords[i]);
        }

        // The saved rotation arrays are assigned by reference and not copied element by element.
        roverReset.VehicleRotation = fromES2.RoverRotation;
        roverReset.TrailerRotation = fromES2.TrailerRotation;
    }

    private void Load_V40(RoverDataES2_V40 fromES2)
    {
        Load_V32(fromES2);
        // The toggles flip the current state, so each is called only for a feature saved as on,
        // and the matching interaction's isUsing flag is set with it.
        if (fromES2.lockDiffEnabled)
        {
            CM.RPC.toogleDifferntial();
            CM.RPC.lockDifferentialDoOnInteract.isUsing = true;
        }
        if (fromES2.sonarRadarEnabled)
        {
            CM.RPC.ToogleSonarRadar();
            CM.RPC.sonarRadarDoOnInteract.isUsing = true;
        }

    }

    /// <summary>
    /// Reset positions were saved through GetRelativePosition (see
    /// RoverDataES2_V20.SetDataFromResetRover), and here they are read back through
    /// GetCordsPosition.
    /// </summary>
    private void LoadDataFromResetRover(RoverDataES2_V20 fromES2)
    {
        roverReset.VehicleLocationToSetAfterReset = StandardCords.GetCordsPosition(fromES2.RoverLocationToSetAfterReset);
        roverReset.VehicleRotationToSetAfterReset = fromES2.RoverRotationToSetAfterReset;
        roverReset.TrailerPositionToSetAfterReset = StandardCords.GetCordsPosition(fromES2.TrailerLocationToSetAfterReset);
        roverReset.TrailerRotationToSetAfterReset = fromES2.TrailerRotationToSetAfterReset;
        roverReset.CanResetVehicle = fromES2.CanResetRover;
        roverReset.CanResetTrailer = fromES2.CanResetTrailer;
        roverReset.LastVehicleLocation = StandardCords.GetCordsPosition(fromES2.LastRoverLocation);
        roverReset.LastVehicleRotation = fromES2.LastRoverRotation;
        roverReset.LastTrailerLocation = StandardCords.GetCordsPosition(fromES2.LastTrailerLocation);
        roverReset.LastTrailerRotation = fromES2.LastTrailerRotation;
        roverReset.IsLastVehicleLocationAndRotationSet = fromES2.IsLastRoverLocationAndRotationSet;
        roverReset.IsLastTrailerLocationAndRotationSet = fromES2.IsLastTrailerLocationAndRotationSet;
    }

    void Load_V4(RoverDataES2_V20 fromES2)
    {
        // The main position is read back through GetRelativePosition, which is the opposite
        // pairing to the reset fields. The saving constructor stores it through GetCordsPosition.
        var position = StandardCords.GetRelativePosition(fromES2.position);
        transform.position = new Vector3(position.x, position.y, position.z);
        transform.rotation = fromES2.rotation;

        if (fromES2.driving)
        {
            // If no RoverEnabler child is found, or the call fails, the error is swallowed and the
            // load goes on without entering the rover.
            try
            {
                GetComponentInChildren<RoverEnabler>().interactRoverFromLoad(GameController.LocalPlayer);
            }
            catch { }
        }
        try
        {
            GetComponentInChildren<RoverEnabler>().ChangeIsKinematic(true);
        }
        catch { }

        CM.CrainOpenValue = fromES2.CrainOpenValue;
        CM.CrainRotation = fromES2.CrainRotation;
        CM.CrainHeight = fromES2.CrainHeight;
        CM.CrainHeight2 = fromES2.CrainHeight2;
        CM.GrabberOpenValue = fromES2.GrabberOpenValue;
        CM.EndHeight = fromES2.EndHeight;
        CM.EndRotation = fromES2.EndRotation;

        // Lights are toggled by index, so the saved flags must follow the same order as RPC.lights
        // had when saving, with up to 6 entries from the record's default size.
        for (int i = 0; i < fromES2.activeLights.Length; i++)
        {
            if (fromES2.activeLights[i])
                CM.RPC.toogleLight(i);
        }
        if (fromES2.craneCameraActive)
            CM.RPC.toogleCraneCamera();
        if (fromES2.rearCameraActive) CM.RPC.toogleBackCamera();
        // The saved int is cast back to CrainEnd. The poster is then refreshed from the static
        // ChangeRoverBit.actualUseEnd, which is read after Change.
        _roverChangeBit.Change((CrainEnd)fromES2.endType);
        RoverChangeBitController.Instance.changePoster(ChangeRoverBit.actualUseEnd);

        // The saved list replaces the one Start built. Every flagged item is hidden, so the saved
        // list must be no longer than pickupCupboardItems.
        itemsIsPickup = fromES2.itemsIsPickup;
        for (int i = 0; i < itemsIsPickup.Count; i++)
        {
            if (itemsIsPickup[i])
                pickupCupboardItems[i].SetActive(false);
        }

        // The upgrades are restored before the saved energy and oxygen values are set.
        oxygenUpgrade.OnLoad(fromES2.oxygenUpgrade);
        powerUpgrade.OnLoad(fromES2.powerUpgrade);
        CM._roverEnabler.batteryController.SetCurrentEnergyInRover(fromES2.powerStoreValue);

        // A battery level of exactly 0 after restoring raises looseAllEnergy. The null-conditional
        // call does nothing when there are no listeners.
        if (CM._roverEnabler.batteryController.GetBatteryLevel() == 0)
            CM._roverEnabler.batteryController.looseAllEnergy?.Invoke();
        OxygenDevice.setActualStore(fromES2.oxygenStoreValue);
        RDC.dirtLevel = fromES2.dirtValue;
        RDC.changeMaterialParams();
        // The crane is forced into place only after all crane values above have been assigned.
        CM.forceSetCrain();
        carryRigidbodies.OnLoad(fromES2.carryRigidbodies);
    }


    [ContextMenu("LOAD")]
    void LoadGame()
    {
        try
        {
            // SaveVersion is nullable, and a null version is read as the newest format for both
            // the battery and rover records.
            int? loadedVersion = DataManager.Instance.SaveFileManager.SaveVersion;
            if (ES2.Exists("GameData?tag=RoverBatteries"))
            {
                if (loadedVersion != null)
                {
                    // Battery records below version 33 use the older type. For example, version 25
                    // loads RoverBatteryDataES2 and version 33 loads RoverBatteryDataES2_V33.
                    if (loadedVersion < 33)
                    {
                        RoverBatteryDataES2 dataES2_V20 = ES2.Load<RoverBatteryDataES2>("GameData?tag=RoverBatteries");
                        CM._roverEnabler.batteryController.SetData(dataES2_V20);
                    }
                    else
                    {
                        RoverBatteryDataES2_V33 dataES2_V33 = ES2.Load<RoverBatteryDataES2_V33>("GameData?tag=RoverBatteries");
                        CM._roverEnabler.batteryController.SetData(dataES2_V33);
                    }
                }
                else
                {
                    RoverBatteryDataES2_V33 dataES2_V33 = ES2.Load<RoverBatteryDataES2_V33>("GameData?tag=RoverBatteries");
                    CM._roverEnabler.batteryController.SetData(dataES2_V33);
                }
            }

           
            if (ES2.Exists("GameData?tag=Rover"))
            {
                RoverDataES2_V40 dataES2_V40;
                if (loadedVersion != null)
                {
                    // Versions below 20 load V10, convert it to V20 and return after Load_V20, so
                    // the V32 reset arrays and V40 toggles are not applied. Versions 20 to 31
                    // convert V20 to V32 to V40, versions 32 to 39 convert V32 to V40, and version
                    // 40 or later loads V40 directly. For example, version 35 loads a V32 record
                    // and wraps it in V40.
                    if (loadedVersion < 20)
                    {
                        RoverDataES2_V20 dataES2_V20 = new RoverDataES2_V20(ES2.Load<RoverDataES2_V10>("GameData?tag=Rover"));
                        Load_V20(dataES2_V20);
                        return;
                    }
                    else if (loadedVersion < 32)
                    {
                        dataES2_V40 = new RoverDataES2_V40(new RoverDataES2_V32(ES2.Load<RoverDataES2_V20>("GameData?tag=Rover")));
                    }
                    else if (loadedVersion < 40)
                    {
                        dataES2_V40 = new RoverDataES2_V40(ES2.Load<RoverDataES2_V32>("GameData?tag=Rover"));
                    }
                    else
                    {
                        dataES2_V40 = ES2.Load<RoverDataES2_V40>("GameData?tag=Rover");
                    }
                }
                else
                {
                    dataES2_V40 = ES2.Load<RoverDataES2_V40>("GameData?tag=Rover");
                }

                Load_V40(dataES2_V40);
            }
        }
        catch (System.Exception e)
        {
            // An exception stops the load at the point it was thrown, so state applied before that
            // point stays.
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void DisableRover()
    {
        StartCoroutine(DisableRover2());
    }

    /// <summary>
    /// The body becomes kinematic 3 seconds after the coroutine starts.
    /// </summary>
    private IEnumerator DisableRover2()
    {
        yield return new WaitForSeconds(3f);
        GetComponent<Rigidbody>().isKinematic = true;
    }

    void SaveGame()
    {
        try
        {
            // The battery record is built before the rover record. The two are saved under
            // separate tags, which LoadGame reads back independently.
            RoverBatteryDataES2_V33 batteryData = new RoverBatteryDataES2_V33(CM._roverEnabler.batteryController);
            // CCDrivenController is searched for including inactive children, and the result is
            // passed as the constructor's driving argument.
            ES2.Save(new RoverDataES2_V40(transform, GetComponentInChildren<CCDrivenController>(true), CM, CM.RPC, RDC, roverReset, this), "GameData?tag=Rover");
            ES2.Save(batteryData, "GameData?tag=RoverBatteries");
        }
        catch (System.Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    /// <summary>
    /// On load finish, the battery display is refreshed and the low-battery messages are checked
    /// once the loaded energy is in place.
    /// </summary>
    private void StartGame()
    {
        CM._roverEnabler.batteryController.RefreshBatteryInfo(true);
        CM._roverEnabler.CheckLowBatteryMessages();
    }

    /// <summary>
    /// The index must lie within itemsIsPickup, which has as many entries as pickupCupboardItems
    /// after Start.
    /// </summary>
    public void PickItem(int index)
    {
        itemsIsPickup[index] = true;
    }

    public void AddOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
    {
        OxygenExtension++;
        // Capacity grows by the part's Default durability. Outside loading, the current store also
        // grows by its Current value. For example, max 100 plus a part with Default 50 and Current
        // 20 gives max 150 and adds 20 to the store.
        var durability = DBP.ItemToAdd.GetPropertyValue("Durability").Float;
        OxygenDevice.maxStoreValue += durability.Default;
        // During a load the current store is not increased, so the saved total later set by
        // Load_V4 is not counted twice.
        if (!DataManager.isLoadData)
        {
            OxygenDevice.setActualStore(OxygenDevice.getActualStore() + durability.Current);
        }
        CM.RPC.enableOxygenExt(OxygenExtension);
        CM.RPC.setOxygenLevel();
    }

    public void RemoveOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
    {
        OxygenExtension--;
        var durability = DBP.ItemToAdd.GetPropertyValue("Durability");
        var durabilityItem = durability.Float;
        float actualStore = OxygenDevice.getActualStore();
        // The removed part takes up to its Default from the current store, and that amount is
        // written back to the item's durability. For example, a store of 70 with Default 50 gives
        // the part 50 and leaves 20. A store of 30 gives the part 30 and leaves 0.
        durabilityItem.Current = Mathf.Clamp(actualStore, 0, durabilityItem.Default);
        durability.SetValue(ItemProperty.Type.Float, durabilityItem);
        OxygenDevice.setActualStore(actualStore - durabilityItem.Current);
        OxygenDevice.maxStoreValue -= durabilityItem.Default;
        CM.RPC.enableOxygenExt(OxygenExtension);
        CM.RPC.setOxygenLevel();
    }

    public void AddPowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
    {
        PowerExtension++;
        CM.RPC.enableBatteryExt(PowerExtension);
        // The battery controller receives the part and its socket index, and the counter is raised
        // first.
        CM._roverEnabler.batteryController.BatteryAdded(DBP, socketIndex);
    }

    public void RemovePowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
    {
        PowerExtension--;
        CM.RPC.enableBatteryExt(PowerExtension);
        // The counter is lowered before the battery controller is told which socket's part was
        // removed.
        CM._roverEnabler.batteryController.BatteryRemoved(DBP, socketIndex);
    }

    public void EnableDustMask()
    {
        dustMask.SetActive(true);
    }

    public void DisableDustMask()
    {
        dustMask.SetActive(false);
    }
}
