using System.Collections.Generic;
using System.Linq;
using TechTree;
using TechTree.Features;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>J41: a researched technology runs its features' DoAfterResearch; the feature unlocks and FindNecessaryFeature answers with it.</summary>
public class J41_ResearchedFeatures : EngineTest
{
    PossibleFeatures possible;
    FasterGrowFeature fasterGrow;
    SlowerWitheringFeature slowerWithering;
    TechnologyFeatures technologyFeatures;

    void BuildScene()
    {
        var root = new GameObject("PossibleFeatures");
        possible = root.AddComponent<PossibleFeatures>();
        fasterGrow = new GameObject("FasterGrow").AddComponent<FasterGrowFeature>();
        fasterGrow.transform.SetParent(root.transform);
        Set(fasterGrow, "featureLevel", new Dictionary<int, float> { { 1, 25f }, { 2, 50f } });
        slowerWithering = new GameObject("SlowerWithering").AddComponent<SlowerWitheringFeature>();
        slowerWithering.transform.SetParent(root.transform);
        Set(slowerWithering, "featureLevel", new Dictionary<int, float> { { 1, 10f } });
        Set(possible, "features", new List<Feature> { fasterGrow, slowerWithering });

        // The tech tree's feature list: each entry's DoAfterResearch calls into PossibleFeatures, as the scene wires it.
        technologyFeatures = new GameObject("TechnologyFeatures").AddComponent<TechnologyFeatures>();
        var grow = new SimpleFeatures { featureName = "FasterGrow2", DoAfterResearch = new UnityEvent() };
        grow.DoAfterResearch.AddListener(() => possible.UnlockFasterGrow(2));
        var wither = new SimpleFeatures { featureName = "SlowerWithering3", DoAfterResearch = new UnityEvent() };
        wither.DoAfterResearch.AddListener(() => possible.UnlockSlowerWithering(3));
        technologyFeatures.featuresList.Add(grow);
        technologyFeatures.featuresList.Add(wither);
    }

    [Fact]
    public void DoAfterResearchUnlocksTheFeatureThatIsThenFound()
    {
        BuildScene();
        int unlocked = 0;
        fasterGrow.OnFeatureUnlocked += () => unlocked++;

        var found = possible.FindNecessaryFeature<FasterGrowFeature>();
        Assert.Same(fasterGrow, found);
        Assert.False(found.WasLearned);
        Assert.Equal(1f, found.CalculateMultiplayer());
        Assert.Equal(0f, found.CalculatePercentage(200f));

        // What TechTreeTechnology does for each feature of a researched technology.
        technologyFeatures.GetFeature("FasterGrow2").DoAfterResearch.Invoke();

        found = possible.FindNecessaryFeature<FasterGrowFeature>();
        Assert.True(found.WasLearned);
        Assert.Equal(1, unlocked);
        Assert.Equal(50f, found.PercentageModifier);
        Assert.Equal(0.5f, found.CalculateMultiplayer());
        Assert.Equal(100f, found.CalculatePercentage(200f));
        Assert.False(possible.FindNecessaryFeature<SlowerWitheringFeature>().WasLearned);
    }

    [Fact]
    public void UnknownLevelsAndMissingFeatures()
    {
        BuildScene();

        // A level the feature does not list: learned, but with no modifier the factor stays 1.
        technologyFeatures.InvokeTechnologyEvent("SlowerWithering3");
        Assert.True(slowerWithering.WasLearned);
        Assert.Equal(0f, slowerWithering.PercentageModifier);
        Assert.Equal(1f, slowerWithering.CalculateMultiplayer());

        // A feature type not on the object: no answer, and a warning.
        Assert.Null(possible.FindNecessaryFeature<HeavySuitFeature>());
        Assert.Contains(Log, l => l.Contains("Feature was not found"));
        Assert.Null(technologyFeatures.GetFeature("NoSuchFeature"));
    }
}
