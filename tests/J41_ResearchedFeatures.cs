using Evlemex.OccupyMars.TechTree;
using TechTree.Features;
using Xunit;

/// <summary>J41: a technology bought (TechTreeTechnology.OnTechnologyResearchedUsePoint) runs its features' DoAfterResearch;
/// the feature unlocks at the technology's level and FindNecessaryFeature answers with it learned.</summary>
public class J41_ResearchedFeatures : EngineTest
{
    [Fact]
    public void ABoughtTechnologyUnlocksItsFeature()
    {
        var scene = GameScene.Build();
        var tree = new TechTreeScreen(scene);
        var farming = tree.Add("Farming", TechTreeEnums.Category.Botany, 1, null, false, tree.Add("Seeds", TechTreeEnums.Category.Botany, 0));
        tree.Data.GetTechnology(farming.TechnologyId).featuresList.Add("FasterGrow2");
        tree.AddStarters(TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        tree.Start();
        var features = scene.GameControllerSecond.PossibleFeatures;
        Assert.False(features.FindNecessaryFeature<FasterGrowFeature>().WasLearned);
        Assert.Equal(1f, features.FindNecessaryFeature<FasterGrowFeature>().CalculateMultiplayer());

        scene.GameControllerSecond.DevPointsManager.AddDevPointLevel(TechTreeEnums.Category.Botany);
        farming.OnTechnologyResearchedUsePoint();

        var grow = features.FindNecessaryFeature<FasterGrowFeature>();
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, farming.techState);
        Assert.True(grow.WasLearned);
        Assert.Equal(50f, grow.PercentageModifier);
        Assert.Equal(0.5f, grow.CalculateMultiplayer());
    }
}
