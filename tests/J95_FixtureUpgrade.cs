using System.Collections.Generic;
using System.Reflection;
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J95: greenhouse fixture upgrades. Start: UpgradableObject.TryAddComponent, the build tool's hit on a
/// built Field, Shelf and Incubator (their pieces restored as built by the building loader); the stage's materials
/// come from the backpack, the fixture's onUpgrade raises its grain bonus, and the stages survive a save and a
/// load into fresh fixtures.</summary>
public class J95_FixtureUpgrade : EngineTest
{
    static readonly FPTool.ToolPurpose[] BuildTool = { FPTool.ToolPurpose.BuildObjects };

    [Fact]
    public void HitsTakeTheStageMaterialsRaiseTheBonusAndSurviveSaveLoad()
    {
        var scene = GameScene.Build();
        var glass = scene.AddItem("Glass", 60, 50);
        var steel = scene.AddItem("Steel", 61, 50);
        UpgradeStages Stages(bool wholeStage, params BuildingRequiredComponents[] needs)
        {
            var stages = ScriptableObject.CreateInstance<UpgradeStages>();
            stages.UpgradeLevels.Add(new UpgradeLevel { onlyOneStepWithMaterial = wholeStage, m_RequiredComponents = new List<BuildingRequiredComponents>(needs) });
            stages.UpgradeLevels.Add(new UpgradeLevel { m_RequiredComponents = { new BuildingRequiredComponents(steel, 1) } });
            return stages;
        }
        var fieldStages = Stages(false, new BuildingRequiredComponents(glass, 2));
        var shelfStages = Stages(true, new BuildingRequiredComponents(glass, 2), new BuildingRequiredComponents(steel, 1));
        var incubatorStages = Stages(true, new BuildingRequiredComponents(steel, 3));
        T Fixture<T>(Vector3 at, UpgradeStages stages) where T : BasePlantsContainer
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.position = at;
            var piece = go.AddComponent<BuildingPiece>();
            var container = go.AddComponent<T>();
            container.buildStepByStep = go.AddComponent<BuildStepByStep>();
            container.buildingPiece = piece;
            var upgrade = new GameObject("Upgrade");
            upgrade.transform.SetParent(go.transform, false);
            upgrade.AddComponent<UpgradableObject>().m_UpgradeStage = stages;
            GameScene.Deserialized(go);
            DataManager.isLoadData = true;
            try { go.SetActive(true); piece.SetState(PieceState.Builded); Frames(1); }
            finally { DataManager.isLoadData = false; }
            return container;
        }
        float Bonus(BasePlantsContainer c) => c.getGrainBonusPerOneProcentGrow(100f);
        UpgradableObject Upgrade(Component c) => c.GetComponentInChildren<UpgradableObject>();

        var field = Fixture<Field>(new Vector3(0f, 0f, 0f), fieldStages);
        var shelf = Fixture<Shelf>(new Vector3(5f, 0f, 0f), shelfStages);
        var incubator = Fixture<Incubator>(new Vector3(10f, 0f, 0f), incubatorStages);
        float fieldBonus = Bonus(field), shelfBonus = Bonus(shelf), incubatorBonus = Bonus(incubator);
        scene.Backpack.TryAddItem(glass, 4);
        scene.Backpack.TryAddItem(steel, 2);
        Assert.False(Upgrade(field).TryAddComponent(BuildTool, 1f)); // just built: the piece settles for two seconds
        EngineHost.Frame(2.5f);

        // The field takes one glass a hit; the stage completes and its bonus rises.
        for (int i = 0; i < 3; i++) { Assert.True(Upgrade(field).TryAddComponent(BuildTool, 1f)); EngineHost.Frame(0.5f); }
        Assert.Equal(1, Upgrade(field).actualUpgradeLvl);
        Assert.Equal(2, scene.Backpack.GetItemCount("Glass"));
        Assert.True(Bonus(field) > fieldBonus);
        // The shelf takes its whole stage in one hit.
        Assert.True(Upgrade(shelf).TryAddComponent(BuildTool, 1f));
        Assert.Equal(0, scene.Backpack.GetItemCount("Glass"));
        Assert.Equal(1, scene.Backpack.GetItemCount("Steel"));
        Assert.Equal(1, Upgrade(shelf).actualUpgradeLvl);
        Assert.True(Bonus(shelf) > shelfBonus);
        // One steel of the incubator's three: refused, nothing taken; with three it upgrades.
        Assert.False(Upgrade(incubator).TryAddComponent(BuildTool, 1f));
        Assert.Equal(1, scene.Backpack.GetItemCount("Steel"));
        Assert.Equal(incubatorBonus, Bonus(incubator));
        scene.Backpack.TryAddItem(steel, 2);
        Assert.True(Upgrade(incubator).TryAddComponent(BuildTool, 1f));
        Assert.Equal(0, scene.Backpack.GetItemCount("Steel"));
        Assert.True(Bonus(incubator) > incubatorBonus);

        // Saved, then loaded into fresh fixtures at the same places: the stages and bonuses come back.
        scene.DataManager.InvokeOnSaveData();
        float[] upgraded = { Bonus(field), Bonus(shelf), Bonus(incubator) };
        foreach (var c in new BasePlantsContainer[] { field, shelf, incubator }) Object.Destroy(c.gameObject);
        Frames(1);
        var loaded = new BasePlantsContainer[] { Fixture<Field>(new Vector3(0f, 0f, 0f), fieldStages),
            Fixture<Shelf>(new Vector3(5f, 0f, 0f), shelfStages), Fixture<Incubator>(new Vector3(10f, 0f, 0f), incubatorStages) };
        ((System.Delegate)typeof(DataManager).GetField("OnLoadDataAfterBuildings", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null)).DynamicInvoke();
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(1, Upgrade(loaded[i]).actualUpgradeLvl);
            Assert.Equal(upgraded[i], Bonus(loaded[i]));
        }
    }
}
