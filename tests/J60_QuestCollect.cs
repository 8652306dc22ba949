using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// J60 (collect quest): TutorialController.StartQuest raises OnQuestStart for its quest; QuestCollect shows the
/// first target of each chain, and each target destroyed (QuestCollectSingleElement) moves its chain on, shows the
/// next one and saves the chain positions (GameData Quest-name). A second QuestCollect in a new scene resumes from
/// that save. Markers are hidden in the HUD settings, so TargetManager only records the targets.
/// </summary>
public class J60_QuestCollect : EngineTest
{
    const string Key = "GameData?tag=Quest-" + nameof(TutorialController.QuestName.Hydrophonics);

    static QuestCollect MakeQuest(List<GameObject>[] chains)
    {
        var go = new GameObject("Collect");
        go.SetActive(false);
        var collect = go.AddComponent<QuestCollect>();
        collect.quest = TutorialController.QuestName.Hydrophonics;
        foreach (var chain in chains) collect.mainList.Add(new QuestCollectTargets { targetsList = chain });
        go.SetActive(true);
        return collect;
    }

    static List<GameObject> Chain(string name, int n)
    {
        var list = new List<GameObject>();
        for (int i = 0; i < n; i++) list.Add(new GameObject(name + i));
        return list;
    }

    static TutorialController Tutorial()
    {
        ES2.Save(new[] { true, true, true, true, true, false }, "GameData?tag=settingsVisibleHUDComponents");
        new GameObject("Targets").AddComponent<TargetManager>();
        var tutorial = new GameObject("Tutorial").AddComponent<TutorialController>();
        tutorial.TutorialQuests = new TutorialQuest[40];
        for (int i = 0; i < 40; i++) tutorial.TutorialQuests[i] = new TutorialQuest();
        return tutorial;
    }

    [Fact]
    public void TargetsAreShownOneByOneAndProgressIsSavedAndResumed()
    {
        var tutorial = Tutorial();

        var a = Chain("A", 2);
        var b = Chain("B", 1);
        var collect = MakeQuest(new[] { a, b });
        Assert.Equal(3, collect.countCollection);
        Assert.False(a[0].activeSelf);
        Frames(1); // Start: subscribes to the tutorial's quest start

        // Another quest starts: nothing shows.
        tutorial.currID = (int)TutorialController.QuestName.BuildField;
        tutorial.StartQuest();
        Assert.False(a[0].activeSelf);

        tutorial.currID = (int)TutorialController.QuestName.Hydrophonics;
        tutorial.StartQuest();
        Assert.True(a[0].activeSelf);
        Assert.True(b[0].activeSelf);
        Assert.False(a[1].activeSelf);
        Assert.Equal(new List<int> { 0, 0 }, collect.index);

        // Collecting A0 shows A1 and saves the chain positions.
        Object.DestroyImmediate(a[0]);
        Assert.True(a[1].activeSelf);
        Assert.Equal(1, collect.collectProgress);
        Assert.Equal(new List<int> { 1, 0 }, ES2.LoadList<int>(Key));
        Object.DestroyImmediate(b[0]);
        Assert.Equal(new List<int> { 1, 1 }, ES2.LoadList<int>(Key));
        Assert.Equal(2, collect.collectProgress);

        // A second quest object (as after a reload): the saved positions are resumed; only A1 is left to collect.
        var tutorial2 = new GameObject("Tutorial").AddComponent<TutorialController>();
        tutorial2.TutorialQuests = tutorial.TutorialQuests;
        var a2 = Chain("C", 2);
        var b2 = Chain("D", 1);
        var again = MakeQuest(new[] { a2, b2 });
        Assert.Equal(2, again.collectProgress);
        Frames(1);
        tutorial2.currID = (int)TutorialController.QuestName.Hydrophonics;
        tutorial2.StartQuest();
        Assert.False(a2[0].activeSelf);
        Assert.True(a2[1].activeSelf);
        Assert.False(b2[0].activeSelf);
        Object.DestroyImmediate(a2[1]);
        Assert.Equal(new List<int> { 2, 1 }, ES2.LoadList<int>(Key));
        Assert.Equal(3, again.collectProgress);
    }

    [Fact]
    public void LeavingTheSceneCollectsNothing()
    {
        var tutorial = Tutorial();
        MakeQuest(new[] { Chain("A", 2), Chain("B", 1) });
        Frames(1);
        tutorial.currID = (int)TutorialController.QuestName.Hydrophonics;
        tutorial.StartQuest();

        UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu"); // the player quits to the menu
        Frames(1);
        Assert.False(ES2.Exists(Key));
    }
}
