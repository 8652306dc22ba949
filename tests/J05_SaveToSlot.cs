using System;
using System.IO;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

/// <summary>J05: the pause menu's save panel, SaveGamePausePanel.NewSaveData, on the gameplay scene. The name typed
/// goes into a folder under SaveData/ (with the same name twice, dot and all, two folders: the second gets "(1)"), holding the
/// game's flags, the real name and what OnSaveData's subscribers wrote; the last-save tag points at it and the new
/// save is listed. While saving is blocked (CanSave false), nothing is written and "can't save now" is shown. SaveGame on a
/// save picked in the list writes over that save: no new one is made, and loading it gives the state saved last.</summary>
public class J05_SaveToSlot : EngineTest
{
    public override void Dispose() { DataManager.Instance = null; base.Dispose(); }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>The pause menu: its panel switcher (master while the menu is open), the save panel and its list; the menu opened.</summary>
    static SaveGamePausePanel SavePanel(out TMP_InputField input, out GameObject list)
    {
        var menu = new GameObject("PauseMenu");
        var changePanel = menu.AddComponent<ChangePanel>();
        var panel = Child(menu, "SavePanel").AddComponent<SaveGamePausePanel>();
        var nameField = Child(panel.gameObject, "SaveName").AddComponent<UIInputFieldSavePanelCancelElement>();
        input = nameField.gameObject.AddComponent<TMP_InputField>();
        Set(nameField, "inputField", input);
        Set(panel, "inputFieldPanel", nameField);
        foreach (var f in new[] { "savePopUp", "deletePopUp", "loadPopUp", "versionCheckPopUp" }) Set(panel, f, Child(panel.gameObject, f).AddComponent<CanvasGroup>());
        Set(panel, "pauseMenuManager", menu.AddComponent<UIMenuManager>());
        Set(panel, "buttonKeepSelectedStatusCategorySave", menu.AddComponent<ButtonKeepSelectedStatus>());
        list = Child(panel.gameObject, "List");
        var button = SaveButton(list);
        Set(button, "savePanelPauseMenu", panel);
        Set(panel, "saveListElementPrefab", button);
        GameScene.Deserialized(menu);
        Frames(1);
        changePanel.Enable(true);
        panel.Init();
        return panel;
    }

    [Fact]
    public void NewSaveGoesToItsOwnFolder()
    {
        GameScene.Words((nameof(KeyTranslation.SaveDone), "Game saved"), (nameof(KeyTranslation.CantSaveRightNow), "Can't save right now")); // the project's string table, with the save panel's words
        var scene = GameScene.Build();

        var panel = SavePanel(out var input, out var list);
        input.text = "Base: day 1.5";
        panel.NewSaveData();
        panel.NewSaveData(); // the same name again (in the same second the folder name gets " (1)")
        Frames(2);

        var folders = Array.ConvertAll(Directory.GetDirectories(Path.Combine(DataPath, "SaveData")), Path.GetFileName);
        Array.Sort(folders);
        Assert.Equal(2, folders.Length);
        foreach (var folder in folders)
        {
            Assert.Matches(@"^\d+_Base\+_day_1\.5(_\(1\))?$", folder);
            Assert.Equal("Base: day 1.5", ES2.Load<string>("SaveData/" + folder + "/GameData?tag=RealSaveName"));
            Assert.Equal(GameMode.Campaign, ES2.Load<GameMode>("SaveData/" + folder + "/GameData?tag=GameMode"));
            Assert.True(ES2.Exists("SaveData/" + folder + "/GameData?tag=PlayerAndSuitParams")); // written by the suit's OnSaveData
        }
        Assert.Contains(DataManager.Instance.PlayerPrefsManager.GetLastSaveTag(), folders);
        Assert.Equal(2, list.GetComponentsInChildren<ButtonSave>().Length);

        // A name ending in a dot (its folder "..._Rest_stop_"), twice: the first save is kept, the second goes to a folder of
        // its own (in the same second the name gets "(1)").
        scene.Player.Health.Set(40f);
        input.text = "Rest stop.";
        panel.NewSaveData();
        var first = Path.GetFileName(Assert.Single(Directory.GetDirectories(Path.Combine(DataPath, "SaveData"), "*_Rest_stop_")));
        scene.Player.Health.Set(70f);
        panel.NewSaveData();
        Assert.Equal(40f, ES2.Load<PlayerAndSuitParamsES2>("SaveData/" + first + "/GameData?tag=PlayerAndSuitParams").hp);
        Assert.Equal(4, Directory.GetDirectories(Path.Combine(DataPath, "SaveData")).Length);

        // Saving blocked (a cutscene, a load under way): nothing written, the player is told.
        DataManager.Instance.BlockCanSaveLoad();
        panel.NewSaveData();
        Frames(2);
        Assert.Equal(4, Directory.GetDirectories(Path.Combine(DataPath, "SaveData")).Length);
        Assert.Equal("Game saved", Get<string>(scene.InfoPanel, "messageToDisplay")); // the save's message still on the panel,
        Assert.Equal("Can't save right now", scene.InfoPanel.messageQueue[^1].message); // the refusal shown after it
    }

    [Fact]
    public void SavingOnASelectedSlotOverwritesIt()
    {
        var game = GameScene.NewFreePlay(false);
        var panel = SavePanel(out var input, out var list);
        game.Player.Health.Set(40f);
        input.text = "Outpost";
        panel.NewSaveData();
        Frames(2);

        // The player's state changes, then he picks the listed save and saves over it.
        game.Player.Health.Set(70f);
        var slot = Assert.Single(list.GetComponentsInChildren<ButtonSave>());
        slot.SelectButton();
        panel.SetLastSelected(slot);
        panel.SaveGame();
        Frames(2);
        Assert.Single(Directory.GetDirectories(Path.Combine(DataPath, "SaveData"))); // no new save made
        Assert.Single(list.GetComponentsInChildren<ButtonSave>());

        game.Player.Health.Set(90f);
        var loaded = GameScene.OnNextLoad();
        Assert.True(DataManager.Instance.SaveFileManager.LoadGame());
        Frames(30);
        Assert.InRange(loaded.Player.Health.Get(), 70f, 75f); // the overwritten save's health (the player heals a little since)
    }

    /// <summary>A save list's button template (inactive, under <paramref name="list"/>), with its texts, button, icon and screenshot.</summary>
    internal static ButtonSave SaveButton(GameObject list)
    {
        var prefab = Child(list, "SaveButton");
        prefab.SetActive(false);
        var button = prefab.AddComponent<ButtonSave>();
        foreach (var f in new[] { "btnText", "dateText", "timeText", "difficultyLevel", "gameVersion" }) Set(button, f, Child(prefab, f).AddComponent<TextMeshProUGUI>());
        Set(button, "button", prefab.AddComponent<Button>());
        Set(button, "achievementIcon", Child(prefab, "Achievement"));
        Set(button, "screenImage", Child(prefab, "Screen").AddComponent<Image>());
        return button;
    }
}
