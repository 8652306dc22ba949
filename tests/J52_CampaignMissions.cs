using System.Collections.Generic;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// J52 (campaign missions): QuestController.StartAfterIntro starts and selects the campaign's first mission (build
/// two solar panels); buildings finished (GameEvents, as BuildingPiece reports them) count towards it, a wrong one
/// is ignored; the second panel completes it (OnMissionCompleted) and the next mission (research a technology)
/// starts and is selected; a wrong technology is ignored, the right one completes it and the last one starts. The
/// game saved (GameData?tag=QuestController) and loaded, the new scene's controller with the campaign's missions
/// reads the state back. A repair mission for two boards stays running after the first board and ends with the second.
/// </summary>
public class J52_CampaignMissions : EngineTest
{
    readonly bool m_Hud = Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD;
    public override void Dispose() { Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD = m_Hud; DataManager.Instance = null; base.Dispose(); }

    internal static Mission Mission(string name, WayOfCompletion way, QuestTranslation text)
    {
        var mission = ScriptableObject.CreateInstance<Mission>();
        mission.name = name;
        mission.completionType = way;
        mission.consolText = mission.objectiveText = text;
        mission.buildName = new List<string> { "Solar Panel" };
        mission.buildingValue = new List<int> { 2 };
        mission.technologyName = "Batteries";
        return mission;
    }

    static QuestController Campaign(params Mission[] missions)
    {
        var go = new GameObject("QuestController");
        go.SetActive(false);
        var controller = go.AddComponent<QuestController>();
        controller.noneSelect = Mission("None", WayOfCompletion.Another, QuestTranslation.Empty);
        var line = new QuestLineElement();
        foreach (var mission in missions) line.QuestLine.Add(new MissionElement { mission = mission, missionTarget = new List<Transform>() });
        controller.questLines.Add(line);
        go.SetActive(true);
        return controller;
    }

    [Fact]
    public void MissionsCompleteInTurnAndTheCampaignIsSavedAndLoaded()
    {
        var scene = GameScene.NewFreePlay(true, _ => Campaign(Mission("Build", WayOfCompletion.Build, QuestTranslation.IbqOpenTabletPrompt),
            Mission("Research", WayOfCompletion.Discover, (QuestTranslation)2), Mission("Land", WayOfCompletion.Another, (QuestTranslation)3))); // the campaign going on after the intro
        scene.DataManager.ClickStartButton(); // the loading screen's start button
        var controller = Object.FindObjectOfType<QuestController>();
        var completed = new List<string>();
        scene.GameEvents.OnMissionCompleted += completed.Add;
        var objective = scene.QuestDisplayer.objectivesHolder.GetComponentInChildren<Translate>(true);

        controller.StartAfterIntro();
        var build = controller.GetMission("Build");
        var research = controller.GetMission("Research");
        Assert.Equal(new[] { build }, controller.activeMissions);
        Assert.Same(build, controller.currentSelected);

        scene.GameEvents.CallOnBuildingFinished("Solar Panel");
        scene.GameEvents.CallOnBuildingFinished("Wall");
        Assert.False(build.MissionIsEnded);
        scene.GameEvents.CallOnBuildingFinished("Solar Panel");
        Assert.True(build.MissionIsEnded);
        Assert.Equal(new[] { "Build" }, completed);
        Assert.Equal(new[] { build }, controller.completedMissions);
        Assert.Equal(new[] { research }, controller.activeMissions);
        Assert.Same(research, controller.currentSelected);
        Assert.Equal(research.objectiveText, objective.QuestTranslation); // the HUD shows the selected mission's objective

        scene.GameEvents.CallOnTechnologyResearched("Lasers");
        Assert.False(research.MissionIsEnded);
        scene.GameEvents.CallOnTechnologyResearched("Batteries");
        Assert.Equal(new[] { "Build", "Research" }, completed);
        Assert.Equal("Land", controller.currentSelected.name);
        Assert.Equal(new[] { "Land" }, controller.activeMissions.ConvertAll(m => m.name));

        scene.SaveAndLoad(); // the new scene's campaign missions fresh
        Assert.True(ES2.Exists("GameData?tag=QuestController"));
        var loaded = Object.FindObjectOfType<QuestController>();
        Assert.Equal(new[] { "Build", "Research" }, loaded.completedMissions.ConvertAll(m => m.name));
        Assert.Equal(new[] { loaded.GetMission("Land") }, loaded.activeMissions);
        Assert.True(loaded.GetMission("Research").MissionIsEnded);
        Assert.False(loaded.GetMission("Land").MissionIsEnded);
        Assert.Same(loaded.GetMission("Land"), loaded.currentSelected);
    }

