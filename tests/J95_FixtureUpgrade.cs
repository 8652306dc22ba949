using System.Collections.Generic;
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Xunit;

/// <summary>J95: greenhouse fixture upgrades. Start: UpgradableObject.TryAddComponent, the build tool's hit on a Field,
/// Shelf and Incubator the player placed and built; the stage's materials come from the backpack, the fixture's onUpgrade
/// raises its grain bonus, and the stages survive the game's save and load (the fixtures restored by the building load).</summary>
public class J95_FixtureUpgrade : EngineTest
{
    static readonly FPTool.ToolPurpose[] BuildTool = { FPTool.ToolPurpose.BuildObjects };
    static readonly string[] Kinds = { nameof(Field), nameof(Shelf), nameof(Incubator) };

    public override void Dispose()
    {
        DataManager.Instance = null;
        foreach (var kind in Kinds) Resources.Assets.Remove("Buildings/" + kind);
        base.Dispose();
    }

    /// <summary>The fixture's prefab: a piece built from one concrete, its upgrade stages on a child.</summary>
    static BuildingPiece Prefab<T>(ItemData concrete, UpgradeStages stages) where T : BasePlantsContainer
    {
        var piece = BuildingPieces.StepByStep(typeof(T).Name, concrete, 1);
        var container = piece.gameObject.AddComponent<T>();
        container.buildStepByStep = piece.GetComponent<BuildStepByStep>();
        container.buildingPiece = piece;
        BuildingPieces.Child(piece.gameObject, "Upgrade").AddComponent<UpgradableObject>().m_UpgradeStage = stages;
        GameScene.Deserialized(piece.gameObject);
        Resources.Assets["Buildings/" + typeof(T).Name] = piece.gameObject;
        return piece;
    }

    [Fact]
    public void HitsTakeTheStageMaterialsRaiseTheBonusAndSurviveSaveLoad()
    {
        var scene = GameScene.NewFreePlay(false);
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        var glass = scene.AddItem("Glass", 60, 50);
        var steel = scene.AddItem("Steel", 61, 50);
        var concrete = scene.AddItem("Concrete", 62, 50);
        UpgradeStages Stages(bool wholeStage, params BuildingRequiredComponents[] needs)
        {
            var stages = ScriptableObject.CreateInstance<UpgradeStages>();
            stages.UpgradeLevels.Add(new UpgradeLevel { onlyOneStepWithMaterial = wholeStage, m_RequiredComponents = new List<BuildingRequiredComponents>(needs) });
            stages.UpgradeLevels.Add(new UpgradeLevel { m_RequiredComponents = { new BuildingRequiredComponents(steel, 1) } });
            return stages;
        }
        var prefabs = new[] { Prefab<Field>(concrete, Stages(false, new BuildingRequiredComponents(glass, 2))),
            Prefab<Shelf>(concrete, Stages(true, new BuildingRequiredComponents(glass, 2), new BuildingRequiredComponents(steel, 1))),
            Prefab<Incubator>(concrete, Stages(true, new BuildingRequiredComponents(steel, 3))) };
        scene.Backpack.TryAddItem(concrete, 3);
        var fixtures = new BasePlantsContainer[3];
        for (int i = 0; i < 3; i++)
        {
            var piece = BuildingPieces.Place(scene, prefabs[i], new Vector3(5f * i, 0f, 0f));
            Assert.True(piece.GetComponent<BuildStepByStep>().TryAddComponent(BuildTool, 1f));
            Frames(2);
            Assert.Equal(PieceState.Builded, piece.State);
            fixtures[i] = piece.GetComponent<BasePlantsContainer>();
        }
        var (field, shelf, incubator) = (fixtures[0], fixtures[1], fixtures[2]);
        float Bonus(BasePlantsContainer c) => c.getGrainBonusPerOneProcentGrow(100f);
        UpgradableObject Upgrade(Component c) => c.GetComponentInChildren<UpgradableObject>();
        float fieldBonus = Bonus(field), shelfBonus = Bonus(shelf), incubatorBonus = Bonus(incubator);
        scene.Backpack.TryAddItem(glass, 4);
        scene.Backpack.TryAddItem(steel, 2);
        Assert.False(Upgrade(field).TryAddComponent(BuildTool, 1f)); // just built: the piece settles for two seconds
        EngineHost.Frame(2.5f);

        // The field takes one glass a hit; the hit that brings its last glass completes the stage, and its bonus rises.
        for (int i = 0; i < 2; i++) { Assert.True(Upgrade(field).TryAddComponent(BuildTool, 1f)); EngineHost.Frame(0.5f); }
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

        // The game saved and loaded: the building load makes the fixtures anew, with their stages and bonuses.
        float[] upgraded = { Bonus(field), Bonus(shelf), Bonus(incubator) };
        scene.SaveAndLoad();
        var loaded = new BasePlantsContainer[] { Object.FindObjectOfType<Field>(), Object.FindObjectOfType<Shelf>(), Object.FindObjectOfType<Incubator>() };
        for (int i = 0; i < 3; i++)
        {
            Assert.NotSame(fixtures[i], loaded[i]);
            Assert.Equal(1, Upgrade(loaded[i]).actualUpgradeLvl);
            Assert.Equal(upgraded[i], Bonus(loaded[i]));
        }
    }
}
