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

    /// <summary>In free play a technology with two free-play tasks (one in the campaign) that needs an Electricity
    /// technology: buying that one marks its box, the one after both task boxes.</summary>
    [Fact]
    public void InFreePlayTheBoughtRequirementMarksItsBoxAfterTheFreePlayTasks()
    {
        int knowledge = Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2; // the free play menu's "first technologies only"
        try
        {
            var scene = GameScene.Build(mode: GameMode.FreePlay);
            var tree = new TechTreeScreen(scene);
            TreePickupReceipe Ice()
            {
                var pick = UnityEngine.ScriptableObject.CreateInstance<TreePickupReceipe>();
                pick.itemname = "Ice";
                pick.itemCount = 5;
                return pick;
            }
            var seeds = tree.Add("Seeds", TechTreeEnums.Category.Botany, 0);
            var cables = tree.Add("Cables", TechTreeEnums.Category.Electricity, 0);
            var wiring = tree.Add("Wiring", TechTreeEnums.Category.Electricity, 1, null, false, cables);
            var pumps = tree.Add("Pumps", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { Ice(), Ice() }, false, seeds, wiring);
            GameScene.Set(pumps, "allReceipes", new List<TreeBaseReceipe> { Ice() }); // the campaign's one task
            tree.AddStarters(TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
            tree.Start();

            tree.UIManager.ChangeTree(TechTreeEnums.Category.Electricity);
            scene.GameControllerSecond.DevPointsManager.AddDevPointLevel(TechTreeEnums.Category.Electricity);
            wiring.OnTechnologyResearchedUsePoint();
            Assert.Equal(TechTreeEnums.TechnologyState.Completed, wiring.techState);
            var boxes = Get<List<TechTreeRequirementElement>>(pumps, "reqList").ConvertAll(box => box.reqState == TechTreeEnums.TechnologyState.Completed);
            Assert.Equal(new[] { false, false, true }, boxes.GetRange(0, 3));
        }
        finally { Freeplay.Data.FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }
}
