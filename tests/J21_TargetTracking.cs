using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.Minimap;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using Xunit;

/// <summary>J21: on the tablet's map page a right click on a building places a pin named after it; a right click on
/// the pin opens its menu again (no second pin); its menu's Track option and a colour track it (TargetManager keeps it
/// in that colour). A left click on the building opens its info panel. The game saved and loaded, the pin is back
/// where it was, still tracked. The HUD is off in the settings, so no helmet markers are made.</summary>
public class J21_TargetTracking : EngineTest
{
    readonly bool m_Hud = Values.Interface.ENABLE_HUD;
    public J21_TargetTracking() => Values.Interface.ENABLE_HUD = false;
    public override void Dispose() { Values.Interface.ENABLE_HUD = m_Hud; DataManager.Instance = null; DataManager.isLoadData = false; base.Dispose(); }

    [Fact]
    public void PinPlacedTrackedSavedAndLoaded()
    {
        GameScene.Words((nameof(KeyTranslation.SolarPanel), "Solar panel")); // the project's string table, with the solar panel's name
        var game = GameScene.NewFreePlay(false);
        SolarPanel(game.Player.transform.position); // at the player's place: the map's centre
        var page = game.Pipboy.BasePanel;
        page.Enable(true); // the tablet's map page opened
        Frames(1);
        var map = page.BaseMap;
        Click(map, PointerEventData.InputButton.Right); // on the panel, at the map's centre (the player's place)
        var pin = Assert.Single(map.MapPins);
        Assert.Equal("Solar panel", pin.TextName);
        var menu = Get<MapPinContextMenu>(map, "mapPinContextMenu");
        Click(map, PointerEventData.InputButton.Left); // closes the pin's menu
        Click(map, PointerEventData.InputButton.Right); // on the pin: its menu again, no second pin
        Assert.Same(pin, Assert.Single(map.MapPins));
        Assert.Same(menu, page.GetSelectableQueueElement()?.Selectable);
        var options = Get<Transform>(menu, "optionsParent").GetComponentsInChildren<MapPinContextMenuOption>();
        options[pin.ActionsTypes.IndexOf(MapPinContextMenuActionType.TRACK)].OnButtonClick();
        var colours = Get<MapPinContextTrackMenu>(menu, "mapPinContextTrackMenu");
        colours.ButtonClick(TrackButton.SearchButton(Get<List<TrackButton>>(colours, "trackButtons"), TrackButtonColor.RED));

        Assert.Equal(TrackButtonColor.RED, pin.TrackButtonColor);
        var tracked = Assert.Single(Get<List<Target>>(game.TargetManager, "mapPinsTargets"));
        Assert.Same(pin.transform.parent, tracked.GetTargetPoint());
        Assert.Equal(Color.red, tracked.Color);
        var placed = pin.transform.parent.position;
        Click(map, PointerEventData.InputButton.Left); // closes the pin's menu
        Click(map, PointerEventData.InputButton.Left); // on the panel: its info panel
        Assert.Same(page.BuildingInfoPanel, page.GetSelectableQueueElement()?.Selectable);
        Assert.Equal("Solar panel", Get<TMPro.TextMeshProUGUI>(page.BuildingInfoPanel, "buildingName").text);

        var dm = DataManager.Instance;
        dm.SaveFileManager.SetSaveData("Pinned", "1 Pinned");
        dm.SaveFileManager.SaveGame();
        var loaded = GameScene.OnNextLoad();
        Assert.True(dm.SaveFileManager.LoadGame());
        Frames(30);

        pin = Assert.Single(loaded.Pipboy.BasePanel.BaseMap.MapPins);
        Assert.Equal(TrackButtonColor.RED, pin.TrackButtonColor);
        Assert.True(Vector3.Distance(placed, pin.transform.parent.position) < 0.01f);
        tracked = Assert.Single(Get<List<Target>>(loaded.TargetManager, "mapPinsTargets"));
        Assert.Same(pin.transform.parent, tracked.GetTargetPoint());
        Assert.Equal(Color.red, tracked.Color);
    }

    static void Click(BaseMap map, PointerEventData.InputButton button)
        => map.OnPointerClick(new PointerEventData(EventSystem.current) { button = button, position = Vector2.zero });

    /// <summary>A finished solar panel (nothing left to build), its collider on the buildings' layer (8).</summary>
    static void SolarPanel(Vector3 at)
    {
        var go = new GameObject("SolarPanel") { layer = 8 };
        go.SetActive(false);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
        go.AddComponent<UltimateSurvival.Building.BuildingPiece>();
        var steps = go.AddComponent<BuildStepByStep>();
        steps.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        steps.TargetObject = new GameObject("Model");
        go.AddComponent<UltimateSurvival.EntityEventHandler>();
        go.AddComponent<UltimateSurvival.PieceVitals>().translateKey = KeyTranslation.SolarPanel;
        GameScene.Deserialized(go);
        go.SetActive(true);
        EngineHost.Frame();
        steps.CheckIfFinished(false);
    }
}
