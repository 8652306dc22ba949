using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using HubDir = Evlemex.OccupyMars.ElecSubsSystem.BaseHubManager<Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterDragCable, Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDevice, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterHubManager, Evlemex.OccupyMars.ElecSubsSystem.Substance.WaterContainer>.ElecSubsUnitInOut.InOrOut;

/// <summary>J99: tank transfers. Start: the trailer's TanksPanel (target typed, checkTargetVolume,
/// startTransport) on a trailer tank whose pipe joins a base section; the pipe's join is the call the water hub
/// makes on the tank when a pipe to a sectioned device is plugged (AddConnectingWithSection), the hub's cables
/// and sockets not being in the scene.</summary>
public class J99_Tanks : EngineTest
{
    [Fact]
    public void TrailerTankFillsFromAndEmptiesIntoTheBaseSection()
    {
        new GameObject("GameEvents").AddComponent<GameEvents>();
        var baseTank = new GameObject("base tank").AddComponent<SingleWaterDevice>();
        baseTank.isStore = true;
        baseTank.maxStoreValue = 5000f;
        baseTank.storeValue = new UltimateSurvival.Value<float>(3000f);
        var section = new GameObject("base section").AddComponent<WaterSectionManager>();
        section.AddToSection(baseTank);

        var trailerGo = new GameObject("trailer tank");
        trailerGo.SetActive(false);
        var tank = trailerGo.AddComponent<SingleWaterDevice>();
        tank.isStore = true;
        tank.maxStoreValue = 1000f;
        tank.waterTransicionPerIteraction = 300f;
        tank.storeValue = new UltimateSurvival.Value<float>(100f);
        var panel = trailerGo.AddComponent<TanksPanel>();
        panel.waterDevices = new List<SingleWaterDevice> { tank };
        panel.targetVolumeIF = new GameObject("target", typeof(InputField)).GetComponent<InputField>();
        panel.transportingText = new GameObject("transporting");
        Set(panel, "currentWaterDevivesVolume", new List<TextMeshProUGUI> { new GameObject("volume", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>() });
        trailerGo.SetActive(true);
        Frames(1);

        // The trailer's pipe plugged into the base tank.
        tank.AddConnectingWithSection(new SingleWaterDevice.ConnectingWith(baseTank, 1f, HubDir.In, 0));

        // A target above the tank's capacity is clamped to it; the fill runs in steps of 300 from the section.
        panel.targetVolumeIF.text = "5000";
        panel.checkTargetVolume();
        Assert.Equal("1000", panel.targetVolumeIF.text);
        panel.startTransport();
        Frames(1);
        Assert.True(panel.transportingText.activeSelf);
        for (int i = 0; i < 8; i++) EngineHost.Frame(0.34f);
        Assert.Equal(1000f, tank.getActualStore());
        Assert.Equal(2100f, section.getActualStore());
        Assert.Equal(2100f, baseTank.getActualStore());
        Assert.False(panel.transportingText.activeSelf);
        Assert.Equal("1000/1000", Get<List<TextMeshProUGUI>>(panel, "currentWaterDevivesVolume")[0].text);

        // Emptying to 250 gives 750 back to the base.
        panel.targetVolumeIF.text = "250";
        panel.startTransport();
        for (int i = 0; i < 8; i++) EngineHost.Frame(0.34f);
        Assert.Equal(250f, tank.getActualStore());
        Assert.Equal(2850f, section.getActualStore());

        // Unplugged, a fill moves nothing and the transfer ends.
        tank.RemoveConnectingWithSection(new SingleWaterDevice.ConnectingWith(baseTank, 1f, HubDir.In, 0));
        panel.targetVolumeIF.text = "900";
        panel.startTransport();
        for (int i = 0; i < 3; i++) EngineHost.Frame(0.34f);
        Assert.Equal(250f, tank.getActualStore());
        Assert.Equal(2850f, section.getActualStore());
        Assert.Null(tank.doFillEmptyCor.Get());
    }
}
