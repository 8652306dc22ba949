using System.Linq;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Tools.Detonating;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J82: RocketTargetController pairs a meteor with the nearest launcher that has rockets and power, within
/// maxDistanceToShotTarget; a meteor below minTargetY is given up; a launcher loaded later takes a waiting meteor. The
/// launchers are built by the player (placed, then built with the building tool: OnBuildComplete), powered on the clock's
/// 10-minute tick by cables from the outlet of a base room a generator feeds, and loaded at their supply point with a crate
/// of rockets the player carries. Each aimed launcher turns to its meteor and shoots; where its rocket meets the meteor the
/// engine's contact (Rocket.OnCollisionEnter) sets it off, and the blast's overlap finds the meteor and destroys it. Start:
/// the game's Meteor launched (StartMeteor, as the weather system launches it).</summary>
public class J82_RocketLauncher : EngineTest
{
    [Fact]
    public void NearestArmedPoweredLauncherShootsItsMeteorDown()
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

        var meteor = At(new Vector3(-30, 1000, 0));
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

        // The launchers turn and shoot; where a rocket meets its meteor (the engine's contact), the meteor is gone a frame later.
        int hits = 0;
        for (int frame = 0; frame < 1500 && hits < 2; frame++)
        {
            Frames(1);
            foreach (var target in new[] { meteor, second })
            {
                var body = target ? target.GetComponent<Collider>() : null;
                var rocket = body ? Object.FindObjectsOfType<Rocket>().Select(r => r.GetComponent<Collider>()).FirstOrDefault(r => r.bounds.Intersects(body.bounds)) : null;
                if (rocket == null) continue;
                PhysicsMessages.CollisionEnter(rocket, body);
                Frames(1);
                Assert.True(target == null, "the blast left " + body.name);
                hits++;
            }
        }
        Assert.Equal(2, hits);
        Assert.Equal(2, near.AmmoAmount);
        Assert.Equal(1, empty.AmmoAmount);
        Assert.Equal(new IRocketAimTarget[] { low }, controller.targets);
        Assert.Equal(3, removed);
        Assert.DoesNotContain(Log.Skip(logged), l => l.Contains("Exception"));
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the building holder made its NPC controller: nothing threw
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
        Set(launcher, "shotPeriod", 2f);
        Set(launcher, "launchTime", 0.5f);
        Set(launcher, "suppliedRocketModels", new[] { BuildingPieces.Child(go, "Rocket0"), BuildingPieces.Child(go, "Rocket1"), BuildingPieces.Child(go, "Rocket2") });
        // Its rocket: body, flame, blast; up to 100 m/s in a second, its engine burning 30 s.
        var rocket = RocketOn(BuildingPieces.Child(go.transform.parent.gameObject, "LauncherRocket"), ("powerTime", 30f), ("rotationAlignmentSpeed", 20f));
        Set(launcher, "rocketPrefab", rocket);
        GameScene.Deserialized(go);
        return piece;
    }

    /// <summary>The player places the launcher (looking 6 m ahead) and builds it with the building tool.</summary>
    /// <summary>A rocket as its prefab holds it on <paramref name="go"/>: body, pickup, flame, blast; up to 100 m/s in a
    /// second, with the given engine fields.</summary>
    internal static Rocket RocketOn(GameObject go, params (string, float)[] fields)
    {
        go.AddComponent<CapsuleCollider>();
        var pickup = go.AddComponent<ItemPickup>();
        pickup.m_DefaultItem = "Rocket";
        var rocket = go.AddComponent<Rocket>();
        Set(rocket, "rocketObject", go);
        Set(rocket, "pickup", pickup);
        Set(rocket, "body", go.AddComponent<Rigidbody>());
        Set(rocket, "particleObject", BuildingPieces.Child(go, "Flame"));
        Set(rocket, "groundTransform", go.transform);
        var blast = BuildingPieces.Child(go, "Explosion");
        blast.SetActive(false);
        Set(rocket, "expEff", blast.AddComponent<ExplosionEffect>());
        foreach (var (field, value) in new[] { ("speedStart", 20f), ("speedEnd", 100f), ("accelerationTime", 1f) }.Concat(fields))
            Set(rocket, field, value);
        GameScene.Deserialized(go);
        return rocket;
    }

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

    /// <summary>A meteor as its prefab holds it (its fire, trail and rocks), launched at <paramref name="pos"/>.</summary>
    static Meteor At(Vector3 pos)
    {
        var go = new GameObject("meteor");
        go.transform.position = pos;
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>().radius = 2f;
        var meteor = go.AddComponent<Meteor>();
        var fire = BuildingPieces.Child(go, "Fire");
        BuildingPieces.Child(fire, "Particles").AddComponent<ParticleSystem>();
        BuildingPieces.Child(fire, "Glow").SetActive(false);
        meteor.lightPoint = BuildingPieces.Child(fire, "Light").AddComponent<Light>();
        BuildingPieces.Child(go, "Trail");
        meteor.GroupPicableRocks = BuildingPieces.Child(go, "Rocks");
        meteor.StartMeteor(null);
        return meteor;
    }
}
