using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;
using Xunit;

/// <summary>J90: the toilet's flush (Toilet.flushToilet) makes one waste-tank item a day: a second flush while the tank
/// stands is refused ("full"), one after the tank was taken the same day too ("already removed"), a new day allows it
/// again, and the state is saved with the piece's ID. The sink (Sink.startChargingSuit) in the built bathroom warns
/// "NoWater" while no tank is piped in; with a tank piped to the room, it fills the suit's water from the room's water.</summary>
public class J90_Bathroom : EngineTest
{
    bool Said(KeyTranslation key) => Log.Any(l => l.Contains("\"" + Language.Get(key) + "\""));

    [Fact]
    public void FlushMakesOneWasteTankADayAndTheSinkWarnsWithoutWater()
    {
        var scene = GameScene.Build();
        scene.AddItem("WasteTank", 60, 1);

        // The bathroom room holding water, with its toilet and sink.
        var bathroom = GameScene.Room("Bathroom");
        var piece = bathroom.GetComponent<BuildingPiece>();
        piece.ID = 7;
        var parameters = bathroom.GetComponent<PieceParameters>();
        var water = bathroom.AddComponent<SingleWaterDevice>();
        water.substanceType = SubstanceType.Water;
        water.isStore = true;
        var toiletGo = new GameObject("Toilet");
        toiletGo.transform.SetParent(bathroom.transform, false);
        var toilet = toiletGo.AddComponent<Toilet>();
        Set(toilet, "pieceParameters", parameters);
        Set(toilet, "flushSound", toiletGo.AddComponent<AudioSource>());
        var tankGo = new GameObject("WasteTankSpot");
        tankGo.SetActive(false);
        tankGo.transform.SetParent(toiletGo.transform, false);
        var tank = tankGo.AddComponent<DeviceCreatedItem>();
        Set(toilet, "createdWasteItem", tank);
        var sinkGo = new GameObject("Sink");
        sinkGo.transform.SetParent(bathroom.transform, false);
        var sink = sinkGo.AddComponent<Sink>();
        sink.pieceParameters = parameters;
        GameScene.Deserialized(bathroom);
        bathroom.SetActive(true);
        Frames(1);

        toilet.flushToilet();
        Assert.True(tankGo.activeSelf);
        Assert.Equal("WasteTank", tank.ItemToAdd.Name);

        // The tank still stands: refused.
        toilet.flushToilet();
        Assert.True(Said(KeyTranslation.WasteTankFull));

        // Taken the same day: refused too; saved so.
        tankGo.SetActive(false);
        toilet.flushToilet();
        Assert.False(tankGo.activeSelf);
        Assert.True(Said(KeyTranslation.WasteTankAlreadyRemoved));
        scene.DataManager.InvokeOnSaveData();
        Assert.False(ES2.Load<bool>("BuildingSpecificData?tag=WasteTankStatus7"));

        // The clock running (the loading screen's start button sets it going) from 23:59 past midnight: one more tank.
        scene.DataManager.ClickStartButton();
        scene.Clock.updateFromForce(23, 59);
        for (int i = 0; i < 3; i++) EngineHost.Frame(0.5f);
        toilet.flushToilet();
        Assert.True(tankGo.activeSelf);
        scene.DataManager.InvokeOnSaveData();
        Assert.True(ES2.Load<bool>("BuildingSpecificData?tag=WasteTankStatus7wasteContainer"));

        // The sink in the built bathroom: no water while no tank is piped in; a tank piped in fills the suit's water
        // from the room's section, drawing on the tank's water.
        bathroom.GetComponent<BuildStepByStep>().CheckIfFinished();
        Frames(1);
        scene.WaterSlot.ItemHolders[0].SetItem(new SavableItem(scene.AddItem("WaterBottle", 61, 1)));
        scene.Player.Thirst.Set(40f);
        sink.startChargingSuit();
        Assert.True(Said(KeyTranslation.NoWater));
        Assert.Equal(40f, scene.Player.Thirst.Get());

        var waterTank = new GameObject("WaterTank").AddComponent<SingleWaterDevice>();
        waterTank.substanceType = SubstanceType.Water;
        waterTank.isStore = true;
        waterTank.maxStoreValue = 100f;
        waterTank.storeValue.Set(50f);
        // Its pipe plugged into the room's water socket: the room's hub takes a plugged device into the room's section
        // (BaseHubManager.PlugInDoIfAddToSectionHubType); pipes are not laid in this scene.
        parameters.WaterSection.AddToSection(waterTank);
        float stored = parameters.WaterSection.getActualStore() + waterTank.getActualStore();
        sink.startChargingSuit();
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.5f);
        Assert.True(scene.Player.Thirst.Get() >= 99f);
        Assert.True(parameters.WaterSection.getActualStore() + waterTank.getActualStore() < stored);

        // The room's last 1.2 water (2 for 52.5 thirst): two full draws of 12, then the 0.286 left gives 7.5; 31.5 in all.
        scene.Player.Thirst.Set(40f);
        parameters.WaterSection.setActualStore(1.2f);
        sink.startChargingSuit();
        for (int i = 0; i < 10; i++) EngineHost.Frame(0.5f);
        Assert.Equal(0f, parameters.WaterSection.getActualStore(), 3);
        Assert.Equal(71.5f, scene.Player.Thirst.Get(), 1);
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the building holder made its NPC controller: nothing threw
    }
}
