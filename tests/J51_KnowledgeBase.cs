using System.Reflection;
using KnowlageTarget;
using UnityEngine;
using Xunit;

/// <summary>
/// J51: opening a knowledge section is saved in "GameData?tag=KnowledgeTargets" (comma list, no repeats), and a target
/// whose section is in the save counts as shown once it initialises. Narrower start: Interact needs the whole player
/// (animator, touchscreen, camera), so the test starts at the section-open step it ends in (ShowKnowledge's save) and
/// at Initialize, which Start schedules.
/// </summary>
public class J51_KnowledgeBase : EngineTest
{
    static KnowledgeTargetNavigation NewTarget(string section)
    {
        var go = new GameObject("Knowledge_" + section);
        go.AddComponent<LODGroup>();
        var nav = go.AddComponent<KnowledgeTargetNavigation>();
        nav.knowledgeSection = section;
        nav.navigationsThreshold = 1;
        return nav;
    }

    static void Call(object target, string method) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    [Fact]
    public void OpenedSectionsAreSavedOnceAndReadBack()
    {
        var rovers = NewTarget("Rovers");
        var plants = NewTarget("Plants");

        Call(rovers, "TrySave");
        Call(plants, "TrySave");
        Call(rovers, "TrySave"); // already in the list: not added again
        Assert.Equal("Rovers,Plants", ES2.Load<string>("GameData?tag=KnowledgeTargets"));

        // A new target of a saved section reads it as shown; a section not saved is not.
        var again = NewTarget("Plants");
        var other = NewTarget("Plant");
        Frames(1); // Start: finds the LODGroup and schedules Initialize
        Call(again, "Initialize");
        Call(other, "Initialize");
        Assert.True(again.InformationWasShow());
        Assert.False(other.InformationWasShow());
    }
}
