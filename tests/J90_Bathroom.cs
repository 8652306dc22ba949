using System.Linq;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J90: the toilet's flush (Toilet.flushToilet) makes one waste-tank item a day: a second flush while the tank
/// stands is refused ("full"), one after the tank was taken the same day too ("already removed"), a new day allows it
/// again, and the state is saved with the piece's ID. The sink (Sink.startChargingSuit) without a water supply warns
/// "NoWater".</summary>
public class J90_Bathroom : EngineTest
{
    bool Said(KeyTranslation key) => Log.Any(l => l.Contains("\"" + Language.Get(key) + "\""));

    [Fact]
    public void FlushMakesOneWasteTankADayAndTheSinkWarnsWithoutWater()
    {
        var scene = GameScene.Build();
        scene.AddItem("WasteTank", 60, 1);

        // The bathroom piece with its toilet and sink.
        var bathroom = new GameObject("Bathroom");
        bathroom.SetActive(false);
        var piece = bathroom.AddComponent<BuildingPiece>();
        piece.ID = 7;
        var build = bathroom.AddComponent<BuildStepByStep>();
        var parameters = bathroom.AddComponent<PieceParameters>();
        parameters.BuildingPiece = piece;
        Set(parameters, "buildStepByStepBase", build);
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

        // A new day: one more tank.
        scene.Clock.OnDayChangeEvent.Invoke();
        toilet.flushToilet();
        Assert.True(tankGo.activeSelf);
        scene.DataManager.InvokeOnSaveData();
        Assert.True(ES2.Load<bool>("BuildingSpecificData?tag=WasteTankStatus7wasteContainer"));

        // The sink without water.
        sink.startChargingSuit();
        Assert.True(Said(KeyTranslation.NoWater));
    }
}
