using System.Collections.Generic;
using Buildings.Damage;
using Evlemex.OccupyMars.ElecSubsSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J35: the welder drawn by its hotbar key, the attack button held (PlayerInputHandler → FPTool's hits): each hit on a
/// broken socket (BasePlugSocket.Repair) puts 25 HP in until it works again at 100; each hit on a hull leak
/// (HullDamage.ProcessRepair) puts in 450 HP a second of the frame, until the leak is back in the hull's undamaged list.
/// A room's hull opens leaks as a blast and a further hit take its health (PieceParameters.manageDamageParticle), by the share of health lost.
/// A weld on the room's shell heals it only up to the share of its leaks shut at that weld (PieceParameters.Try_ChangeHealth).
/// With empty hands the attack button repairs nothing.</summary>
public class J35_RepairHullAndSockets : EngineTest
{
    [Fact]
    public void WelderRepairsABrokenSocketAndAHullLeak()
    {
        var scene = GameScene.Build();
        GameScene.Crosshair();
        // A socket of an oxygen line, broken when its piece was damaged, in front of the player.
        var storage = ScriptableObject.CreateInstance<ElecSubsDataStorage>();
        storage.airParticle = new GameObject("AirFX");
        var go = new GameObject("Socket");
        go.transform.position = new Vector3(0f, 0f, 1.5f);
        go.AddComponent<BoxCollider>();
        var socket = go.AddComponent<BasePlugSocket>();
        Set(socket, "substanceType", SubstanceType.Oxygen);
        Set(socket, "dataStorage", storage);
        socket.SetStatus(PlugSocketStatus.Broken, true);

        J19_HotbarEquip.Draw(scene, scene.AddItem("Welder", 31, 1, GameScene.Float("Durability", 100f)), PlayerTools.Welder, FPTool.ToolPurpose.BuildObjects);
        J19_HotbarEquip.Hold("Hotbar1", 1); // put away: empty hands
        EngineHost.Frame(1f); // the hands put it away
        J19_HotbarEquip.Hold("Interact", 10);
        Assert.Equal(0f, socket.GetHP());
        System.Threading.Thread.Sleep(300); // the Interact press waits a double click
        Frames(1);
        J19_HotbarEquip.Hold("Hotbar1", 1);
        Assert.Equal("Welder", scene.Player.EquippedItem.Get().Name);

        var hp = Held(() => socket.GetHP(), 30);
        Assert.Equal(new[] { 0f, 25f, 50f, 75f, 100f }, hp);
        Assert.Equal(PlugSocketStatus.Work, Get<PlugSocketStatus>(socket, "socketStatus"));
        Assert.False(Get<GameObject>(socket, "BrokenFX").activeSelf);

        var room = HullRoom(scene, new Vector3(30f, 0f, 0f));
        scene.Player.transform.position = Vector3.zero;
        var controller = room.pieceParameters.damageController;
        var damages = controller.allDamages;
        Assert.DoesNotContain(damages, d => d.isBroken);

        // A meteor strikes 6 m from the hull: its blast takes 70 of the room's 100 HP, and 70% of four leaks opens two.
        var blast = new GameObject("MeteorImpact");
        blast.SetActive(false);
        blast.transform.position = room.transform.position + new Vector3(0f, 0f, -6.5f);
        var effect = blast.AddComponent<Evlemex.OccupyMars.Explosions.ExplosionEffect>();
        effect.radius = 10f;
        Set(effect, "layer", (LayerMask)~0);
        GameScene.Deserialized(blast);
        blast.SetActive(true);
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.1f);
        Assert.Equal(30f, room.GetComponent<EntityEventHandler>().Health.Get(), 3);
        Assert.Equal(2, damages.FindAll(d => d.isBroken).Count);
        // A further hit takes the room to 20 HP: 80% of four leaks keeps three open.
        room.GetComponent<EntityEventHandler>().ChangeHealth.Try(new HealthEventData(-10f), EntityEventHandler.DamageType.Default, true);
        var open = damages.FindAll(d => d.isBroken);
        Assert.Equal(3, open.Count);

        // The player welds the shell first: it heals only up to the cap its open leaks leave, 100 x 1/4.
        var health = room.GetComponent<EntityEventHandler>().Health;
        scene.Player.transform.position = room.transform.position - new Vector3(0f, 0f, 1.5f);
        Assert.Equal(new[] { 20f, 25f }, Held(() => Mathf.Round(health.Get()), 30));

        // The player walks up to each open leak and welds it.
        foreach (var damage in open)
        {
            scene.Player.transform.position = damage.transform.position - new Vector3(0f, 0f, 1.5f);
            var repair = Held(() => damage.currentHp, 30);
            Assert.Equal(new[] { 0f, 45f, 90f, 135f }, repair); // 450 x 0.1 s a hit
            Assert.False(damage.isBroken);
            Assert.Same(controller.transform, damage.transform.parent);
        }
        Assert.Empty(controller.currentDamaged);
        Assert.Equal(4, controller.unDamaged.Count);
        // With every leak welded, the shell heals past that cap, 7 HP a weld.
        scene.Player.transform.position = room.transform.position - new Vector3(0f, 0f, 1.5f);
        Assert.Equal(new[] { 25f, 32f, 39f, 46f, 53f, 60f, 67f }, Held(() => Mathf.Round(health.Get()), 30));
        // A second round: hits after the repairs take the room to 47 HP, then 42: half of the four leaks open again.
        room.GetComponent<EntityEventHandler>().ChangeHealth.Try(new HealthEventData(-20f), EntityEventHandler.DamageType.Default, true);
        room.GetComponent<EntityEventHandler>().ChangeHealth.Try(new HealthEventData(-5f), EntityEventHandler.DamageType.Default, true);
        Assert.Equal(2, damages.FindAll(d => d.isBroken).Count);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the building holder made its NPC controller: nothing threw
    }

    /// <summary>
    /// A room whose hull holds four leaks (their colliders, kept off the piece's, are off until they open) and ten slots for
    /// its damage effects, placed and built at <paramref name="at"/> from steel put in the backpack.
    /// </summary>
    internal static BuildingPiece HullRoom(GameScene scene, Vector3 at)
    {
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 4, out _));
        var prefab = BuildingPieces.Module("Hull", steel, 4, 2f);
        var shell = BuildingPieces.Child(prefab.gameObject, "Shell");
        shell.AddComponent<BoxCollider>();
        var hull = shell.AddComponent<HullDamageController>();
        for (int i = 0; i < 4; i++)
        {
            var leak = BuildingPieces.Child(shell, "Leak" + i);
            leak.transform.localPosition = new Vector3(3f + 2f * i, 0f, 3f);
            Get<List<Collider>>(prefab, "m_IgnoredColliders").Add(leak.AddComponent<BoxCollider>());
            leak.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            leak.AddComponent<HullDamage>().particles = leak.AddComponent<ParticleSystem>();
        }
        var fx = BuildingPieces.Child(prefab.gameObject, "DamageFX");
        for (int i = 0; i < 10; i++) BuildingPieces.Child(fx, "Slot" + i);
        var smoke = new GameObject("Smoke");
        smoke.AddComponent<ParticleSystem>();
        prefab.pieceParameters.damageController = hull;
        prefab.pieceParameters.damgeParticle = new[] { new UnitVitals.DamageParticle { particleSubstance = SubstanceType.Oxygen, particlePrefab = smoke, particleParent = fx.transform } };
        var room = BuildingPieces.Place(scene, prefab, at);
        for (int i = 0; i < 4; i++) { Assert.True(room.GetComponent<BuildStepByStep>().TryAddComponent(new[] { FPTool.ToolPurpose.BuildObjects }, 1f)); Frames(10); }
        return room;
    }

    /// <summary>The attack button held for frames of a tenth of a second: the values read after each frame, as they change.</summary>
    static List<float> Held(System.Func<float> value, int frames)
    {
        var input = Rewired.ReInput.players.GetPlayer(0);
        var seen = new List<float>();
        input.SetButtonState("Interact", true);
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame(0.1f);
            if (seen.Count == 0 || seen[^1] != value()) seen.Add(value());
        }
        input.SetButtonState("Interact", false);
        Frames(1);
        return seen;
    }
}
