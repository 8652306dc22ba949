/*
 * Fills in two tablet pages for tests, in the shape the gameplay scene holds them. Map wires the
 * base map on an existing panel, and its root stays inactive while GameScene.Parts and
 * GameScene.Set supply the parts and fields. An inactive Prefabs child holds the camera, pin and
 * menu option templates, and an in-memory colour asset gives the track colours. The pin menu, its
 * sub-menus and the building info panel then get their parts. Knowledge builds a knowledge
 * controller under the tablet from an in-memory setting and three templates, then ends with
 * GameScene.Deserialized. Child is the shared helper that parents each new object and sets its
 * active state.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Minimap;
using KnowlageBase;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The tablet's pages as the gameplay scene holds them (each hidden by its canvas group until opened).</summary>
public static class TabletPages
{
    /// <summary>The map page with its map, kept off until the page opens: the map's camera and pin prefabs, its colours
    /// (an asset), the pin's menu with its "Track" colour buttons, and the building info panel.</summary>
    public static void Map(BasePanel page)
    {
        var map = page.BaseMap;
        var root = map.gameObject;
        // The map root stays inactive from here on, so the GetComponentInChildren calls below pass
        // true to reach its inactive children.
        root.SetActive(false);
        root.AddComponent<RectTransform>();
        GameScene.Parts(page, "buttonKeepSelectedStatus");
        GameScene.Parts(map, "mapCollider", "gamepadCursor", "posText", "mapPinContextMenu");
        GameScene.Set(map, "basePanel", page);
        // Gives the collider that Parts supplied for mapCollider a fixed size instead of the
        // default unit box.
        map.GetComponentInChildren<BoxCollider>(true).size = new Vector3(1000, 800, 1);
        GameScene.Set(map, "mapTerrainMaterial", new Material((Shader)null));

        // Inactive, so the camera, pin and option templates under it never run as live objects.
        var prefabs = Child(root, "Prefabs", false);
        var camera = Child(prefabs, "BaseMapCamera", true).AddComponent<BaseMapCamera>();
        GameScene.Parts(camera, "mapCamera", "noise", "cameraLight");
        camera.Camera.orthographic = true; // looks straight down on the terrain
        camera.Camera.orthographicSize = 100;
        camera.Camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        GameScene.Set(map, "baseMapCamera", camera);
        // The pin template is a root with a tween manager and a child holding the MapPin, so the
        // map gets the root as its prefab, not the pin itself.
        var pinRoot = Child(prefabs, "PinPoint", true);
        pinRoot.AddComponent<TweenManagerPin>();
        var pin = Child(pinRoot, "Pin", true).AddComponent<MapPin>();
        pin.gameObject.layer = 8; // the map's rays look for pins and buildings on layer 8
        pin.gameObject.AddComponent<BoxCollider>();
        GameScene.Parts(pin, "textTMP", "textRectTransform", "sprite");
        // The actions a pin's context menu can list.
        pin.ActionsTypes = new List<MapPinContextMenuActionType> { MapPinContextMenuActionType.REMOVE, MapPinContextMenuActionType.NAME,
            MapPinContextMenuActionType.TRACK, MapPinContextMenuActionType.ICON, MapPinContextMenuActionType.ADD_TO_LIST };
        GameScene.Set(map, "pinPointPrefab", pinRoot);

        var colours = ScriptableObject.CreateInstance<MiniMapDatabase>();
        var targets = new List<MiniMapDatabase.Target>();
        // One target per track colour, each pairing a TrackButtonColor with the Unity colour drawn
        // for it.
        foreach (var (kind, colour) in new[] { (TrackButtonColor.YELLOW, Color.yellow), (TrackButtonColor.RED, Color.red), (TrackButtonColor.GREEN, Color.green) })
        {
            var target = new MiniMapDatabase.Target();
            GameScene.Set(target, "trackButtonColor", kind);
            GameScene.Set(target, "color", colour);
            targets.Add(target);
        }
        GameScene.Set(colours, "targets", targets);
        GameScene.Set(map, "miniMapDatabase", colours);

        // The pin's menu: its options (copied from a template) and the name, icon and track menus they open.
        var menu = map.GetComponentInChildren<MapPinContextMenu>(true);
        // One keep-on-screen rect is shared by the menu and its three sub-menus, so all of them
        // are kept inside the same area.
        var screen = Child(root, "KeepOnScreen", true).AddComponent<RectTransform>();
        GameScene.Set(menu, "baseMap", map);
        GameScene.Set(menu, "keepOnScreenInspectorsRect", screen);
        GameScene.Parts(menu, "window", "rectTransform", "optionsParent", "mapPinContextIconMenu", "mapPinContextNameMenu", "mapPinContextTrackMenu");
        // Placed under the inactive Prefabs object, so the template itself never shows.
        var option = Child(prefabs, "Option", true).AddComponent<MapPinContextMenuOption>();
        GameScene.Parts(option, "rectTransform", "text", "rightCenterPoint", "gamepadIconText");
        GameScene.Set(menu, "optionTemplate", option);
        var track = menu.GetComponentInChildren<MapPinContextTrackMenu>(true);
        var buttons = new List<TrackButton>();
        // Builds a button for every value of the enum, each on a child named after its colour, so
        // a value added to TrackButtonColor gets a button with no change here.
        foreach (TrackButtonColor colour in System.Enum.GetValues(typeof(TrackButtonColor)))
        {
            var button = new TrackButton();
            GameScene.Set(button, "button", Child(track.gameObject, colour.ToString(), true).AddComponent<Button>());
            GameScene.Set(button, "trackButtonColor", colour);
            buttons.Add(button);
        }
        GameScene.Set(track, "trackButtons", buttons);
        // The three sub-menus share a base type, so one loop gives each a window, a rect transform
        // and the shared screen rect.
        foreach (var sub in new MapPinContextBaseTypeMenu[] { track, menu.GetComponentInChildren<MapPinContextIconMenu>(true), menu.GetComponentInChildren<MapPinContextNameMenu>(true) })
        {
            GameScene.Parts(sub, "window", "rectTransform");
            GameScene.Set(sub, "keepOnScreenInspectorsRect", screen);
        }

        // The building info panel: its name, icon, opening tweens, and its readings, each on a row of its own.
        GameScene.Parts(page, "buildingInfoPanel");
        var info = page.BuildingInfoPanel;
        GameScene.Parts(info, "icon", "buildingName", "tweenManager", "tweenManagerRemote");
        // Each reading gets a child named after its field plus Row. That row is passed to Parts
        // alongside the panel and the field name, so each reading sits on a row of its own.
        foreach (var text in new[] { "hPText", "powerText", "powerAllBuildingText", "pressureText", "radiationText", "waterText", "oxygenText",
                                     "methaneText", "magazinePowerText", "magazineWaterText", "magazineOxygenText", "magazineMethaneText" })
            GameScene.Parts(Child(info.gameObject, text + "Row", true), info, text);

        // The canvas group is added before activation, so it is already there when the page's
        // components start.
        page.gameObject.AddComponent<CanvasGroup>();
        page.gameObject.SetActive(true);
    }

    /// <summary>The knowledge base page: its sections (an asset: two categories of one section, one page each) and the
    /// category, section and page templates it copies them from.</summary>
    public static void Knowledge(PipboyGUI tablet)
    {
        var page = Child(tablet.gameObject, "Knowledge", true);
        page.AddComponent<CanvasGroup>();
        // The controller is also stored on the tablet, which reaches this page through its
        // knowledge field.
        var knowledge = tablet.knowledge = page.AddComponent<KnowledgeController>();
        var setting = ScriptableObject.CreateInstance<KnowlageSetting>();
        setting.categories = new List<Category>();
        // Two categories, each holding one section with one page; that page's text is the section
        // name followed by "explained".
        foreach (var (category, section) in new[] { ("Vehicles", "Rovers"), ("Plants", "Tomato") })
        {
            var entry = ScriptableObject.CreateInstance<KnowledgeSection>();
            // The asset name and the section name are given the same text.
            entry.sectionName = entry.name = section;
            entry.pages = new List<Page> { new Page { tempText = section + " explained" } };
            setting.categories.Add(new Category { categoryName = category, sections = new List<KnowledgeSection> { entry } });
        }
        // Called only once both categories are in the list, so it sees all of them.
        setting.Categorize();
        GameScene.Set(knowledge, "availableSettings", new List<KnowlageSetting> { setting });
        GameScene.Parts(knowledge, "categoryTitle", "changePanel", "changePanelGroup");
        knowledge.CategoryTitle.gameObject.AddComponent<TextMeshProUGUI>();
        var templates = Child(page, "Templates", true);
        // The templates are inactive under an active parent, so they never show; the controller
        // builds its category, section and page entries from them.
        knowledge.categoryTemplate = Child(templates, "Category", false).AddComponent<KnowledgeCategoryButton>();
        knowledge.categoryTemplate.button = knowledge.categoryTemplate.gameObject.AddComponent<Button>();
        GameScene.Parts(knowledge.categoryTemplate, "nameTranslation", "sectionButtonsParent");
        knowledge.sectionTemplate = Child(templates, "Section", false).AddComponent<KnowledgeSectionButton>();
        knowledge.sectionTemplate.button = knowledge.sectionTemplate.gameObject.AddComponent<Button>();
        GameScene.Parts(knowledge.sectionTemplate, "nameTranslation");
        knowledge.pageTemplate = Child(templates, "Page", false).AddComponent<KnowledgePage>();
        GameScene.Parts(knowledge.pageTemplate, "pageTextContent", "pageImage", "panelScaler");
        GameScene.Parts(knowledge.pageTemplate.PanelScaler, "imageRect", "textRect", "panelRect");
        // Runs last, after every field and template is in place.
        GameScene.Deserialized(page);
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        // SetParent with false leaves the child's local position, rotation and scale at their
        // defaults instead of adjusting them to keep a world placement. The active flag is set
        // after parenting, and a child of an inactive parent stays hidden even when active is
        // true.
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }
}
