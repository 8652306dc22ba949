using Buildings.Damage;
using Evlemex.OccupyMars.ElecSubsSystem;
using UnityEngine;
using Xunit;

/// <summary>J35: a hull leak repaired frame by frame (HullDamage.ProcessRepair) goes back to the controller's
/// undamaged list; a broken socket (BasePlugSocket.Repair) climbs from 0 HP and works again at 100.</summary>
public class J35_RepairHullAndSockets : EngineTest
{
    [Fact]
    public void HullLeakRepairedAfterEnoughFrames()
    {
        var hull = new GameObject("Hull");
        var controller = hull.AddComponent<HullDamageController>();
        for (int i = 0; i < 2; i++)
        {
            var leak = new GameObject("Leak" + i);
            leak.transform.SetParent(hull.transform);
            leak.AddComponent<BoxCollider>();
            leak.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            var dmg = leak.AddComponent<HullDamage>();
            dmg.particles = leak.AddComponent<ParticleSystem>();
        }
        controller.Init(null);
        Assert.Equal(2, controller.unDamaged.Count);

        controller.AddNewLeaks(1);
        Assert.Equal(1, controller.DamagedCount);
        var broken = controller.currentDamaged[0];
        Assert.True(broken.isBroken);
        Assert.Null(broken.transform.parent);

        // 450 hp/s at 60 fps: 7.5 per frame, target 100 reached on the 14th frame.
        int frames = 0;
        while (controller.DamagedCount > 0 && frames < 100)
        {
            EngineHost.Frame();
            broken.ProcessRepair();
            frames++;
        }
        Assert.Equal(14, frames);
        Assert.False(broken.isBroken);
        Assert.Same(hull.transform, broken.transform.parent);
        Assert.Equal(2, controller.unDamaged.Count);
        Assert.True(broken.currentHp >= broken.targetHp);
    }

    [Fact]
    public void BrokenSocketRepairedBackToWork()
    {
        var storage = ScriptableObject.CreateInstance<ElecSubsDataStorage>();
        storage.airParticle = new GameObject("AirFX");
        var go = new GameObject("Socket");
        go.AddComponent<BoxCollider>();
        var socket = go.AddComponent<BasePlugSocket>();
        Set(socket, "substanceType", SubstanceType.Oxygen);
        Set(socket, "dataStorage", storage);

        socket.Repair(50f); // working socket: nothing to repair
        Assert.Equal(100f, socket.GetHP());

        socket.SetStatus(PlugSocketStatus.Broken, true);
        Assert.Equal(0f, socket.GetHP());
        var fx = Get<GameObject>(socket, "BrokenFX");
        Assert.True(fx.activeSelf);

        socket.Repair(40f);
        socket.Repair(40f);
        Assert.Equal(80f, socket.GetHP());
        Assert.Equal(PlugSocketStatus.Broken, Get<PlugSocketStatus>(socket, "socketStatus"));
        socket.Repair(40f);
        Assert.Equal(100f, socket.GetHP());
        Assert.Equal(PlugSocketStatus.Work, Get<PlugSocketStatus>(socket, "socketStatus"));
        Assert.False(fx.activeSelf);
    }
}
