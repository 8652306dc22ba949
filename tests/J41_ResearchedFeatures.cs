using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.TechTree;
using TechTree.Features;
using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J41: a technology bought (TechTreeTechnology.OnTechnologyResearchedUsePoint) runs its features' DoAfterResearch;
/// the feature unlocks at the technology's level and FindNecessaryFeature answers with it learned: a growing plant then
/// grows faster on the clock's ticks, and the suit battery's upgrade adds to its maximum; a hangar torn down before fast
/// charging is researched is left alone.</summary>
public class J41_ResearchedFeatures : EngineTest
{
    [Fact]
    public void ABoughtTechnologyMakesPlantsGrowFaster()
    {
        var scene = GameScene.Build();
        GameScene.Crosshair(); // the HUD's crosshair, prompting at the plant the player looks at
        var tree = new TechTreeScreen(scene);
        var farming = tree.Add("Farming", TechTreeEnums.Category.Botany, 1, null, false, tree.Add("Seeds", TechTreeEnums.Category.Botany, 0));
        tree.Data.GetTechnology(farming.TechnologyId).featuresList.AddRange(new[] { "FasterGrow2", "MoreEffectiveSuitBattery1" });
        tree.AddStarters(TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        tree.Start();
        var features = scene.GameControllerSecond.PossibleFeatures;
        Assert.False(features.FindNecessaryFeature<FasterGrowFeature>().WasLearned);

        // A tomato sprout (the first of its two stages, two hours to grow) seated in a watered hub's shelf.
        J48_Plants.Tomato(scene);
        scene.AddItem("SproutSeeds", 74, 10, new ItemProperty.Value("GHPlantName", ItemProperty.Type.String, "TomatoSprout"));
        scene.AddItem("TomatoSprout", 73, 1, GameScene.Float("Durability", 100f), new ItemProperty.Value("GHNextStage", ItemProperty.Type.String, "TomatoPlant"),
            new ItemProperty.Value("GHSpecies", ItemProperty.Type.String, "Tomato"), new ItemProperty.Value("PlantMaxStage", ItemProperty.Type.Int, new ItemProperty.Int(2)),
            GameScene.Float("GHTimeToGrow", 2f), new ItemProperty.Value("GHGrowStatus", ItemProperty.Type.FloatRange, new ItemProperty.FloatRange(0f, 100f, 0f)),
            GameScene.Float("GHWater", 6f), GameScene.Float("GHNitrogen", 0f), GameScene.Float("GHLight", 0f));
        var prefab = new GameObject("TomatoSprout");   // its prefab under Resources (kept out of the scene under an inactive holder)
        var holder = new GameObject("Resources");
        holder.SetActive(false);
        prefab.transform.SetParent(holder.transform);
        Set(prefab.AddComponent<Plant>(), "m_DefaultItem", "TomatoSprout");
        Resources.Assets["Plants/TomatoSprout"] = prefab;
        var shelf = J48_Plants.Hub(30f, out var panel);
        shelf.PlacesForPlants[0].Seat("SproutSeeds", "Tomato", 0f, 0f, 1);
        var sprout = shelf.PlacesForPlants[0].plant;
        panel.selectedParam = SelectedParam.Water;
        panel.modifyToNeedValue();
        for (int i = 0; i < 2; i++) J48_Plants.Tick(i);   // the room warms up
        float before = sprout.growStatusFloatRange.Current;
        J48_Plants.Tick(2);
        float normal = sprout.growStatusFloatRange.Current - before;
        Assert.True(normal > 0f);

        float maxEnergy = scene.Suit.maxEnergy;
        scene.GameControllerSecond.DevPointsManager.AddDevPointLevel(TechTreeEnums.Category.Botany);
        farming.OnTechnologyResearchedUsePoint();
        Assert.Equal(maxEnergy * 1.2f, scene.Suit.maxEnergy, 3);   // the suit battery's upgrade: 20 % more
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, farming.techState);
        Assert.True(features.FindNecessaryFeature<FasterGrowFeature>().WasLearned);
        before = sprout.growStatusFloatRange.Current;
        J48_Plants.Tick(3);
        Assert.Equal(normal * 1.5f, sprout.growStatusFloatRange.Current - before, 3);   // the technology's level: 150 % of the normal speed
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the HUD's crosshair prompted at the plant without an exception
    }

    [Fact]
    public void AHangarTornDownBeforeFastChargingIsResearchedIsLeftAlone()
    {
        var scene = GameScene.Build();
        var tree = new TechTreeScreen(scene);
        var charging = tree.Add("Charging", TechTreeEnums.Category.Botany, 1, null, false, tree.Add("Wiring", TechTreeEnums.Category.Botany, 0));
        tree.Data.GetTechnology(charging.TechnologyId).featuresList.Add("HangarFastCharging");
        tree.AddStarters(TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        // The scene's fast charging feature (50 % more) and the technology's call into it.
        var possible = scene.GameControllerSecond.PossibleFeatures;
        var fast = new GameObject("HangarFastCharging").AddComponent<HangarFastChargingFeature>();
        Set(fast, "featureLevel", new System.Collections.Generic.Dictionary<int, float> { { 1, 50f } });
        ((System.Collections.Generic.List<Feature>)typeof(PossibleFeatures).GetField("features", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(possible)).Add(fast);
        var research = new global::TechTree.SimpleFeatures { featureName = "HangarFastCharging", DoAfterResearch = new UnityEngine.Events.UnityEvent() };
        research.DoAfterResearch.AddListener(possible.UnlockHangerFastCharging);
        Object.FindObjectOfType<global::TechTree.TechnologyFeatures>().featuresList.Add(research);
        tree.Start();

        // A hangar charging at 10 kW an hour, torn down.
        var hangar = new GameObject("Hangar");
        hangar.SetActive(false);
        var device = hangar.AddComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>();
        device.valuePerHour = 10f;
        Set(hangar.AddComponent<HangarUpgradeFeatureComponent>(), "singlePowerDevice", device);
        hangar.SetActive(true);
        Object.Destroy(hangar);
        Frames(1);

        scene.GameControllerSecond.DevPointsManager.AddDevPointLevel(TechTreeEnums.Category.Botany);
        charging.OnTechnologyResearchedUsePoint();
        Assert.True(fast.WasLearned);
        Assert.Equal(10f, device.GetValuePerHourDay());   // the torn-down hangar no longer hears of the unlock
    }
}
