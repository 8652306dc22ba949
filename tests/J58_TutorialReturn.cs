using System.Linq;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J58: a tutorial chosen on the intro base's monitor (TutorialSelectPanelButton.PrepareTutorial): after the
/// blend the tutorial scene loads, the game is in tutorial mode with the player's things put away (a tank semi-trailer on the
/// rover's hook set down, disconnected from the rover); the tutorial's end (TutorialEnding.Return) restores them, saves the completion, and the save that follows writes its folder.
/// Start: PrepareTutorial, as the monitor's button calls it, in the intro base with the rover.</summary>
public class J58_TutorialReturn : EngineTest
{
    [Fact]
    public void TutorialLoadsAndReturnRestoresAndSaves()
    {
        var scene = GameScene.Build();
        var player = scene.Player.gameObject;
        scene.Player.gameObject.AddComponent<PlayerInputHandler>();   // the player's input handler (Build leaves it out)
        player.GetComponent<PlayerInputHandler>().enabled = false;   // as the intro leaves it until the player gets up
        int logged = Log.Count;
        J98_RemoteRover.Rover(scene);
        new GameObject("spacesuit").transform.SetParent(player.transform);   // the player's suit model
        // The intro base: where the player stands, its tutorial monitor with the building tutorial's button.
        var intro = new GameObject("IntroBase");
        intro.SetActive(false);
        var initializer = intro.AddComponent<IntroBaseNewSystemInitializer>();
        GameScene.Parts(initializer, "tutorialSelectPanel", "introBasePresentationTimeline");
        J98_RemoteRover.AllParts(initializer);
        var panel = Get<TutorialSelectPanel>(initializer, "tutorialSelectPanel");
        Set(panel, "canvasCollider", panel.gameObject.AddComponent<BoxCollider>());
        GameScene.Parts(panel, "monitor2");
        var monitor = Get<Monitor2>(panel, "monitor2");
        monitor.canvasToSwitchEnable = new GameObject("MonitorOn");
        monitor.canvasToSwitchDisable = new GameObject("MonitorOff");
        var button = new GameObject("BuildingTutorial");
        button.transform.SetParent(panel.transform);
        var select = button.AddComponent<TutorialSelectPanelButton>();
        Set(select, "button", button.AddComponent<Button>());
        Set(select, "lockedImage", new GameObject("Locked"));
        Set(select, "image", button.AddComponent<Image>());
        Set(select, "sceneName", "BasicBuildingTutorial");
        Set(select, "action", TutorialSelectPanelButtonAction.BasicBuilding);
        Set(panel, "buttons", new System.Collections.Generic.List<TutorialSelectPanelButton> { select });
        intro.AddComponent<LoadTutorials>();
        intro.AddComponent<DisableTabletButtons>();
        Set(scene.Touchscreen, "pipboyChangePanelGroup", intro.AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup>());
        var blend = new GameObject("CameraBlend");
        blend.transform.SetParent(intro.transform);
        Set(blend.AddComponent<CameraBlend>(), "blendImage", blend.AddComponent<Image>());
        intro.AddComponent<Utils.PlayerActivator>();
        Set(scene.HelmetGUI.gameObject.AddComponent<TutorialHUD>(), "blockedKeys", new System.Collections.Generic.List<Utils.KeyBlocker.BlockedKey>());   // the HUD's tutorial hints
        var tips = intro.AddComponent<Evlemex.OccupyMars.UI.Tips.TipsController>();   // the HUD's tips (hidden on return)
        Set(tips, "tipPanel", new GameObject("TipPanel").AddComponent<RectTransform>());
        intro.AddComponent<Evlemex.OccupyMars.QuestSystem.QuestController>();   // the campaign's quests (none taken)
        Object.FindObjectOfType<UltimateSurvival.GUISystem.GUIController>().spownParent = new GameObject("Indicators").transform;
        GameScene.Deserialized(intro);
        intro.SetActive(true);
        // The tutorial's scene: its end.
        TutorialEnding ending = null;
        EngineHost.SceneBuilders["BasicBuildingTutorial"] = _ => ending = new GameObject("TutorialEnd").AddComponent<TutorialEnding>();
        Frames(2);

        var steel = scene.AddItem("Steel", 50, 10);
        scene.Backpack.TryAddItem(steel, 4, out _);
        scene.GameControllerSecond.PlayerState1 = GameControllerSecond.PlayerState.Inside;   // at the monitor, in the base
        Freeplay.Data.FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS = 3;

        // A tank semi-trailer on the rover's hook (its parts as J74's hook holds them).
        var roverPanel = Object.FindObjectOfType<CrainManipulation>().RPC;
        GameScene.Parts(roverPanel, "progressTitle");
        roverPanel.semiTruckImage.material = roverPanel.semiTruckImageFill.material = new Material((Shader)null);
        Object.FindObjectOfType<RoverChangeBitController>().RPC = roverPanel;
        var hook = Object.FindObjectOfType<CrainManipulation>()._roverEnabler.tyl.GetComponent<Trailer>();
        hook.m_Animator = hook.gameObject.AddComponent<Animator>();
        GameScene.Parts(hook, "ParentPoint", "checkPlace", "_as");
        GameScene.Deserialized(hook.gameObject);
        var tank = J74_Trailers.TankTrailer("TankTrailer");
        tank.SetActive(true);
        Frames(2);
        hook.SendMessage("OnTriggerEnter", tank.GetComponent<Collider>());
        hook.TryChangeStatus();
        hook.m_Animator.Play("PickUpHook");
        Frames(2);
        var tanks = tank.GetComponentInChildren<TanksPanel>();
        Assert.Same(roverPanel, tanks.connectedRover);

        select.PrepareTutorial();
        for (int i = 0; i < 30; i++) EngineHost.Frame(0.1f);   // the 2 s blend to dark, the load, the blend back
        // The tank is set down off the hook for the tutorial: disconnected from the rover's panel, its body collider back on.
        Assert.Null(tank.transform.parent);
        Assert.Null(tanks.connectedRover);
        Assert.True(tanks.GetComponent<BoxCollider>().enabled);
        Assert.NotNull(ending);                                // the tutorial's scene is loaded
        Assert.True(GameControllerSecond.isTutorial);
        Assert.Equal(0, scene.Backpack.GetItemCount("Steel"));  // the player's things put away
        Assert.Equal(GameControllerSecond.PlayerState.Outside, scene.GameControllerSecond.PlayerState1);
        Assert.Equal(0, Freeplay.Data.FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS);   // no achievements in a tutorial
        Assert.False(ES2.Exists("playerProfile?tag=tutorialFinished"));

        ending.Return();
        for (int i = 0; i < 20; i++) EngineHost.Frame(0.1f);
        Assert.False(GameControllerSecond.isTutorial);
        Assert.Equal(4, scene.Backpack.GetItemCount("Steel"));  // restored
        Assert.Equal(GameControllerSecond.PlayerState.Inside, scene.GameControllerSecond.PlayerState1);
        Assert.Equal(3, Freeplay.Data.FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS);
        Assert.True(LoadTutorials.Instance.TutorialsData[TutorialSelectPanelButtonAction.BasicBuilding]);
        Assert.True(ES2.Load<bool>("playerProfile?tag=tutorialFinished"));
        Assert.True(initializer.CompletedSecondTutorial);
        Assert.Same(hook.ParentPoint, tank.transform.parent);   // the tank back on the hook
        Assert.Same(roverPanel, tanks.connectedRover);
        Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(DataPath, "SaveData", "000_AutoSave_Campaign")));   // the save that follows
        Assert.DoesNotContain(Log.Skip(logged), l => l.StartsWith("[Exception]"));
    }
}
