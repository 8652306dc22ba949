using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingsUI;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J29: build from the menu. BuildingButton.ClickButton → BuildingDetailsWindow.ClickBuild selects the piece;
/// the Interact press places it (PlayerInputHandler → PlayerBuilder's PlaceObject) and drops the selection; the welder drawn
/// from the hotbar, the attack button held (FPTool's hits on the site) takes the resources until the piece is finished.
/// One item short, the site waits for it. A generator's details (BuildingButton.ClickButton) list its output and no use.</summary>
public class J29_Build : EngineTest
{
    [Fact]
    public void PieceBuiltFromMenuTakesResourcesAndFinishesOnce()
    {
        var scene = GameScene.Build();
        var steel = scene.AddItem("Steel", 10, 50);
        Assert.True(scene.Backpack.TryAddItem(steel, 3, out _)); // one short of the four
        var prefab = BuildingPieces.StepByStep("Wall", steel, 4);
        prefab.gameObject.AddComponent<BoxCollider>(); // what the player looks at

        // The menu: the details window with its requirement row template, and the button for the piece.
        var ui = new GameObject("BuildingMenu");
        var window = ui.AddComponent<BuildingDetailsWindow>();
        Set(window, "buildingName", BuildingPieces.Child(ui, "Name").AddComponent<TextMeshProUGUI>());
        Set(window, "contentRequirements", BuildingPieces.Child(ui, "Content").transform);
        Set(window, "powerInfoPanel", BuildingPieces.Child(ui, "PowerInfo").AddComponent<RectTransform>());
        foreach (var powerRow in new[] { "producedPowerRow", "requiredPowerRow" })
        {
            var rowGo = BuildingPieces.Child(ui, powerRow);
            var powerInfo = System.Activator.CreateInstance(typeof(BuildingDetailsWindow).GetNestedType("PowerInfoRow", System.Reflection.BindingFlags.NonPublic));
            Set(powerInfo, "Transform", rowGo.AddComponent<RectTransform>());
            Set(powerInfo, "DayValueTxt", BuildingPieces.Child(rowGo, "Day").AddComponent<TextMeshProUGUI>());
            Set(powerInfo, "NightValueTxt", BuildingPieces.Child(rowGo, "Night").AddComponent<TextMeshProUGUI>());
            Set(window, powerRow, powerInfo);
        }
        var templates = BuildingPieces.Child(ui, "Templates");
        templates.SetActive(false);
        var row = BuildingPieces.Child(templates, "Requirement").AddComponent<BuildingRequirement>();
        Set(row, "icon", BuildingPieces.Child(row.gameObject, "Icon").AddComponent<Image>());
        Set(row, "textName", BuildingPieces.Child(row.gameObject, "Name").AddComponent<TextMeshProUGUI>());
        var value = BuildingPieces.Child(row.gameObject, "Value").AddComponent<TextMeshProUGUI>();
        Set(row, "textValue", value);
        Set(window, "exampleRequirement", row);
        var button = BuildingPieces.Child(ui, "WallButton").AddComponent<BuildingButton>();
        Set(button, "detailsWindow", window);
        foreach (var f in new[] { "imageButton", "imageCategory" }) Set(button, f, BuildingPieces.Child(button.gameObject, f).AddComponent<Image>());
        Set(button, "translationText", BuildingPieces.Child(button.gameObject, "Text").AddComponent<TextMeshProUGUI>());
        Set(button, "translateComponent", button.GetComponentInChildren<TextMeshProUGUI>().gameObject.AddComponent<Translate>());
        Set(button, "buildingPiece", button.gameObject.AddComponent<UltimateSurvival.GUISystem.BuildingPiece>());
        Tablet(scene, ui);
        Frames(2);

        button.BuildUI(new SingleBuilding("Wall", prefab, KeyTranslation.None, null)); // the menu fills its button

        // A building whose recipe is not known is locked: it is not selected.
        button.ManageColors();
        button.ClickButton();
        window.ClickBuild();
        Assert.Null(scene.Player.SelectedBuildable.Get());

        scene.Inventory.AddRecipe("Wall");
        button.ManageColors(); // as the menu refreshes its buttons
        Assert.True(button.IsUnlock);
        button.ClickButton();
        var shown = window.GetComponentInChildren<BuildingRequirement>().GetComponentsInChildren<TextMeshProUGUI>()[1];
        Assert.Equal("3 / 4", shown.text);
        window.ClickBuild();
        Assert.Same(prefab, scene.Player.SelectedBuildable.Get());
        Assert.False(scene.Touchscreen.opened); // the tablet is put away

        // The welder drawn from the hotbar; the Interact press places the site where the player looks, and building ends.
        J19_HotbarEquip.Draw(scene, scene.AddItem("Welder", 31, 1, GameScene.Float("Durability", 100f)), PlayerTools.Welder, FPTool.ToolPurpose.BuildObjects);
        J19_HotbarEquip.Hold("Interact", 1);
        var site = scene.Player.GetComponent<PlayerBuilder>().m_BuildingHelpers.LastBuilded;
        Assert.NotNull(site);
        Assert.NotSame(prefab, site);
        Assert.Equal(PieceState.Placed, site.State);
        Assert.Null(scene.Player.SelectedBuildable.Get());
        var finished = new List<string>();
        scene.GameEvents.OnBuildingFinishedConstructing += finished.Add;

        // The player walks up to the site and holds the attack button: each hit puts in one item (stack 50 → chunk of 1).
        // One short: the three go in, and the hits after them take nothing; the site waits for the fourth.
        scene.Player.transform.position = site.transform.position - new Vector3(0f, 0f, 1.5f);
        J19_HotbarEquip.Hold("Interact", 40);
        var steps = site.GetComponent<BuildStepByStep>();
        Assert.Equal(3, steps.Progres);
        Assert.Equal(PieceState.Placed, site.State);
        Assert.Empty(finished);
        Assert.True(scene.Backpack.TryAddItem(steel, 2, out _));
        J19_HotbarEquip.Hold("Interact", 40);
        Assert.Equal(PieceState.Builded, site.State);
        Assert.True(steps.TargetObject.activeSelf); // the finished model shown
        Assert.Equal(1, scene.Backpack.GetItemCount("Steel"));
        J19_HotbarEquip.Hold("Interact", 10); // finished: nothing more taken
        Assert.Equal(1, scene.Backpack.GetItemCount("Steel"));
        Assert.Equal(new[] { "Wall" }, finished);

        // A wind generator's button (6 kW/h by day, 3 by night): its details list what it gives, and no use.
        var turbine = BuildingPieces.StepByStep("WindTurbine", steel, 4);
        var generator = turbine.gameObject.AddComponent<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice>();
        generator.isUsingSolarEnergy = false;
        generator.valuePerHour = 6f;
        generator.valuePerHourNight = 3f;
        Set(generator, "valuePerHourNightDefaultInit", false);
        button.BuildUI(new SingleBuilding("WindTurbine", turbine, KeyTranslation.None, null));
        button.ClickButton();
        var produced = Get<object>(window, "producedPowerRow");
        Assert.True(Get<RectTransform>(produced, "Transform").gameObject.activeSelf);
        Assert.Equal("3", Get<TextMeshProUGUI>(produced, "NightValueTxt").text);
        Assert.False(Get<RectTransform>(Get<object>(window, "requiredPowerRow"), "Transform").gameObject.activeSelf);
    }

