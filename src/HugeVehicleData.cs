/*
 * Keeps a large vehicle's cupboard pickups, upgrades, oxygen store and carried bodies in step with
 * DataManager's new-game, save and load events. Start subscribes the handlers and seeds the
 * defaults: no cupboard item picked and oxygen at half capacity. A new game snaps the vehicle to
 * the terrain and fits two oxygen upgrade items. Save and load use the ES2 rover record and
 * convert positions between the scene and StandardCords.
 */
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.SaveLoadModSystem;
using Evlemex.OpenCoop;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

public partial class HugeVehicleData : MonoBehaviour {
    public List<GameObject> pickupCupboardItems;
    [HideInInspector] public List<bool> itemsIsPickup = new List<bool>();

    public SingleWaterDevice oxygenDevice;
    public int oxygenExtension = 0;
    public int powerExtension = 0;
    public Transform oxygenExtensionParent;
    public Transform powerExtensionParent;

    [SerializeField] protected DragBuilderStatic oxygenUpgrade;
    public DragBuilderStatic OxygenUpgrade { get { return oxygenUpgrade; } }

    [SerializeField] protected DragBuilderStatic powerUpgrade;
    public DragBuilderStatic PowerUpgrade { get { return powerUpgrade; } }

    [SerializeField] protected CarryRigidbodies carryRigidbodies;
    public CarryRigidbodies CarryRigidbodies { get { return carryRigidbodies; } }

    [SerializeField] protected GameObject dustMask;


    protected virtual void Start() {
        DataManager.OnNewGame += NewGame;
        DataManager.OnSaveData += SaveGame;
        DataManager.OnLoadData += LoadGame;
        DataManager.OnLoadFinish += StartGame;

        if (DataManager.isLoadData || DataManager.createNewGame) {
            GetComponent<Rigidbody>().isKinematic = true;
        }

        // One flag per cupboard item, index-aligned with pickupCupboardItems.
        for (int i = 0; i < pickupCupboardItems.Count; i++) {
            itemsIsPickup.Add(false);
        }

        // Half-full default; a load later overwrites it with the saved value.
        oxygenDevice.setActualStore(oxygenDevice.getMaxStore() / 2f);
    }


    protected virtual void OnDestroy() {
        DataManager.OnNewGame -= NewGame;
        DataManager.OnSaveData -= SaveGame;
        DataManager.OnLoadData -= LoadGame;
        DataManager.OnLoadFinish -= StartGame;
        DataManager.OnLoadFinish -= DisableRover;
    }


    void NewGame() {
        RaycastHit hit;

        // Casts down up to 100 and sets the vehicle on the terrain, raised by 0.25.
        UltimateSurvival.Extensions.SnapToTerrainOnlyDown(transform, 100, out hit, new Vector3(0, 0.25f, 0));

        oxygenUpgrade.CreateItemOnSocket(0, 0);
        oxygenUpgrade.CreateItemOnSocket(1, 0);
    }


    [ContextMenu("LOAD")]
    protected void LoadGame() {
        // When no record exists nothing is restored, so the defaults from Start remain.
        if (ES2.Exists("GameData?tag=Rover")) {
            Load_V4();
        }
    }


    /// <summary>
    /// Restores what this class holds from the rover record: pose, picked cupboard items,
    /// upgrades, stored oxygen and carried bodies.
    /// </summary>
    protected void Load_V4() {
        var fromES2 = ES2.Load<RoverDataES2_V20>("GameData?tag=Rover");
        // Saved coordinates are absolute and are converted into the current shifted scene frame.
        var position = StandardCords.GetRelativePosition(fromES2.position);
        transform.position = new Vector3(position.x, position.y, position.z);
        transform.rotation = fromES2.rotation;

        // The saved list replaces the defaults, and its indexes must match pickupCupboardItems;
        // each item flagged as picked is hidden.
        itemsIsPickup = fromES2.itemsIsPickup;
        for (int i = 0; i < itemsIsPickup.Count; i++) {
            if (itemsIsPickup[i])
                pickupCupboardItems[i].SetActive(false);
        }

        oxygenUpgrade.OnLoad(fromES2.oxygenUpgrade);
        powerUpgrade.OnLoad(fromES2.powerUpgrade);
        oxygenDevice.setActualStore(fromES2.oxygenStoreValue);
        carryRigidbodies.OnLoad(fromES2.carryRigidbodies);
    }


    /// <summary>
    /// Writes the rover record's fields that this class holds; the rest keep their defaults, and
    /// the trash arrays are empty, as RoverData writes them for a rover that is not destroyed.
    /// </summary>
    protected void SaveGame() {
        ES2.Save(new RoverDataES2_V20 {
            position = new CordsES2(StandardCords.GetCordsPosition(transform.position)),
            rotation = transform.rotation,
            trashPositions = new CordsES2[] { },
            trashRotations = new Vector3[] { },
            itemsIsPickup = itemsIsPickup,
            oxygenStoreValue = oxygenDevice.getActualStore(),
            oxygenUpgrade = oxygenUpgrade.OnSave(),
            powerUpgrade = powerUpgrade.OnSave(),
            carryRigidbodies = carryRigidbodies.OnSave()
        }, "GameData?tag=Rover");
    }


    /// <summary>
    /// RoverData refreshes its battery here; this vehicle holds no battery, so nothing is left to start.
    /// </summary>
    protected void StartGame() {
    }


    protected void DisableRover() {
        // The rigidbody becomes kinematic three seconds after this call, not at once.
        StartCoroutine(DisableRover2());
    }


    protected IEnumerator DisableRover2() {
        yield return new WaitForSeconds(3);
        GetComponent<Rigidbody>().isKinematic = true;
    }


    /// <summary>
    /// The index must be valid for itemsIsPickup; the item's object is not hidden here.
    /// </summary>
    public void PickItem(int index) {
        itemsIsPickup[index] = true;
    }


    public void EnableDustMask() {
        dustMask.SetActive(true);
    }


    public void DisableDustMask() {
        dustMask.SetActive(false);
    }
}