    [Fact]
    public void ARepairMissionEndsOnlyWhenEveryBoardIsRepaired()
    {
        var repair = Mission("Repair", WayOfCompletion.Repair, QuestTranslation.IbqOpenTabletPrompt);
        repair.itemToRepairs = new List<WBench.WorkbenchEnums.BoardType> { WBench.WorkbenchEnums.BoardType.Ant_A, WBench.WorkbenchEnums.BoardType.Ant_B };
        var scene = GameScene.NewFreePlay(true, _ => Campaign(repair, Mission("Land", WayOfCompletion.Another, (QuestTranslation)3)));
        scene.DataManager.ClickStartButton();
        var controller = Object.FindObjectOfType<QuestController>();
        controller.StartAfterIntro();
        Assert.Equal(new[] { repair }, controller.activeMissions);

        scene.GameEvents.CallOnBoardRepaired("Ant_A"); // the workbench reports a repaired board
        Assert.False(repair.MissionIsEnded);
        Assert.Equal(new[] { repair }, controller.activeMissions);
        scene.GameEvents.CallOnBoardRepaired("Ant_B");
        Assert.True(repair.MissionIsEnded);
        Assert.Equal(new[] { "Land" }, controller.activeMissions.ConvertAll(m => m.name));
    }

    [Fact]
    public void AGrowMissionEndsOnlyWhenTheListedPlantHasGrown()
    {
        var grow = Mission("Grow", WayOfCompletion.GrowPlant, QuestTranslation.IbqOpenTabletPrompt);
        grow.buildName.Clear(); // a plant mission: no buildings, the plant to grow
        grow.buildingValue.Clear();
        grow.plantNames = new List<string> { "Potato" };
        var scene = GameScene.NewFreePlay(true, _ => Campaign(grow, Mission("Land", WayOfCompletion.Another, (QuestTranslation)3)));
        scene.DataManager.ClickStartButton();
        var controller = Object.FindObjectOfType<QuestController>();
        controller.StartAfterIntro();
        Assert.Equal(new[] { grow }, controller.activeMissions);

        scene.GameEvents.CallOnPlantGrowed("Tomato", "Field"); // a plant reports it has grown
        Assert.False(grow.MissionIsEnded);
        scene.GameEvents.CallOnPlantGrowed("Potato", "Field");
        Assert.True(grow.MissionIsEnded);
        Assert.Equal(new[] { "Land" }, controller.activeMissions.ConvertAll(m => m.name));
    }

    [Fact]
    public void AMarkerTakenWhileTheHudWasOffLeavesWithItsMission()
    {
        var scene = GameScene.NewFreePlay(true, _ => Campaign(Mission("Build", WayOfCompletion.Build, QuestTranslation.IbqOpenTabletPrompt),
            Mission("Land", WayOfCompletion.Another, (QuestTranslation)3)));
        scene.DataManager.ClickStartButton();
        var gui = GameScene.Crosshair().GetComponentInParent<UltimateSurvival.GUISystem.GUIController>(); // the HUD, its indicators' parent
        gui.spownParent = new GameObject("Indicators").transform;
        var controller = Object.FindObjectOfType<QuestController>();
        controller.questLines[0].QuestLine[0].missionTarget.Add(new GameObject("Site").transform); // the first mission's place
        Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD = false; // the player's HUD off
        controller.StartAfterIntro();
        Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD = true; // and on again

        scene.GameEvents.CallOnBuildingFinished("Solar Panel");
        scene.GameEvents.CallOnBuildingFinished("Solar Panel"); // Build done: its marker goes, Land is tracked
        Assert.Same(controller.GetMission("Land"), controller.currentNavigation);
    }
}
