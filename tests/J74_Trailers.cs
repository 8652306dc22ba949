using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J74: a semi-trailer picked up and dropped by the rover's hook (Trailer.TryChangeStatus): a tank trailer in
/// reach is lifted onto the hook and the panel shows its fill; dropped, it is on the ground again and the hook is free;
/// with nothing in reach nothing happens. Start: TryChangeStatus on the rover's hook (the trailer's reach is the
/// engine's trigger call, the hook's states the animator's; TrailerChanger is not tried).</summary>
public class J74_Trailers : EngineTest
{
    [Fact]
    public void TankTrailerPickedUpAndDropped()
    {
        var scene = GameScene.Build();
        var crane = Object.FindObjectOfType<CrainManipulation>();
        var asleep = new GameObject("Driving");
        asleep.SetActive(false);
        var panel = GameScene.RoverPanel(crane, asleep.AddComponent<RoverEnabler>());
        GameScene.Parts(panel, "semiTruckImage", "semiTruckImageFill", "semiTruckBar", "multiTankText", "attachHookEmis", "rSideMissingContainerPanel");
        panel.semiTruckImage.material = new Material((Shader)null);
        panel.semiTruckImageFill.material = new Material((Shader)null);
        var rack = new GameObject("Rack");
        rack.transform.SetParent(panel.transform);
        rack.AddComponent<RoverChangeBitController>().RPC = panel;
        GameScene.Deserialized(panel.gameObject);
        panel.gameObject.SetActive(true);

        var hookGo = new GameObject("Hook");
        var hook = hookGo.AddComponent<Trailer>();
        hook.m_Animator = hookGo.AddComponent<Animator>();
        GameScene.Parts(hook, "ParentPoint", "checkPlace", "_as");
        GameScene.Deserialized(hookGo);

        var tank = new GameObject("TankTrailer") { tag = "RoverPickupElement" };
        tank.SetActive(false);
        tank.AddComponent<Rigidbody>();
        tank.AddComponent<BoxCollider>();
        tank.AddComponent<SemiTrailerData>().semiTrailerType = Trailer.SemiTruckType.Tank;
        var body = new GameObject("Body");
        body.transform.SetParent(tank.transform);
        body.AddComponent<BoxCollider>();
        var device = body.AddComponent<SingleWaterDevice>();
        device.maxStoreValue = 100f;
        var tanks = body.AddComponent<TanksPanel>();
        tanks.tankType = Trailer.SemiTruckType.Tank;
        tanks.waterDevices.Add(device);
        Set(tanks, "currentWaterDevivesVolume", new System.Collections.Generic.List<TMPro.TextMeshProUGUI> { new GameObject("Volume").AddComponent<TMPro.TextMeshProUGUI>() });
        GameScene.Deserialized(tank);
        tank.transform.position = new Vector3(4f, 0f, 0f);
        tank.SetActive(true);
        Frames(3);
        device.setActualStore(40f);

        hook.TryChangeStatus();   // nothing in reach
        Assert.False(hook.isPicking);

        hook.SendMessage("OnTriggerEnter", tank.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);
        Assert.True(hook.isUp);
        Assert.Same(hook.ParentPoint, tank.transform.parent);
        Assert.Equal(Vector3.zero, tank.transform.localPosition);
        Assert.True(tank.GetComponent<SemiTrailerData>().attached);
        Assert.Equal(0.4f, panel.semiTruckBar.fillAmount, 2);

        hook.TryChangeStatus();
        hook.m_Animator.Play("Drooped");
        Frames(2);
        Assert.False(hook.isUp);
        Assert.Null(tank.transform.parent);
        Assert.False(tank.GetComponent<SemiTrailerData>().attached);
        Assert.Equal(Trailer.SemiTruckType.None, hook.WhatIsConnected);
    }
}
