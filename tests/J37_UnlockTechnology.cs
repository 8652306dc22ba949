using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using UltimateSurvivalMod;
using Xunit;

/// <summary>
/// J37: buying a technology (TechTreeTechnology.OnTechnologyResearchedUsePoint, what holding the node's button ends in)
/// on the tree TreeController builds at the scene's start: the open category's points pay its cost, it is Completed,
/// the technology that needs it moves on to ToClaim, and the game's save writes the tree under "GameData?tag=TechTree".
/// Too few points or a locked technology are refused; a Chemistry technology is bought the same way.
/// </summary>
public class J37_UnlockTechnology : EngineTest
{
    [Fact]
    public void PointsBuyATechnologyAndTheNextOneMovesOn()
    {
        var scene = GameScene.Build();
        var tree = new TechTreeScreen(scene);
        var seeds = tree.Add("Seeds", TechTreeEnums.Category.Botany, 0);
        var soil = tree.Add("Soil", TechTreeEnums.Category.Botany, 2, null, false, seeds);
        var greenhouse = tree.Add("Greenhouse", TechTreeEnums.Category.Botany, 1, null, false, soil);
        tree.AddStarters(TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        var phials = tree.Add("Phials", TechTreeEnums.Category.Chemistry, 1);
        var reactions = tree.Add("Reactions", TechTreeEnums.Category.Chemistry, 1, null, false, phials);
        tree.Start();

        // The campaign starts with each category's first technology; the next one has nothing to do and waits for points.
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, seeds.techState);
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, soil.techState);
        Assert.Equal(TechTreeEnums.TechnologyState.Locked, greenhouse.techState);

        var points = scene.GameControllerSecond.DevPointsManager;
        points.AddDevPointLevel(TechTreeEnums.Category.Botany);
        soil.OnTechnologyResearchedUsePoint(); // 1 point of 2: refused
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, soil.techState);
        greenhouse.OnTechnologyResearchedUsePoint(); // locked: refused
        Assert.Equal(TechTreeEnums.TechnologyState.Locked, greenhouse.techState);

        points.AddDevPointLevel(TechTreeEnums.Category.Botany);
        points.AddDevPointLevel(TechTreeEnums.Category.Botany);
        soil.OnTechnologyResearchedUsePoint();
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, soil.techState);
        Assert.Equal(1, points.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, greenhouse.techState);
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, tree.Controller.technologyStatus[soil.TechnologyId]);

        // The player opens the Chemistry page: its points buy its technology.
        tree.UIManager.ChangeTree(TechTreeEnums.Category.Chemistry);
        points.AddDevPointLevel(TechTreeEnums.Category.Chemistry);
        phials.OnTechnologyResearchedUsePoint();
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, phials.techState);
        Assert.Equal(0, points.GetCurrentDevPoints(TechTreeEnums.Category.Chemistry));
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, reactions.techState);

        scene.DataManager.InvokeOnSaveData();
        var saved = ES2.LoadList<global::TechTree.TechTreeTechnologyES2>("GameData?tag=TechTree");
        var completed = saved.FindAll(t => t.isClompleted).ConvertAll(t => t.ID);
        Assert.Equal(new List<int> { seeds.TechnologyId, soil.TechnologyId, 3, 5, 7, phials.TechnologyId }, completed);
    }
}
