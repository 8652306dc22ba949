using System.Linq;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Tools.Detonating;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J82: RocketTargetController pairs a meteor with the nearest launcher that has rockets and power, within
/// maxDistanceToShotTarget; a meteor below minTargetY is given up; a meteor a rocket damaged leaves the targets; a launcher
/// loaded later takes a waiting meteor. The launchers are built by the player (placed, then built with the building tool:
/// OnBuildComplete), powered on the clock's 10-minute tick by cables from the outlet of a base room a generator feeds, and
/// loaded at their supply point with a crate of rockets the player carries. Start: the game's Meteor launched (StartMeteor, as the weather system
/// launches it).</summary>
public class J82_RocketLauncher : EngineTest
{
    [Fact]
    public void NearestArmedPoweredLauncherIsAimed()
    {
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        scene.AddItem("Rocket", 271, 3, new ItemProperty.Value("Activated", ItemProperty.Type.Bool, false));
        Assert.True(scene.Backpack.TryAddItem(steel, 10, out _));
        var prefab = Prefab(steel);
        var far = Built(scene, prefab, new Vector3(0, 0, 0));       // 1000 away: not strictly closer than max
        var near = Built(scene, prefab, new Vector3(0, 200, 0));    // 800 away
        var empty = Built(scene, prefab, new Vector3(0, 900, 0));   // closest, but no rockets
        var dark = Built(scene, prefab, new Vector3(0, 950, 0));    // closest, but no power
        Assert.False(near.HasPower);
        // A base room fed by a generator; three launchers cabled to its outlet.
        var room = GameScene.Room("Base");
        var grid = room.GetComponent<SinglePowerDevice>();
        grid.isConsume = true;
        grid.valuePerHour = 0f;
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        room.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(2);
        GameScene.Cable(GameScene.Generator(12f), grid);
        foreach (var powered in new[] { far, near, empty }) GameScene.Cable(grid, Get<SinglePowerDevice>(powered, "powerDevice"), outlet: true);
        MainTimeControler.MinuteUpdate(10, 8);
        Frames(10);
        Assert.True(near.HasPower);
        Assert.False(dark.HasPower);
        foreach (var armed in new[] { far, near, dark }) Supply(scene, armed, 3);
        Assert.Equal(3, near.AmmoAmount);
        int logged = Log.Count;

        var meteor = At(new Vector3(0, 1000, 0));
        Assert.True(meteor.IsAimed);
        Assert.Same(meteor.Transform, near.AimTarget);
        Assert.Null(far.AimTarget);
        Assert.Null(empty.AimTarget);
        Assert.Null(dark.AimTarget);

        // A second meteor: the near launcher is taken, the far one is exactly at the max, so nobody is free.
        var controller = RocketTargetController.Instance;
        var second = At(new Vector3(0, 1000, 0));
        Assert.False(second.IsAimed);
        Assert.Equal(1, controller.NumberOfActiveTargets());

        // A meteor below minTargetY is given up (marked aimed) and no launcher takes it.
        int removed = 0;
        controller.OnRemove += () => removed++;
        var low = At(new Vector3(0, 650, 0));
        Assert.True(low.IsAimed);
        Assert.Equal(1, removed);

        // The empty launcher loaded: the waiting meteor gets it.
        Supply(scene, empty, 2);
        Assert.Equal(2, empty.AmmoAmount);
        Assert.True(second.IsAimed);
        Assert.Same(second.Transform, empty.AimTarget);
        Assert.Equal(0, controller.NumberOfActiveTargets());

        // A rocket's hit (the explosion's overlap finding the meteor) takes it out of the targets and destroys it.
        second.OnRocketDamage();
        Frames(1);
        Assert.DoesNotContain(second, controller.targets);
        Assert.Equal(2, removed);
        Assert.True(second == null);
        Assert.DoesNotContain(Log.Skip(logged), l => l.Contains("Exception"));
    }

    /// <summary>The launcher as its prefab holds it: a piece built from one steel, drawing 2 kW/h, its supply point, barrel,
    /// two aimers with the pistons between them, three rocket models and the prefab of its rockets.</summary>
    static BuildingPiece Prefab(ItemData steel)
    {
        var piece = BuildingPieces.StepByStep("RocketLauncher", steel, 1);
        var go = piece.gameObject;
        var power = go.AddComponent<SinglePowerDevice>();
        power.isConsume = true;
        power.valuePerHour = 2f;
        var launcher = go.AddComponent<RocketLauncher>();
        Set(launcher, "powerDevice", power);
        Set(launcher, "BSBS", go.GetComponent<BuildStepByStep>());
        var supply = BuildingPieces.Child(go, "Supply");
        supply.AddComponent<BoxCollider>();
        Set(launcher, "supplier", supply.AddComponent<RocketLauncherSupplier>());
        Set(launcher, "shotBarrel", BuildingPieces.Child(go, "Barrel").transform);
        Set(launcher, "aimers", new[] {
            new RocketLauncher.Aimer { Source = BuildingPieces.Child(go, "Base").transform, AlignY = true, AlignmentSpeed = 30f, AlignmentAngle = 1f },
            new RocketLauncher.Aimer { Source = BuildingPieces.Child(go, "Tube").transform, AlignX = true, AlignmentSpeed = 30f, AlignmentAngle = 1f } });
        launcher.pistonA = BuildingPieces.Child(go, "PistonA").transform;
        launcher.pistonB = BuildingPieces.Child(go, "PistonB").transform;
        Set(launcher, "maxAmountOfAmmo", 3);
        Set(launcher, "suppliedRocketModels", new[] { BuildingPieces.Child(go, "Rocket0"), BuildingPieces.Child(go, "Rocket1"), BuildingPieces.Child(go, "Rocket2") });
        var rocket = BuildingPieces.Child(go.transform.parent.gameObject, "LauncherRocket").AddComponent<Rocket>();
        Set(rocket, "rocketObject", rocket.gameObject);
        Set(launcher, "rocketPrefab", rocket);
        GameScene.Deserialized(go);
        return piece;
    }

    /// <summary>The player places the launcher (looking 6 m ahead) and builds it with the building tool.</summary>
    static RocketLauncher Built(GameScene scene, BuildingPiece prefab, Vector3 at)
    {
        var piece = BuildingPieces.Place(scene, prefab, at - new Vector3(0, 0, 6));
        Assert.True(piece.GetComponent<BuildStepByStep>().TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f));
        Frames(10);
        Assert.Equal(PieceState.Builded, piece.State);
        return piece.GetComponent<RocketLauncher>();
    }

    /// <summary>The player, carrying a crate of rockets, uses the launcher's supply point.</summary>
    static void Supply(GameScene scene, RocketLauncher launcher, int rockets)
    {
        var crate = new GameObject("RocketCrate");
        crate.SetActive(false);
        var pickup = crate.AddComponent<ItemPickup>();
        pickup.m_DefaultItem = "Rocket";
        pickup.m_DefaultAmount = rockets;
        var rocket = crate.AddComponent<Rocket>();
        Set(rocket, "pickup", pickup);
        Set(rocket, "rocketObject", crate);
        GameScene.Deserialized(crate);
        crate.SetActive(true);
        scene.Player.SelectedDragableObject.Set(pickup);   // held
        launcher.Supplier.OnInteract(scene.Player);
        scene.Player.SelectedDragableObject.Set(null);
    }

    static Meteor At(Vector3 pos)
    {
        var go = new GameObject("meteor");
        go.transform.position = pos;
        go.AddComponent<Rigidbody>();
        var meteor = go.AddComponent<Meteor>();
        meteor.StartMeteor(null);
        return meteor;
    }
}
