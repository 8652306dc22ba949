using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using RobotTask;
using TMPro;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J63 (robot tasks): a Spotty robot registers with the wrist's RobotTaskPanel when it starts (AddRobot makes its
/// SpottyType row); the panel's task buttons (the player's clicks) move the robot's state machine: Stay, Follow,
/// Recharge; with no charger around, Recharge falls back to the state before it (Follow). A dead battery sends the
/// robot to Stay and refuses further tasks. With three robots, the first taken away while the third is shown, one
/// step left shows the second.
/// </summary>
public class J63_RobotTasks : EngineTest
{
    static T Part<T>(Component owner, string field) where T : Component
    {
        var go = new GameObject(field);
        go.transform.SetParent(owner.transform, false);
        var part = go.AddComponent<T>();
        Set(owner, field, part);
        return part;
    }

    static RobotTaskPanel Panel()
    {
        var go = new GameObject("RobotTaskPanel");
        go.SetActive(false);
        var panel = go.AddComponent<RobotTaskPanel>();
        GameScene.Parts(panel, "noRobotTemplate", "robotContent", "currentTaskText", "currentTargetText", "currentTaskImage", "robotName", "robotImage",
            "categorySelection", "categoryItems", "changePanel", "targetStatusPanel", "robots");
        GameScene.Deserialized(go);
        for (int i = 0; i < 8; i++)
        {
            var button = new GameObject("Task" + i);
            button.transform.SetParent(go.transform, false);
            button.AddComponent<Button>();
            var text = new GameObject("Text");
            text.transform.SetParent(button.transform, false);
            panel.buttonsTexts.Add(text.AddComponent<TextMeshProUGUI>());
        }
        for (int i = 0; i < 2; i++)
        {
            var bar = new GameObject("Property" + i);
            bar.transform.SetParent(go.transform, false);
            var name = new GameObject("Name");
            name.transform.SetParent(bar.transform, false);
            panel.properties.Add(new RobotPropertyUI { nameText = name.AddComponent<TextMeshProUGUI>(), valueBar = bar.AddComponent<Image>() });
        }
        // The robot row the panel copies for each robot: health and battery.
        var row = new GameObject("SpottyType");
        row.SetActive(false);
        var type = row.AddComponent<SpottyType>();
        Set(type, "robotProperties", new List<RobotProperty> { new RobotProperty { maxValue = 100 }, new RobotProperty { maxValue = 100 } });
        Set(panel, "defaultRobotTypePrefab", type);
        go.SetActive(true);
        GameControllerSecond.RobotTaskPanel = panel; // as PipboyGUI's start hands it on
        return panel;
    }

    static SpottyAI Spotty(GameScene scene)
    {
        var go = new GameObject("Spotty");
        go.SetActive(false);
        go.transform.position = scene.Player.transform.position + new Vector3(3, 0, 0);
        var spotty = go.AddComponent<SpottyAI>();
        spotty.FSM = go.AddComponent<FSM.StateMachine>();
        spotty.STC = go.AddComponent<SpottyTargetController>();
        Set(spotty.STC, "spottyAI", spotty);
        Set(spotty.STC, "availableGears", new List<SpottyTargetController.SpeedGear> { new SpottyTargetController.SpeedGear() });
        spotty.SSC = go.AddComponent<SlopesSpottyController>();
        var agent = go.AddComponent<SpottyMLAgent>();
        Set(agent, "spottyAI", spotty);
        Set(spotty, "agentML", agent);
        Set(spotty, "animator", go.AddComponent<Animator>());
        Set(spotty, "spottyRigidbody", go.AddComponent<Rigidbody>());
        var hub = go.AddComponent<PowerHubManager>();
        Set(spotty, "powerHubManager", hub);
        var inventory = Part<ConteinerInventoryPanel>(spotty, "inventoryPanel");
        inventory.SlotsFoContainer = 8;
        inventory.ContainerPlayer = scene.Container(inventory.gameObject, "Player", 24); // the backpack's slots
        inventory.ContainerConteiner = scene.Container(inventory.gameObject, "Spotty", 8);
        Part<Monitor2>(spotty, "inventoryMonitor");
        Part<SpotInteractions>(spotty, "spotInteractions");
        hub.currentDeviceObj = Part<SinglePowerDevice>(spotty, "powerDevice").gameObject;
        var socket = new GameObject("Socket"); // its charging socket
        socket.transform.SetParent(go.transform, false);
        socket.AddComponent<Socket>();
        Set(spotty, "petSpottyCollider", new GameObject("Pet"));
        GameScene.Deserialized(go);
        go.SetActive(true);
        return spotty;
    }

    static void Press(RobotTaskPanel panel, int task) => panel.buttonsTexts[task].transform.parent.GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void TaskButtonsMoveTheStateMachineAndADeadBatteryRefuses()
    {
        var scene = GameScene.Build();
        var panel = Panel();
        var spotty = Spotty(scene);
        Frames(2);
        Assert.Single(panel.availableRobots);
        Assert.Same(spotty, panel.currentRobot.RobotAI);
        Assert.IsType<FSM.Spotty.StayState>(spotty.FSM.CurrentState);

        Press(panel, 1); // Follow
        Assert.IsType<FSM.Spotty.FollowPlayerState>(spotty.FSM.CurrentState);
        Press(panel, 0); // Stay
        Assert.IsType<FSM.Spotty.StayState>(spotty.FSM.CurrentState);
        Press(panel, 1);
        Press(panel, 2); // Recharge: no charger around, so back to following
        Assert.IsType<FSM.Spotty.RechargeState>(spotty.FSM.CurrentState);
        Frames(2);
        Assert.IsType<FSM.Spotty.FollowPlayerState>(spotty.FSM.CurrentState);

        // Told to bring 5 Steel with room for 2 (18 Steel and 7 rocks aboard): its own Steel stays, it counts itself full.
        var steel = scene.AddItem("Steel", 95, 20);
        var own = spotty.InventoryPanel.ContainerConteiner;
        own.TryAddItem(steel, 18);
        own.TryAddItem(scene.AddItem("Rock", 96), 7);
        ((SpottyType)panel.currentRobot).OnItemAmountButtonClick(3, steel, 5); // the amount panel's action button
        Assert.Equal(18, own.GetItemCount("Steel"));
        Assert.True(spotty.IsInventoryFull);

        // The battery runs out: the robot stays and refuses tasks.
        spotty.CurrentBattery = 0f;
        Frames(2);
        Assert.True(spotty.IsBatteryDead);
        Assert.IsType<FSM.Spotty.StayState>(spotty.FSM.CurrentState);
        Press(panel, 1);
        Assert.IsType<FSM.Spotty.StayState>(spotty.FSM.CurrentState);

        // Two more robots; the third is shown when the first is taken away: one step left shows the second.
        var second = Spotty(scene);
        var third = Spotty(scene);
        Frames(2);
        panel.OnRobotChangeRight();
        panel.OnRobotChangeRight();
        Object.Destroy(spotty.gameObject);
        Frames(2);
        Assert.Equal(2, panel.availableRobots.Count);
        Assert.Same(third, panel.currentRobot.RobotAI);
        panel.OnRobotChangeLeft();
        Assert.Same(second, panel.currentRobot.RobotAI);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }
}
