using System;
using System.IO;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J08: in the main menu's save list (the menu's start, MainMenu.LoadPanelDelayCoroutine, has
/// SaveLoadMainMenuPanel.Init list two campaign saves from disk), a slot selected and deleted
/// (SaveLoadMainMenuPanel.DeleteSave) loses its folder and button and the last-save tag moves to the remaining save; the
/// last one gone, the tag goes and the menu's load/delete/continue turn off. While a menu transition runs, nothing is
/// deleted.</summary>
public class J08_DeleteSave : EngineTest
{
    static void SaveOnDisk(string folder, string name, int minute, GameMode mode = GameMode.Campaign)
    {
        ES2.Save(name, "SaveData/" + folder + "/GameData?tag=RealSaveName");
        ES2.Save(new RealDateES2(new DateTime(2024, 5, 1, 12, minute, 0)), "SaveData/" + folder + "/GameData?tag=RealSaveDate");
        ES2.Save(mode, "SaveData/" + folder + "/GameData?tag=GameMode");
    }

    static TextMeshProUGUI Text(GameObject parent)
    {
        var go = new GameObject("Text");
        go.transform.SetParent(parent.transform);
        return go.AddComponent<TextMeshProUGUI>();
    }

    /// <summary>The program started and the menu's save list (SaveLoadMainMenuPanel) set up as the menu's scene holds it,
    /// the menu started.</summary>
    static (SaveLoadMainMenuPanel, GameObject, Evlemex.MainMenu, UIMenuManager) Menu()
    {
        // The program starts (DataManager wakes) and its start scene gives way to the menu's.
        StartScene.Register();
        EngineHost.OpenScene(StartScene.Name);
        Frames(3);
        new GameObject("Input").AddComponent<RewiredInputManager>();

        var panelGo = new GameObject("SaveLoadPanel");
        panelGo.SetActive(false);
        var panel = panelGo.AddComponent<SaveLoadMainMenuPanel>();
        var list = new GameObject("List");
        var prefabGo = new GameObject("SaveButton");
        prefabGo.SetActive(false);
        prefabGo.transform.SetParent(list.transform);
        var prefab = prefabGo.AddComponent<ButtonSave>();
        foreach (var f in new[] { "btnText", "dateText", "timeText", "difficultyLevel", "gameVersion" }) Set(prefab, f, Text(prefabGo));
        Set(prefab, "button", prefabGo.AddComponent<Button>());
        Set(prefab, "achievementIcon", new GameObject("Achievement"));
        Set(prefab, "savePanelMainMenu", panel);

        var menuGo = new GameObject("MainMenu");
        menuGo.SetActive(false);
        var menu = menuGo.AddComponent<Evlemex.MainMenu>();
        var closed = new GameObject("Panels"); // the menu's other panels, closed
        closed.SetActive(false);
        GameScene.Parts(closed, menu, "freeplayPanel", "marsGlobeController", "menuOptions", "_eventSystem", "profileEditor", "profileEditorUi", "avatarEditor");
        menu.Continue = new GameObject("Continue");
        menu.DeleteButton = new GameObject("Delete").AddComponent<Button>();
        menu.LoadButton = new GameObject("Load").AddComponent<Button>();
        var menuManager = new GameObject("Menu").AddComponent<UIMenuManager>();
        Set(panel, "mainMenuManager", menuManager);
        Set(panel, "buttonKeepSelectedStatusCategorySave", new GameObject("Tabs").AddComponent<ButtonKeepSelectedStatus>());
        Set(panel, "saveListElementPrefab", prefab);
        Set(panel, "mainMenu", menu);
        Set(menu, "saveLoadMainMenuPanel", panel);
        foreach (var f in new[] { "deletePopUp", "loadPopUp", "versionCheckPopUp" }) Set(panel, f, new GameObject(f).AddComponent<CanvasGroup>());
        panelGo.SetActive(true);
        menuGo.SetActive(true); // the menu starts: its panels are set up a moment later
        for (int i = 0; i < 3; i++) EngineHost.Frame(0.1f);
        return (panel, list, menu, menuManager);
    }

    [Fact]
    public void SelectedSaveIsDeletedAndLastSaveTagMoves()
    {
        SaveOnDisk("Slot_A", "Slot A", 1);
        SaveOnDisk("Slot_B", "Slot B", 2);
        ES2.Save("Slot_B", "playerProfile?tag=lastSaveTag");
        var (panel, list, menu, menuManager) = Menu();
        var dm = DataManager.Instance;

        var buttons = list.GetComponentsInChildren<ButtonSave>();
        Assert.Equal(new[] { "Slot B", "Slot A" }, Array.ConvertAll(buttons, b => b.name)); // newest first
        var slotB = buttons[0];
        slotB.SelectButton();
        panel.SetLastSelected(slotB);

        menuManager.IsTransitionCorutineRunning = true;
        panel.DeleteSave();
        Assert.True(Directory.Exists(Path.Combine(DataPath, "SaveData", "Slot_B")));
        menuManager.IsTransitionCorutineRunning = false;

        panel.DeleteSave();
        Frames(1);
        Assert.False(Directory.Exists(Path.Combine(DataPath, "SaveData", "Slot_B")));
        Assert.True(slotB == null);
        Assert.Equal("Slot_A", dm.PlayerPrefsManager.GetLastSaveTag());
        Assert.Equal("Slot_A", ES2.Load<string>("playerProfile?tag=lastSaveTag"));

        buttons[1].SelectButton();
        panel.SetLastSelected(buttons[1]);
        panel.DeleteSave();
        Assert.False(Directory.Exists(Path.Combine(DataPath, "SaveData", "Slot_A")));
        Assert.False(dm.PlayerPrefsManager.HasLastSaveTag());
        Assert.False(menu.DeleteButton.interactable);
        Assert.False(menu.LoadButton.interactable);
        Assert.False(menu.Continue.activeSelf);
    }

    /// <summary>Two campaign saves and a free play save: the free play list shown, its save deleted, and the campaign list
    /// shown again: the list holds the two campaign saves, on the buttons made at the start.</summary>
    [Fact]
    public void ButtonsAreReusedOverCategoriesAndADelete()
    {
        SaveOnDisk("Slot_A", "Slot A", 1);
        SaveOnDisk("Slot_B", "Slot B", 2);
        SaveOnDisk("Slot_F", "Slot F", 3, GameMode.FreePlay);
        var (panel, list, _, _) = Menu();

        panel.OnCategoryChange((int)GameMode.FreePlay);
        var slotF = Assert.Single(list.GetComponentsInChildren<ButtonSave>());
        slotF.SelectButton();
        panel.SetLastSelected(slotF);
        panel.DeleteSave();
        Frames(1);
        panel.OnCategoryChange((int)GameMode.Campaign);
        Assert.Equal(new[] { "Slot B", "Slot A" }, Array.ConvertAll(list.GetComponentsInChildren<ButtonSave>(), b => b.name));
        Assert.Equal(3, list.GetComponentsInChildren<ButtonSave>(true).Length); // the two shown and the prefab
    }
}
