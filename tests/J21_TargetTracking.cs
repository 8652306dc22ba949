using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.Minimap;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>J21: on the tablet's map page a right click places a pin; its menu's Track option and a colour track it
/// (TargetManager keeps it in that colour). The game saved and loaded, the pin is back where it was, still tracked.
/// The HUD is off in the settings, so no helmet markers are made.</summary>
public class J21_TargetTracking : EngineTest
{
    readonly bool m_Hud = Values.Interface.ENABLE_HUD;
    public J21_TargetTracking() => Values.Interface.ENABLE_HUD = false;
    public override void Dispose() { Values.Interface.ENABLE_HUD = m_Hud; DataManager.Instance = null; DataManager.isLoadData = false; base.Dispose(); }

    [Fact]
    public void PinPlacedTrackedSavedAndLoaded()
    {
        var game = GameScene.NewFreePlay(false);
        var page = game.Pipboy.BasePanel;
        page.Enable(true); // the tablet's map page opened
        Frames(1);
        var map = page.BaseMap;
        map.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right, position = new Vector2(100, -50) });
        var pin = Assert.Single(map.MapPins);
        var menu = Get<MapPinContextMenu>(map, "mapPinContextMenu");
        var options = Get<Transform>(menu, "optionsParent").GetComponentsInChildren<MapPinContextMenuOption>();
        options[pin.ActionsTypes.IndexOf(MapPinContextMenuActionType.TRACK)].OnButtonClick();
        var colours = Get<MapPinContextTrackMenu>(menu, "mapPinContextTrackMenu");
        colours.ButtonClick(TrackButton.SearchButton(Get<List<TrackButton>>(colours, "trackButtons"), TrackButtonColor.RED));

        Assert.Equal(TrackButtonColor.RED, pin.TrackButtonColor);
        var tracked = Assert.Single(Get<List<Target>>(game.TargetManager, "mapPinsTargets"));
        Assert.Same(pin.transform.parent, tracked.GetTargetPoint());
        Assert.Equal(Color.red, tracked.Color);
        var placed = pin.transform.parent.position;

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
}
