using UnityEngine;
using Xunit;

/// <summary>J60 (tutorial chain): in the campaign going on after the intro, TutorialController.QuestEnd moves the chain
/// on and saves TutorialProgress; the game is saved, the chain moves on once more, then the save is loaded: the new
/// scene's TutorialController (hooked to DataManager.OnLoadData when it wakes) reads the saved progress back.</summary>
public class J60_TutorialProgress : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static TutorialController Tutorial;

    /// <summary>The gameplay scene's tutorial chain (five quests) and the tablet's tutorial buttons.</summary>
    static void TutorialParts(GameScene scene)
    {
        var go = new GameObject("TutorialController");
        go.SetActive(false);
        Tutorial = go.AddComponent<TutorialController>();
        Tutorial.TutorialQuests = new TutorialQuest[5];
        for (int i = 0; i < 5; i++) Tutorial.TutorialQuests[i] = new TutorialQuest();
        Tutorial.MalyZnacznik = new GameObject("MissionMarker");
        go.SetActive(true);
        new GameObject("TutorialButtons").AddComponent<PreapearTouchscreenForTutorial>();
    }

    [Fact]
    public void SavedProgressIsResumedByALoad()
    {
        GameScene.NewFreePlay(true, TutorialParts);
        var dm = DataManager.Instance;
        var first = Tutorial;
        first.QuestEnd();
        first.QuestEnd();
        Assert.Equal(2, first.currID);
        Assert.Equal(2, ES2.Load<int>("GameData?tag=TutorialProgress"));

        dm.SaveFileManager.SetSaveData("Tutorial", "Tutorial");
        dm.SaveFileManager.SaveGame();
        first.QuestEnd();
        Assert.Equal(3, ES2.Load<int>("GameData?tag=TutorialProgress"));

        dm.SaveFileManager.SetSaveData("Tutorial", "Tutorial");
        Assert.True(dm.SaveFileManager.LoadGame());
        Frames(30);

        Assert.True(first == null && Tutorial != null);
        Assert.Equal(2, Tutorial.currID);
        Assert.False(TutorialController.isTutorialEnded);
    }
}
