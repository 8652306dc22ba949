using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J75: the rover's crane heads swapped at the rack (ChangeRoverBit.OnInteract): the welder's rack takes the
/// grabber off and mounts the welder when the crane's run ends; a second change while one runs is refused.
/// Start: OnInteract on the rack's bits, under the rover's panel, with the scene's rover crane.</summary>
public class J75_RoverCrane : EngineTest
{
    [Fact]
    public void WelderMountedWhenTheRunEndsSecondChangeRefused()
    {
        var scene = GameScene.Build();
        var crane = Object.FindObjectOfType<CrainManipulation>();

        // The rover's panel with its data and the rack under it; the enabler (driving, J70) stays asleep here.
        var asleep = new GameObject("Driving");
        asleep.SetActive(false);
        var panel = GameScene.RoverPanel(crane, asleep.AddComponent<RoverEnabler>());
        var panelGo = panel.gameObject;
        GameScene.Deserialized(asleep);
        panel.vController = J70_Rover.Body(crane.gameObject);   // the rover's body whose speed the panel shows
        panel.roverData.CM = crane;
        GameScene.Parts(panel, "speedText", "speedImage");

        var rack = new GameObject("Rack");
        rack.transform.SetParent(panelGo.transform);
        var changer = rack.AddComponent<RoverChangeBitController>();
        changer.CM = crane;
        changer.RPC = panel;
        changer.ProgresBar = rack.AddComponent<Image>();
        changer.endsInFrame = new[] { new GameObject("GrabberInFrame"), new GameObject("WelderInFrame"), new GameObject("HammerInFrame") };
        var heads = new[] { new GameObject("Grabber"), new GameObject("Welder"), new GameObject("Hammer") };
        ChangeRoverBit Bit(CrainEnd end)
        {
            var go = new GameObject(end.ToString());
            go.transform.SetParent(rack.transform);
            var bit = go.AddComponent<ChangeRoverBit>();
            GameScene.Parts(bit, "unlockedPoster", "normalPoster", "redPoster", "lockedPoster", "_as");
            bit.connectType = end;
            bit.crainEnds = heads;
            return bit;
        }
        var grabber = Bit(CrainEnd.graber);
        var welder = Bit(CrainEnd.welder);
        var hammer = Bit(CrainEnd.hamer);
        GameScene.Deserialized(panelGo);
        panelGo.SetActive(true);
        Frames(3);

        welder.OnInteract(scene.Player);
        Assert.False(changer.canChange);
        hammer.OnInteract(scene.Player);   // a change while one runs: refused
        for (int i = 0; i < 60; i++) EngineHost.Frame(0.5f);   // the crane's run: ~12 s

        Assert.Equal(CrainEnd.welder, ChangeRoverBit.actualUseEnd);
        Assert.True(heads[1].activeSelf);
        Assert.False(heads[0].activeSelf);
        Assert.False(heads[2].activeSelf);
        Assert.Same(welder, ChangeRoverBit.activeRoverBit);
        Assert.True(changer.endsInFrame[0].activeSelf);    // the grabber is back in the rack's frame
        Assert.False(changer.endsInFrame[1].activeSelf);
        Assert.True(changer.canChange);
        // The rover's panel as the scene holds it runs the change without an exception logged.
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
    }
}

public class J75_RoverWelder : EngineTest
{
    [Fact]
    public void WelderTipTurnsToASecondContactAfterOneAtRest()
    {
        var scene = GameScene.Build();
        var crane = Object.FindObjectOfType<CrainManipulation>();
        var welder = crane.GetComponentInChildren<RoverWelderHandler>(true);
        welder.transform.parent.gameObject.SetActive(true);
        GameScene.Parts(welder, "sparks");
        // The trailer behind the rover: a container trailer, lifted, with its container's inventory.
        var trailerGo = new GameObject("ContainerTrailer");
        var hook = trailerGo.AddComponent<Trailer>();
        hook.inventory = new GameObject("Container");
        hook.inventory.AddComponent<ConteinerDataHolder>();
        hook.WhatIsConnected = Trailer.SemiTruckType.Container;
        hook.isUp = true;
        GameScene.Set(welder, "trailer", J70_Rover.Body(trailerGo));
        var room = GameScene.Room("Room");
        room.AddComponent<BoxCollider>();
        room.SetActive(true);
        Frames(2);

        var trigger0 = Trigger(welder, 0);
        var trigger3 = Trigger(welder, 3);
        trigger0.SendMessage("OnTriggerEnter", room.GetComponent<Collider>());   // touched by the tip's trigger 0, the tip at 0
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.5f);
        trigger0.SendMessage("OnTriggerExit", room.GetComponent<Collider>());
        Frames(3);
        trigger3.SendMessage("OnTriggerEnter", room.GetComponent<Collider>());   // then by trigger 3: the tip turns to 90
        for (int i = 0; i < 100; i++) EngineHost.Frame(0.02f);

        Assert.Equal(90f, welder.transform.localEulerAngles.z, 1);
    }

    static GameObject Trigger(RoverWelderHandler welder, int id)
    {
        var go = new GameObject("WelderTrigger" + id);
        go.SetActive(false);
        var t = go.AddComponent<RoverWelderHandlerTrigger>();
        GameScene.Set(t, "welder", welder);
        GameScene.Set(t, "id", id);
        go.SetActive(true);
        return go;
    }
}
