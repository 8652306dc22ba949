using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Scripts.MainMenu;
using Evlemex.QuestLog;
using Evlemex.QuestSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J53 (quest log): QuestLog.Enable lists the active campaign and side missions in their groups and the finished
/// one under completed; the controller's selected mission is the tracked row. The player's track button
/// (MissionButton.SetTrackingOnButton on the row the EventSystem has selected) moves tracking to another row, and
/// closing the log (Disable) makes it the controller's selection; a completed row refuses tracking; a tracked mission
/// listed on a row another mission had shows it tracked. The panel is still faded out (its CanvasGroup at 0) when it
/// is enabled, so the description and tab focus are left alone.
/// </summary>
public class J53_QuestLog : EngineTest
{
    static Mission Mission(string name, WayOfCompletion way, int text)
    {
        var mission = J52_CampaignMissions.Mission(name, way, (QuestTranslation)text);
        mission.questLogText = mission.endText = (QuestTranslation)text;
        return mission;
    }

    /// <summary>A quest log group with its row template (tracking icon and short text) and its rows' parent.</summary>
    static QuestGroupButton Group(QuestLog log, string field, bool completed)
    {
        var go = new GameObject(field);
        go.transform.SetParent(log.transform, false);
        go.SetActive(false);
        var group = go.AddComponent<QuestGroupButton>();
        var row = new GameObject("Row");
        row.transform.SetParent(go.transform, false);
        row.AddComponent<Button>();
        var button = row.AddComponent<MissionButton>();
        var icon = new GameObject("Tracking");
        icon.transform.SetParent(row.transform, false);
        Set(button, "trackingIcon", icon.AddComponent<Image>());
        var text = new GameObject("Text");
        text.AddComponent<TextMeshProUGUI>();
        text.AddComponent<Translate>();
        text.transform.SetParent(row.transform, false);
        Set(button, "shortText", text.GetComponent<TextMeshProUGUI>());
        if (completed)
        {
            Set(button, "mainIcon", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
            Set(button, "OtherIcon", Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero));
        }
        group.singleCompleteMisionTemplate = row;
        Set(group, "questGroupParent", go.transform);
        group.specialEventAcceptMissionTemplate = new GameObject("Accept").AddComponent<SpecialEventAcceptMissionView>();
        group.specialEventMissionTemplate = new GameObject("Special").AddComponent<SpecialEventMissionView>();
        group.trackedEventTemplate = new GameObject("Tracked").AddComponent<TrackedEventView>();
        go.SetActive(true);
        Set(log, field, group);
        return group;
    }

    static MissionButton Row(QuestGroupButton group, string mission) => group.GetMissionButtons().Find(b => b.mission.name == mission && b.gameObject.activeSelf);

    static float Alpha(MissionButton row) => Get<Image>(row, "trackingIcon").color.a;

    [Fact]
    public void ActiveMissionsAreListedAndTrackingBecomesTheSelection()
    {
        var scene = GameScene.Build();
        var log = scene.QuestLog;
        log.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
        var main = Group(log, "mainQuestGroup", false);
        var other = Group(log, "otherQuestGroup", false);
        var completed = Group(log, "completedQuestGroup", true);
        Set(log, "notificationGroup", new GameObject("Notifications").AddComponent<NotificationGroupButton>());
        log.ObjectivesPanel = new GameObject("Objectives").AddComponent<QuestLogObjectives>();

        var go = new GameObject("QuestController");
        go.SetActive(false);
        var controller = go.AddComponent<QuestController>();
        controller.noneSelect = Mission("None", WayOfCompletion.Another, 0);
        var campaign = new QuestLineElement();
        var side = new QuestLineElement();
        var mining = new QuestLineElement();
        var scouting = Mission("Scout", WayOfCompletion.Discover, 3);
        scouting.technologyName = "Drills";
        foreach (var (line, mission) in new[] { (campaign, Mission("Research", WayOfCompletion.Discover, 1)), (campaign, Mission("Land", WayOfCompletion.Another, 2)), (side, scouting), (mining, Mission("Mine", WayOfCompletion.Another, 4)) })
            line.QuestLine.Add(new MissionElement { mission = mission, missionTarget = new List<Transform>() });
        controller.questLines.Add(campaign);
        controller.questLines.Add(side);
        controller.questLines.Add(mining);
        go.SetActive(true);
        Frames(1);
        controller.StartFreeplay();
        controller.StartMission(controller.GetMission("Scout"));
        scene.GameEvents.CallOnTechnologyResearched("Batteries"); // Research done, Land started and selected

        log.Enable();
        var land = Row(main, "Land");
        var scout = Row(other, "Scout");
        Assert.Equal(new[] { "Land" }, main.GetMissionList().ConvertAll(m => m.name));
        Assert.Equal(new[] { "Scout" }, other.GetMissionList().ConvertAll(m => m.name));
        Assert.Equal(new[] { "Research" }, completed.GetMissionList().ConvertAll(m => m.name));
        Assert.Equal(1f, Alpha(land));   // the selected mission is tracked
        Assert.Equal(0.5f, Alpha(scout));
        var done = Row(completed, "Research");
        Assert.True(done.isCompleted);

        // The player tracks the side mission: tracking moves to it.
        EventSystem.current.SetSelectedGameObject(scout.gameObject);
        scout.SetTrackingOnButton();
        Assert.Equal(0.5f, Alpha(land));
        Assert.Equal(1f, Alpha(scout));

        // A completed mission refuses tracking.
        EventSystem.current.SetSelectedGameObject(done.gameObject);
        done.SetTrackingOnButton();
        Assert.Equal(1f, Alpha(scout));

        // Closing the log makes the tracked mission the selection (its targets and console line follow).
        log.Disable();
        Assert.Same(controller.GetMission("Scout"), controller.currentSelected);
        Assert.Same(controller.GetMission("Scout"), controller.currentNavigation);

        // A second side mission, listed below the first: the player tracks it and closes the log; the first one ends.
        // Reopened, the log lists the tracked one on the first one's row, shown tracked.
        controller.StartMission(controller.GetMission("Mine"));
        log.Enable();
        var mine = Row(other, "Mine");
        EventSystem.current.SetSelectedGameObject(mine.gameObject);
        mine.SetTrackingOnButton();
        log.Disable();
        scene.GameEvents.CallOnTechnologyResearched("Drills"); // Scout done
        log.Enable();
        Assert.Equal(new[] { "Mine" }, other.GetMissionList().ConvertAll(m => m.name));
        Assert.Equal(1f, Alpha(Row(other, "Mine")));
    }
}
