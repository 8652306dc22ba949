/*
 * Prepares a heavy-rover tutorial scene. StartTutorial spawns a construction from Resources and
 * starts a coroutine that places the rover, trailer and tipper. It then empties the rover battery,
 * refills the rover container, unlocks the welder and hammer tools, attaches the trailer and
 * disables the rover bed collider. That collider stays off until ActivateRoverBedCollider is
 * called. Destroy depends on the rover reference set during StartTutorial, so StartTutorial must
 * have run first.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UnityEngine;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

public class HeavyRoverTutorialSetup : TutorialSetup
{
    [SerializeField]
    [Space(10f)]
    private string kilopowerPrefabName;

    [SerializeField]
    private BaseRockDestroyer rockDestroyer;

    [SerializeField] private Transform kilopowerSpawnTransform;

    [SerializeField] private Transform roverSpawn;
    [SerializeField] private Transform trailerSpawn;
    [SerializeField] private Transform tipperSpawn;
    [SerializeField] private GameObject tipper;

    [SerializeField, Header("Welder building")] private GameObject building;

    private RoverEnabler rover;

    /// <summary>
    /// Static, so every instance shares it; each StartTutorial overwrites it with the newly spawned
    /// piece.
    /// </summary>
    public static BuildingPiece kilopower;

    [HideInInspector]
    public Collider roverBedCollider;

    public override IEnumerator StartTutorial()
    {
        yield return base.StartTutorial();
        this.InitializeRockDisposer();
        MonoSingleton<DisableTabletButtons>.Instance.ToggleButton(TabletButtonType.INVENTORY, false);
        // The piece is parented under its spawn transform after being built at that transform's
        // position and rotation.
        kilopower = this.SpawnConstruction(kilopowerPrefabName, kilopowerSpawnTransform);
        kilopower.transform.parent = kilopowerSpawnTransform;
        // The coroutine runs synchronously up to its first yield, so the rover and trailer are
        // already repositioned when the next line runs.
        StartCoroutine(SpawnRoverAndTrailer());
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        // Drains the battery by its full shown store (with the accumulator upgrade a drain is in
        // shown units) so it starts empty, which matches the low-energy notice added below.
        rover.batteryController.UnChargeBattery(rover.batteryController.GetMaxStoreToShow());
        // The explicit cast throws if the monitor's panel is not a ConteinerInventoryPanel.
        var container = (ConteinerInventoryPanel)rover.transform.parent.GetComponentInChildren<Monitor2>().changePanelToEnable;
        container.ContainerConteiner.RemoveAllItems();
        // Empties the container first, then adds 999 of the item named by that string; the out
        // result is discarded.
        container.ContainerConteiner.TryAddItem("Kabel cienki", 999, out var _);
        RoverChangeBitController.Instance.StartChanging(CrainEnd.transportMode, ChangeRoverBit.activeRoverBit);
        RoverChangeBitController.Instance.RPC.enableTransportModeEmis();
        MonoSingleton<CrainManipulation>.Instance.RPC.DeactivateBackCamera();
        // Only welder and hammer tools are unlocked and activated; every other tool is left as it
        // was.
        foreach (var crainTool in RoverChangeBitController.Instance.GetComponentsInChildren<ChangeRoverBit>())
        {
            if (crainTool.connectType == CrainEnd.welder && crainTool.connectType != CrainEnd.shovel)
            {
                crainTool.UnlockRoverTool(CrainEnd.welder);
                crainTool.Tool.active = true;
            }
            else if (crainTool.connectType == CrainEnd.hamer)
            {
                crainTool.UnlockRoverTool(CrainEnd.hamer);
                crainTool.Tool.active = true;
            }
        }
        // The welder building is optional; when it is assigned, it is forced into the placed
        // state.
        if(building)
        {
            building.GetComponent<BuildingPiece>().SetState(PieceState.Placed);
        }
        rover.Crain.RPC.removeAllNotification();
        rover.Crain.RPC.addNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.lowEnergy));
        this.DisableLargeAntenna();
        // Hitches the rover's trailer through the vehicle's trailer hitch module, using the same
        // tyl object that the next line reads.
        rover.transform.GetComponentInParent<PELLANOR.VehiclePhysics2.VehicleController>().moduleManager.GetModule<TrailerHitchModule>().AttachTrailer(MonoSingleton<CrainManipulation>.Instance._roverEnabler.tyl.GetComponent<PELLANOR.VehiclePhysics2.VehicleController>());
        rover.tyl.GetComponent<Trailer>().isUp = false;
        roverBedCollider = rover.roverBed.GetComponent<BoxCollider>();
        // GetComponent can return null when the bed has no BoxCollider, so disabling is skipped in
        // that case.
        if (roverBedCollider != null)
        {
            roverBedCollider.enabled = false;
        }
        rover.Crain.RPC.isDuringUnload = false;
    }

    protected override void Destroy()
    {
        // Cables are disconnected before the base teardown, while the rover is still reachable.
        rover.powerHubManager.DisconnectAllCables();
        base.Destroy();
    }

    private void InitializeRockDisposer()
    {
        // Wraps the serialized rock destroyer and registers it with ObjectSpawnObserver after
        // initializing it.
        var rd = new Evlemex.OccupyMars.Scripts.CableSystem.RockDisposableComponent(rockDestroyer);
        rd.Initialize();
        ObjectSpawnObserver.AddComponent(rd);
    }

    private void DisableLargeAntenna()
    {
        // Deactivates only the first object whose save key is "campantena"; if none matches,
        // nothing changes.
        foreach (var item in FindObjectsOfType<SimplePositionSave>())
        {
            if (item.Key == "campantena")
            {
                item.gameObject.active = false;
                break;
            }
        }
        
    }

    /// <summary>
    /// Adds each required component of the build stage in its listed amount; TryAddItem's result is
    /// ignored.
    /// </summary>
    public void SetContainerItems(BuldingStages buildStage, ItemContainer container)
    {
        foreach (var item in buildStage.m_RequiredComponents)
        {
            container.TryAddItem(item.m_Components, item.m_ComonentsAmmount);
        }
    }

    /// <summary>
    /// Zeroing velocities and setting maxAngularVelocity to 0 stops the vehicles from spinning
    /// while they are teleported; nothing here restores that maximum. Kinematic mode is turned off
    /// only after 0.2 s. Then a 2.21 s camera blend starts, and two seconds later rover.Dis is
    /// called.
    /// </summary>
    IEnumerator SpawnRoverAndTrailer()
    {
        rover = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
        rover.vehicleController.vehicleRigidbody.velocity = Vector3.zero;
        rover.vehicleController.vehicleRigidbody.maxAngularVelocity = 0f;
        rover.trailer.vehicleRigidbody.velocity = Vector3.zero;
        rover.trailer.vehicleRigidbody.maxAngularVelocity = 0f;
        rover.vehicleController.transform.rotation = roverSpawn.rotation;
        rover.trailer.transform.rotation = roverSpawn.rotation;
        // The rover is lifted 0.5 units along this object's up axis above the spawn point.
        rover.vehicleController.transform.position = roverSpawn.position + transform.up * 0.5f;
        // The trailer is placed 8.557 units behind the spawn along its rotated forward axis. For
        // example, with an identity rotation at the origin it lands at (0, 0, -8.557).
        rover.trailer.transform.position = roverSpawn.position - roverSpawn.rotation * new Vector3(0f, 0f, 8.557f);
        tipper.transform.position = tipperSpawn.transform.position;
        rover.transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;
        rover.transform.parent.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        rover.tyl.GetComponent<Rigidbody>().velocity = Vector3.zero;
        rover.tyl.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        foreach(var item in rover.Renderers)
        {
            item.SetActive(true);
        }
        yield return new WaitForSeconds(0.2f);
        rover.ChangeIsKinematic(false);
        CameraBlend.instance.Init(false, null, 2.21f);
        yield return new WaitForSeconds(2);
        rover.Dis();
    }

    private BuildingPiece SpawnConstruction(string prefabName, Transform spawnTransform)
    {
        // Loads "Buildings/" plus the prefab name; the `as` cast gives null if the asset is
        // missing or is not a GameObject.
        var p = Resources.Load("Buildings/" + prefabName) as GameObject;
        var b = BuildingHelpers.buildObjectFromAnotherScript(p, spawnTransform.position, spawnTransform.eulerAngles, true);
        b.GetComponent<PieceVitals>().m_Resistance = 1;
        return b;
    }

    /// <summary>
    /// Assumes StartTutorial found a BoxCollider on the rover bed.
    /// </summary>
    public void ActivateRoverBedCollider()
    {
        roverBedCollider.enabled = true;
    }
}
