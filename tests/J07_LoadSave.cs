using System.Linq;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

/// <summary>J07: a free play game saved, the player's state changed, then the pause menu's load panel lists the save and
/// LoadGamePausePanel.Load loads it: the free play scene set is loaded again, OnLoadData gives the new scene's player
/// the saved health and drunk level (its effect shown again) and the message history as saved (not a later save's), the hotbar gets its tool back and the game is a loaded free play game. A slot with no save answers false and loads nothing.</summary>
public class J07_LoadSave : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The pause menu's load panel with its list of saves.</summary>
    static LoadGamePausePanel LoadPanel(out GameObject list)
    {
        var menu = new GameObject("PauseMenu");
        var panel = Child(menu, "LoadPanel").AddComponent<LoadGamePausePanel>();
        foreach (var f in new[] { "deletePopUp", "loadPopUp", "versionCheckPopUp" }) Set(panel, f, Child(panel.gameObject, f).AddComponent<CanvasGroup>());
        Set(panel, "pauseMenuManager", menu.AddComponent<UIMenuManager>());
        Set(panel, "buttonKeepSelectedStatusCategorySave", menu.AddComponent<ButtonKeepSelectedStatus>());
        list = Child(panel.gameObject, "List");
        var button = J05_SaveToSlot.SaveButton(list);
        Set(button, "savePanelPauseMenu", panel);
        Set(panel, "saveListElementPrefab", button);
        GameScene.Deserialized(menu);
        return panel;
    }

    [Fact]
    public void SavedGameIsLoadedBack()
    {
        System.Action<GameScene> drill = g =>
        {
            g.AddItem("Drill", 30); // a hand tool's kind in the item database (an asset)
            // The player's drunk effect: its post-processing volume with a chromatic aberration.
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.AddSettings<ChromaticAberration>();
            var volume = g.Player.gameObject.AddComponent<PostProcessVolume>();
            volume.sharedProfile = profile;
            Set(g.Player.gameObject.AddComponent<Evlemex.OccupyMars.Player.PlayerDrunk>(), "drunkPostProcessing", volume);
        };
        var game = GameScene.NewFreePlay(false, drill);
        var dm = DataManager.Instance;
        game.Player.Health.Set(40f);
        game.Player.Drunk.Set(40f);
        Assert.True(game.HotbarContainer.TryAddItem("Drill"));
        game.NotificationController.ShowMessage("Storm ahead", 10, false, InfoPanelManager.MType.Info, true);
        dm.SaveFileManager.SetSaveData("Before the storm", "1 Before the storm");
        dm.SaveFileManager.SaveGame();
        game.Player.Health.Set(90f);
        game.NotificationController.ShowMessage("Storm over", 10, false, InfoPanelManager.MType.Info, true);
        dm.SaveFileManager.SetSaveData("After the storm", "2 After the storm"); // a second save, in another slot
        dm.SaveFileManager.SaveGame();

        var panel = LoadPanel(out var list);
        panel.Init();
        panel.OnCategoryChange((int)GameMode.FreePlay);
        Frames(2);
        var button = list.GetComponentsInChildren<ButtonSave>().Single(b => b.name == "Before the storm");

        var loaded = GameScene.OnNextLoad(drill);
        button.SelectButton();
        panel.SetLastSelected(button);
        panel.Load();
        Frames(30);

        Assert.True(loaded.Player != null && game.Player == null);
        Assert.InRange(loaded.Player.Health.Get(), 40f, 45f); // the saved health (the player heals a little since)
        Assert.Equal(1, loaded.HotbarContainer.GetItemCount("Drill")); // the hotbar's tool
        Assert.Equal(40f, loaded.Player.Drunk.Get());
        var aberration = loaded.Player.GetComponent<PostProcessVolume>().profile.GetSetting<ChromaticAberration>();
        Assert.Equal(0.6f, aberration.intensity.value, 3); // drunk 40 of 100, by the effect's intensity 1.5
        var history = loaded.NotificationController.NotificationCollection.Select(n => n.Message);
        Assert.Contains("· Storm ahead", history); // the history as saved, not as the later save left it
        Assert.DoesNotContain("· Storm over", history);
        Assert.Equal(GameMode.FreePlay, dm.GetMode());
        Assert.True(DataManager.isLoadData);
        Assert.False(dm.DuringSceneUnloading); // the old scenes are gone: the game plays on as loaded

        // A save whose folder has no history (as saves made before it was kept) loaded: no other save's history comes with it.
        var older = loaded.SaveAndLoad(() =>
        {
            System.IO.File.Delete(Application.persistentDataPath + "/SaveData/1_Saved/NotificationData");
            loaded.NotificationController.ShowMessage("Dust devil", 10, false, InfoPanelManager.MType.Info, true);
            dm.SaveFileManager.SetSaveData("Later", "3 Later");
            dm.SaveFileManager.SaveGame();
            dm.SaveFileManager.SetSaveData("Saved", "1 Saved");
        });
        Assert.DoesNotContain("· Dust devil", older.NotificationController.NotificationCollection.Select(n => n.Message));

        // A slot with no save: nothing is loaded.
        dm.SaveFileManager.SetSaveData("", "Missing");
        Assert.False(dm.SaveFileManager.LoadGame());
    }

    /// <summary>The wrist panel's save list (SetSaveDataInPipboy), opened on the tablet's menu, with its button template.</summary>
    static SetSaveDataInPipboy WristSaveList(out GameObject list)
    {
        var tablet = new GameObject("TabletMenu");
        var panel = Child(tablet, "SaveList").AddComponent<SetSaveDataInPipboy>();
        Set(panel, "inputFieldPanel", Child(panel.gameObject, "SaveName").AddComponent<InputFieldChangePanel>());
        Set(panel, "buttonKeepSelectedStatus", tablet.AddComponent<ButtonKeepSelectedStatus>());
        list = Child(panel.gameObject, "List");
        var button = J05_SaveToSlot.SaveButton(list);
        Set(panel, "saveListElementPrefab", button);
        GameScene.Deserialized(tablet);
        Frames(1);
        return panel;
    }

    /// <summary>The wrist panel's save list, opened in load mode, lists the free play saves by their names, with their dates;
    /// opened again after a further save (its buttons reused) it lists all three, and the save picked there is the one
    /// loaded (a name with a dot too).</summary>
    [Fact]
    public void TheWristPanelsListLoadsTheSavePicked()
    {
        var game = GameScene.NewFreePlay(false);
        GameScene.Crosshair();
        J16_FatigueCold.Tablet(game); // the tablet the list is on, closed when a save is loaded from it
        var dm = DataManager.Instance;
        game.Player.Health.Set(40f);
        dm.SaveFileManager.SetSaveData("Day 1.5", "1 Day 1.5");
        dm.SaveFileManager.SaveGame();
        game.Player.Health.Set(90f);
        dm.SaveFileManager.SetSaveData("Night", "2 Night");
        dm.SaveFileManager.SaveGame();

        var panel = WristSaveList(out var list);
        panel.Enable(true);
        Frames(2);
        var shown = list.GetComponentsInChildren<ButtonSave>();
        Assert.Equal(new[] { "Day 1.5", "Night" }, shown.Select(b => b.name).OrderBy(n => n));
        var saved = ES2.Load<RealDateES2>("SaveData/1_Day_1.5/GameData?tag=RealSaveDate").CreateDateTime();
        Assert.Equal(saved, shown.Single(b => b.name == "Day 1.5").DateTime);

        dm.SaveFileManager.SetSaveData("Later", "3 Later");
        dm.SaveFileManager.SaveGame();
        panel.Disable(true);
        panel.Enable(true);
        Frames(2);
        shown = list.GetComponentsInChildren<ButtonSave>();
        Assert.Equal(new[] { "Day 1.5", "Later", "Night" }, shown.Select(b => b.name).OrderBy(n => n));

        var loaded = GameScene.OnNextLoad();
        shown.Single(b => b.name == "Day 1.5").SelectButton();
        panel.LoadOrSave();
        Frames(30);
        Assert.True(loaded.Player != null && game.Player == null);
        Assert.InRange(loaded.Player.Health.Get(), 40f, 45f); // the picked save's health (the player heals a little since)
    }

    /// <summary>A free play save from before the difficulty was kept (seven start conditions: landing site, wealth 0 (the easy choice),
    /// weather, equipment, technologies, consumption, seed) loaded in a game started with medium wealth: the difficulty is
    /// worked out from the save's conditions (easy, so no achievements) and stored with them.</summary>
    [Fact]
    public void OldFreePlaySaveGetsItsDifficultyFromItsOwnConditions()
    {
        Freeplay.Data.FreeplayStartConditions.WEALTH_RESOURCES = 1; // chosen in the menu for this game
        var game = GameScene.NewFreePlay(false);
        game.SaveAndLoad(() => ES2.Save(new System.Collections.Generic.List<int> { 0, 0, 1, 1, 2, 1, 42 }, "SaveData/1_Saved/GameData?tag=FreeplayStartConditions"));
        Assert.Equal(0, Freeplay.Data.FreeplayStartConditions.DIFFICULTY_LEVEL);
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 1, 42, 0, 0 }, ES2.LoadList<int>("GameData?tag=FreeplayStartConditions"));
    }
}
