using System.Collections.Generic;
using Cinematics.Cutscene;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.Utils;
using Utils;
using Vehicle.Rocket;
using Evlemex.QuestSystem;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J87: a colonist rocket ordered at the transmitter (AntennaController.OrderNewRocket) flies on the 10-minute
/// ticks; when it arrives the landing mission starts and landing can be accepted (AcceptRocketLanding), which stops the
/// ticks; the landing cutscene locks the player and the pause menu until the rocket has landed, which ends the landing
/// mission and frees ordering. The campaign ends at the transmitter (Interaction) only once the SendNotify mission is
/// active.</summary>
public class J87_ColonistRocket : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static Button Button(GameObject parent, string name)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        Child(go, "Label").AddComponent<Text>();
        return go.AddComponent<Button>();
    }

    [Fact]
    public void RocketFliesAndItsLandingIsAcceptedThenTheCampaignEndsAtTheTransmitter()
    {
        var scene = GameScene.Build();
        scene.Player.gameObject.AddComponent<PlayerInputHandler>(); // the player's input handler (Build leaves it out)

        // The campaign's transmitter missions.
        var quests = new GameObject("Quests");
        quests.SetActive(false);
        var controller = quests.AddComponent<QuestController>();
        var line = new QuestLineElement();
        Mission Mission(string name)
        {
            var m = ScriptableObject.CreateInstance<Mission>();
            m.name = name;
            m.completionType = WayOfCompletion.Another;
            line.QuestLine.Add(new MissionElement { mission = m, missionTarget = new List<Transform>() });
            return m;
        }
        controller.questLines.Add(line);
        controller.noneSelect = ScriptableObject.CreateInstance<Mission>();

        // The transmitter with its board, screens and the landing cutscene.
        var go = Child(quests, "Transmitter");
        go.AddComponent<BoxCollider>();
        var antenna = go.AddComponent<AntennaController>();
        antenna.GoToTransmitter = Mission("GoToTransmitter");
        antenna.TakeBoard = Mission("TakeBoard");
        antenna.RepairBoard = Mission("RepairBoard");
        antenna.PutOnBoard = Mission("PutOnBoard");
        antenna.SendNotify = Mission("SendNotify");
        antenna.MissionLanding = Mission("MissionLanding");
        var board = Child(go, "Board").AddComponent<AntenneBordController>();
        Set(board, "boardProp", Child(board.gameObject, "BoardProp"));
        board.door = Child(go, "Door").transform;
        board.door.gameObject.AddComponent<DoOnInteract>();
        board.panel = Child(go, "Panel").AddComponent<Monitor2>();
        board.LargePanel = Child(go, "LargePanel").AddComponent<Monitor2>();
        antenna.boardController = board;
        foreach (var f in new[] { "rocketsPanel", "campaingEndPanel", "defaultPanel" })
        {
            var panel = Child(go, f);
            panel.SetActive(false);
            Set(antenna, f, panel.AddComponent<RectTransform>());
        }
        antenna.flightProgress = Child(go, "Progress").AddComponent<Image>();
        antenna.progressValue = Child(Child(go, "ProgressBox"), "Value").AddComponent<TextMeshProUGUI>();
        antenna.orderNew = Button(go, "OrderNew");
        antenna.agreeLanding = Button(go, "AgreeLanding");
        antenna.CanvasAntenna = Child(go, "Canvas");
        antenna.CanvasAntenna2 = Child(go, "Canvas2");
        antenna._smokeFX = Child(go, "Smoke").AddComponent<ParticleSystem>();
        antenna._smokeFXLod2 = Child(go, "SmokeLod2").AddComponent<ParticleSystem>();
        Set(antenna, "TravelTime", 20);
        Set(antenna, "WaitingForLandingTime", 20);
        go.AddComponent<CampaignTransmitter>();
        var cutscene = Child(quests, "RocketLanding").AddComponent<CutsceneRocketLanding>();
        cutscene.rocketPrefab = Child(cutscene.gameObject, "Rocket").AddComponent<RocketLander>();
        cutscene.rocketPrefab.dustParticles = Child(cutscene.rocketPrefab.gameObject, "Dust").AddComponent<ParticleSystem>();
        cutscene.rocketDistance = 30; cutscene.cameraDistance = 20; cutscene.landingDuration = 1;
        cutscene.cameraSpeed = 10; cutscene.rocketRadius = 5; cutscene.cameraRadius = 1;
        // The landing cutscene's helpers: camera blend, landing-spot finder, camera move, player lock, skip control.
        var blend = Child(quests, "CameraBlend");
        Set(blend.AddComponent<CameraBlend>(), "blendImage", blend.AddComponent<Image>());
        quests.AddComponent<PositionFinder>();
        quests.AddComponent<SimpleCutscene>();
        Child(scene.Player.gameObject, "spacesuit");   // the player's suit model
        quests.AddComponent<PlayerActivator>();
        var directors = Child(quests, "CutscenesDirector");
        var skip = directors.AddComponent<SkipCutscene>();
        skip.circleImage = Child(Child(directors, "Skip"), "Circle").AddComponent<Image>();
        directors.AddComponent<CutscenesDirector>();
        GameScene.Deserialized(quests);
        quests.SetActive(true);
        Frames(1);
        controller.CallCampaigneInit();

        // Before SendNotify is active the transmitter does not end the campaign.
        antenna.Interaction();
        Assert.False(controller.CheckCampaignIsEnd());

        int minute = 0;
        void Tick() { minute += 10; scene.Clock.updateFromForce(8, minute); Frames(8); }
        antenna.OrderNewRocket();
        Assert.False(antenna.orderNew.interactable);
        Tick();
        Assert.Equal(0.5f, antenna.flightProgress.fillAmount);
        Tick();
        Assert.Equal(1f, antenna.flightProgress.fillAmount);
        Assert.False(controller.CheckIsActive(antenna.MissionLanding));
        Tick();
        Assert.True(controller.CheckIsActive(antenna.MissionLanding));
        Assert.True(antenna.agreeLanding.interactable);

        antenna.AcceptRocketLanding();
        Assert.False(antenna.agreeLanding.interactable);
        EngineHost.Frame(0.5f);   // the panel closes, the landing cutscene starts
        Assert.True(scene.PauseMenu.Blocked);
        Assert.False(scene.Player.GetComponent<PlayerInputHandler>().enabled);   // the player is locked
        for (int i = 0; i < 20; i++) EngineHost.Frame(0.1f);   // the rocket lands (1 s), the camera's 1.4 s end
        Assert.True(controller.CheckIsEnd(antenna.MissionLanding));   // landed
        Assert.True(antenna.orderNew.interactable);
        Assert.False(scene.PauseMenu.Blocked);
        Assert.True(scene.Player.GetComponent<PlayerInputHandler>().enabled);

        // A second rocket: its landing mission starts again and its landing is accepted.
        antenna.OrderNewRocket();
        Tick(); Tick();
        Assert.False(controller.CheckIsActive(antenna.MissionLanding));
        Tick();
        Assert.True(controller.CheckIsActive(antenna.MissionLanding));
        Assert.False(controller.CheckIsEnd(antenna.MissionLanding));
        antenna.AcceptRocketLanding();
        EngineHost.Frame(0.5f);
        for (int i = 0; i < 20; i++) EngineHost.Frame(0.1f);
        Assert.True(controller.CheckIsEnd(antenna.MissionLanding));
        Assert.False(controller.CheckIsActive(antenna.MissionLanding));
        Assert.Single(controller.completedMissions, m => m == antenna.MissionLanding);
        Assert.True(antenna.orderNew.interactable);
        Assert.False(scene.PauseMenu.Blocked);

        // A third rocket's landing skipped by holding Escape: the cutscene ends there and frees the player.
        antenna.OrderNewRocket();
        Tick(); Tick(); Tick();
        antenna.AcceptRocketLanding();
        EngineHost.Frame(0.5f);
        Input.Held.Add(KeyCode.Escape);   // held for 0.6 s of the camera's 1.4 s
        for (int i = 0; i < 30; i++) EngineHost.Frame(0.02f);
        Input.Held.Clear();
        Assert.True(controller.CheckIsEnd(antenna.MissionLanding));
        Assert.True(scene.Player.GetComponent<PlayerInputHandler>().enabled);

        controller.StartMission(antenna.SendNotify);
        antenna.Interaction();
        Assert.True(controller.CheckIsEnd(antenna.SendNotify));
        Assert.True(controller.CheckCampaignIsEnd());
        Assert.True(antenna.campaingEndPanel.gameObject.activeSelf);
    }
}
