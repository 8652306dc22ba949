using System.Collections.Generic;
using Buildings.Damage;
using Evlemex.OccupyMars.ElecSubsSystem;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J35: the welder drawn by its hotbar key, the attack button held (PlayerInputHandler → FPTool's hits): each hit on a
/// broken socket (BasePlugSocket.Repair) puts 25 HP in until it works again at 100; each hit on a hull leak
/// (HullDamage.ProcessRepair) puts in 450 HP a second of the frame, until the leak is back in the hull's undamaged list.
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

        // A hull with one leak, the player walks up to it.
        var hull = new GameObject("Hull");
        hull.transform.position = new Vector3(5f, 0f, 1.5f);
        var controller = hull.AddComponent<HullDamageController>();
        var leak = new GameObject("Leak");
        leak.transform.SetParent(hull.transform, false);
        leak.AddComponent<BoxCollider>();
        leak.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        var damage = leak.AddComponent<HullDamage>();
        damage.particles = leak.AddComponent<ParticleSystem>();
        controller.Init(null);
        controller.AddNewLeaks(1);
        Assert.True(damage.isBroken);
        scene.Player.transform.position = new Vector3(5f, 0f, 0f);
        var repair = Held(() => damage.currentHp, 30);
        Assert.Equal(new[] { 0f, 45f, 90f, 135f }, repair); // 450 x 0.1 s a hit
        Assert.False(damage.isBroken);
        Assert.Same(hull.transform, leak.transform.parent);
        Assert.Equal(new[] { damage }, controller.unDamaged);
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