    /// <summary>The player's tablet, open on the building menu, and the GUI parts closing it touches.</summary>
    static void Tablet(GameScene scene, GameObject menu)
    {
        var gui = new GameObject("GUIController");
        var controller = gui.AddComponent<UltimateSurvival.GUISystem.GUIController>();
        Set(controller, "itemContextMenu", Menu<ItemContextMenu>(gui));
        Set(controller, "itemContextCounterMenu", Menu<ItemContextCounterMenu>(gui));
        var crosshair = BuildingPieces.Child(gui, "Crosshair").AddComponent<CrosshairManager>();
        Set(crosshair.m_CurrentCrosshair, "m_Root", BuildingPieces.Child(crosshair.gameObject, "Dot"));
        var interactables = scene.Player.gameObject.AddComponent<InteractablesManager>();
        Set(interactables, "trigger", scene.Player.gameObject.AddComponent<SphereCollider>());
        Set(scene.GameController, "interactablesManager", interactables);

        var suits = new GameObject("ChangeSuitSystem");
        suits.SetActive(false);
        var model = BuildingPieces.Child(suits, "Actor");
        Set(suits.AddComponent<ChangeSuitSystem>(), "actorProfileUpdater", model.AddComponent<PlayerProfile.ActorProfileUpdater>());
        GameScene.Deserialized(suits);
        suits.SetActive(true);

        var tablet = scene.Touchscreen;
        var go = tablet.gameObject;
        tablet.pipboyTransform = BuildingPieces.Child(go, "Pipboy").transform;
        tablet.normalPos = BuildingPieces.Child(go, "NormalPos").transform;
        tablet.actor = go.AddComponent<Animator>();
        tablet.opened = true;

        // Its pages: the building menu page opened.
        new GameObject("PadDetector").AddComponent<PadDetector>();
        var pages = BuildingPieces.Child(go, "Pages").AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup>();
        var page = new Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup.GroupElement(menu.AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>());
        Set(page, "name", "Buildings");
        Set(pages, "groups", new List<Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup.GroupElement> { page });
        Set(tablet, "pipboyChangePanelGroup", pages);
        pages.EnableGroup("Buildings");
    }

    internal static T Menu<T>(GameObject parent) where T : Component
    {
        var go = BuildingPieces.Child(parent, typeof(T).Name);
        var menu = go.AddComponent<T>();
        Set(menu, "rectTransform", go.AddComponent<RectTransform>());
        Set(menu, "window", go.AddComponent<UltimateSurvival.GUISystem.Window>());
        return menu;
    }
}
