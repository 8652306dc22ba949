using Evlemex.OccupyMars.Rover;
using PELLANOR.NPhysics;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Powertrain;
using PELLANOR.WheelController3D;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>J83: a vehicle's VehicleReset records a grounded pose every 5 s once the vehicle has moved over 10 units
/// since the last, and the recovery (FindPositionVehicle, the reset key's call) puts the vehicle back on the newest
/// recorded pose; a vehicle at speed is refused. Start: CheckLocation as a vehicle's enabler calls it on entering,
/// the vehicle moved by hand (the physics step is not run).</summary>
public class J83_VehicleRecovery : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; DataManager.isLoadData = false; base.Dispose(); }

    [Fact]
    public void RecoveryPutsTheVehicleOnTheNewestPose()
    {
        GameScene.Build();
        var go = new GameObject("Quad");
        go.AddComponent<Rigidbody>();
        go.AddComponent<NRigidbody>();
        var vc = go.AddComponent<VehicleController>();
        foreach (var _ in new[] { 0, 1, 2, 3 })
            vc.powertrain.wheels.Add(new WheelComponent { wheelController = go.AddComponent<WheelController>() });
        foreach (var wheel in vc.Wheels) wheel.wheelController.isGrounded = true;
        var reset = go.AddComponent<VehicleReset>();
        reset.vehicle = go.transform;
        reset.vehicleVC = vc;
        Frames(1);

        reset.CheckLocation();
        go.transform.position = new Vector3(20, 1, 0);
        go.transform.rotation = Quaternion.Euler(0, 90, 0);
        for (int i = 0; i < 6; i++) EngineHost.Frame(1f);   // a pose recorded at the 5 s tick
        go.transform.position = new Vector3(25, 1, 0);        // 5 from it: not recorded again
        for (int i = 0; i < 11; i++) EngineHost.Frame(1f);
        go.transform.position = new Vector3(60, 1, 0);        // 35 from it: recorded
        go.transform.rotation = Quaternion.Euler(0, 180, 0);
        for (int i = 0; i < 6; i++) EngineHost.Frame(1f);
        reset.StopCheckLocation();

        // Overturned somewhere else: at speed the recovery is refused, stopped it goes back to the newest pose.
        go.transform.position = new Vector3(80, 3, 10);
        go.transform.rotation = Quaternion.Euler(0, 0, 170);
        vc.Speed = 12f;
        Assert.Equal(-1, reset.FindPositionVehicle());
        Assert.Equal(new Vector3(80, 3, 10), go.transform.position);
        vc.Speed = 0f;
        Assert.Equal(9, reset.FindPositionVehicle());
        Assert.Equal(new Vector3(60, 1, 0), go.transform.position);
        Assert.Equal(180f, go.transform.rotation.eulerAngles.y, 1);
        Assert.Equal(new Vector3(20, 1, 0), StandardCords.GetRelativePosition(reset.VehicleCords[8]));
        Assert.Equal(Vector3.zero, reset.VehicleCords[7].position);
        Assert.False(reset.CanResetVehicle);
    }

    /// <summary>J83: two quads spawned (VehiclesSpawner.SpawnLightVehicle, as a finished vehicle build calls it) register in
    /// VehiclesManager under their ids, the first one ridden (unlocked); the game saved and loaded (SaveFileManager.LoadGame),
    /// the manager spawns them again from the quad prefab under the same ids, where they were; the hangar's
    /// HangarVehiclesResetter lists the unlocked quad and ResetVehicle moves it to the bay (nothing picked: nothing moves;
    /// the other quad or the rover parked in the bay: refused).</summary>
    [Fact]
    public void TwoQuadsAreSavedAndReloadedUnderTheirIds()
    {
        var prefabs = new GameObject("Prefabs");   // assets: kept out of the scenes
        prefabs.SetActive(false);
        Object.DontDestroyOnLoad(prefabs);
        var prefab = J71_LightVehicle.Quad();
        prefab.transform.SetParent(prefabs.transform, false);
        prefab.SetActive(true);
        var game = GameScene.NewFreePlay(false);
        J71_LightVehicle.Rider(game);
        var freeplay = EngineHost.SceneBuilders["Freeplay"];   // the free play scene's spawner holds the quad prefab
        EngineHost.SceneBuilders["Freeplay"] = s => { freeplay(s); Set(Object.FindObjectOfType<VehiclesSpawner>(), "quadPrefab", prefab); };
        Set(MonoSingleton<VehiclesSpawner>.Instance, "quadPrefab", prefab);
        var first = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.Quad, new Vector3(10, 0, 5), Quaternion.identity, false);
        var second = MonoSingleton<VehiclesSpawner>.Instance.SpawnLightVehicle(VehicleType.Quad, new Vector3(-20, 0, 8), Quaternion.Euler(0, 90, 0), false);
        Frames(3);
        var manager = game.GameControllerSecond.VehiclesManager;
        int a = first.GetReference<LightVehicleData>().VehicleId, b = second.GetReference<LightVehicleData>().VehicleId;
        Assert.NotEqual(a, b);
        Assert.True(manager.TryGetLightVehicle(b, out var found) && found == second);
        var ride = first.GetReference<LightVehicleEnabler>();   // the player rides the first quad: it is unlocked
        ride.EnableVehicle();
        ride.DisableVehicle();
        Frames(2);

        var dm = DataManager.Instance;
        dm.SaveFileManager.SetSaveData("Two quads", "1 Two quads");
        dm.SaveFileManager.SaveGame();
        var loaded = GameScene.OnNextLoad();
        Assert.True(dm.SaveFileManager.LoadGame());
        Frames(30);

        manager = loaded.GameControllerSecond.VehiclesManager;
        Assert.NotSame(game.GameControllerSecond.VehiclesManager, manager);
        Assert.True(manager.TryGetLightVehicle(a, out var quadA));
        Assert.True(manager.TryGetLightVehicle(b, out var quadB));
        Assert.Equal(new Vector3(10, 0, 5), quadA.transform.position);
        Assert.Equal(new Vector3(-20, 0, 8), quadB.transform.position);
        Assert.Equal(2, manager.LightVehicles.Count);

        // The hangar's reset panel lists the ridden (unlocked) quad; nothing picked, the reset does nothing; the quad
        // picked, it goes to the bay.
        var hangar = new GameObject("HangarPanel");
        hangar.SetActive(false);
        var resetter = hangar.AddComponent<HangarVehiclesResetter>();
        GameScene.Parts(resetter, "vehicleSpawnPosition", "trailerSpawnPosition", "selectVehicleToResetButtonsParent", "resetButton", "tabGroupHangarGantryVehicles");
        GameScene.Parts(Get<Evlemex.OccupyMars.BuildingsUI.TabGroupHangarGantryVehicles>(resetter, "tabGroupHangarGantryVehicles"), "selectedTabTitle", "buttonKeepSelectedStatus");
        var gantry = new GameObject("HangarGantry");   // the bay's box, around the spawn point
        gantry.transform.position = new Vector3(100, 1, 50);
        gantry.AddComponent<BoxCollider>().size = new Vector3(4, 2, 6);
        Set(resetter, "hangarGantry", gantry.AddComponent<Evlemex.OccupyMars.HangarGantry>());
        var button = new GameObject("SelectVehicle", typeof(UnityEngine.UI.Button)).AddComponent<SelectVehicleToResetButton>();
        button.transform.SetParent(prefabs.transform, false);
        GameScene.Parts(button, "image", "text");
        Set(resetter, "selectVehicleToResetButtonPrefab", button);
        Get<Transform>(resetter, "vehicleSpawnPosition").position = new Vector3(100, 0, 50);
        GameScene.Deserialized(hangar);
        hangar.SetActive(true);
        Frames(1);
        resetter.ResetVehicle();
        Assert.Equal(new Vector3(10, 0, 5), quadA.transform.position);
        resetter.ShowUnlockedVehicles();
        Assert.Single(resetter.SelectVehicleToResetButtons);
        quadB.transform.position = new Vector3(101, 0, 48);   // the other quad parked in the bay: refused
        resetter.ResetVehicle();
        Assert.Equal(new Vector3(10, 0, 5), quadA.transform.position);
        quadB.transform.position = new Vector3(-20, 0, 8);
        var rover = J98_RemoteRover.Rover(loaded).transform.parent;   // the rover parked in the bay, met by its body's child collider: refused
        rover.position = new Vector3(100, 0, 50);
        resetter.ResetVehicle();
        Assert.Equal(new Vector3(10, 0, 5), quadA.transform.position);
        rover.position = new Vector3(-40, 0, 0);
        resetter.ResetVehicle();
        Assert.Equal(new Vector3(100, 0, 50), quadA.transform.position);
        Assert.Equal(new Vector3(-20, 0, 8), quadB.transform.position);
    }
}
