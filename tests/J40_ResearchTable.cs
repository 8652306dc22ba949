using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.TechTree;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// J40: the botany research table (BaseTable.OnInteract) is refused until its build completes; built, its panel
/// (TechnologyTableChangePanel) decodes the pendrives in its case over the game's minute ticks into botany points,
/// the drained pendrive leaving the case; decoding an empty case is refused; opening its technology page (remote use
/// of the tech tree) completes a table technology's item task from the case, and buying it takes the items.
/// </summary>
public class J40_ResearchTable : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void PendrivesDecodeIntoPointsAndTheTableUnlocksItsTechnology()
    {
        var scene = GameScene.Build();
        var pendriveItem = scene.AddItem("BotanyPendrive", 70, 1, GameScene.Float("Durability", 100f),
            GameScene.Float("TechTreeTimeToResearchPackage", 2f), new Value("TechtreePendrive", Type.String, "Botany"));
        var iron = scene.AddItem("Iron", 71, 100);
        var copper = scene.AddItem("Copper", 72, 100);
        var tree = new TechTreeScreen(scene);
        var seeds = tree.Add("Seeds", TechTreeEnums.Category.Botany, 0);
        var task = ScriptableObject.CreateInstance<TreeTableInventoryRecipe>();
        task.itemname = "Iron";
        task.itemCount = 3;
        // Its first task, a blueprint the holder no longer holds (found before), is met as the tree starts.
        var holder = new GameObject("Blueprints");
        holder.SetActive(false);
        holder.AddComponent<BlueprintHolder>();
        GameScene.Deserialized(holder);
        holder.SetActive(true);
        var found = ScriptableObject.CreateInstance<TreeFindBlueprintRecipe>();
        Set(found, "blueprintNedded", ScriptableObject.CreateInstance<TechBoard>());
        var copperTask = ScriptableObject.CreateInstance<TreeTableInventoryRecipe>();
        copperTask.itemname = "Copper";
        copperTask.itemCount = 2;
        var greenhouse = tree.Add("Greenhouse", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { found, task, copperTask }, true, seeds);
        tree.Add("Orchard", TechTreeEnums.Category.Botany, 1, null, false, greenhouse);
        tree.AddStarters(TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity,
                         TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
        tree.Start();

        // The table, as its building prefab holds it: in a room, with its build steps, its monitor and its panel.
        var room = GameScene.Room("ResearchRoom");
        var go = Child(room, "BotanyTable");
        var build = go.AddComponent<BuildStepByStep>();
        build.m_BuildStage = ScriptableObject.CreateInstance<BuldingStages>();
        build.TargetObject = Child(go, "Model");
        var table = go.AddComponent<global::TechTree.BotanyTable>();
        var monitor = Child(go, "Monitor").AddComponent<Monitor2>();
        var ui = Child(go, "Panel");
        go.AddComponent<DevicePowerUsageController>();
        go.AddComponent<ContainerData>();
        var panel = go.AddComponent<TechnologyTableChangePanel>();
        Set(table, "buildStepByStep", build);
        Set(table, "monitor", monitor);
        Set(table, "mainPanel", panel);
        Set(panel, "powerUsageController", go.GetComponent<DevicePowerUsageController>());
        Set(panel, "mainChangePanel", ui.AddComponent<ChangePanelGroup>());
        Set(panel, "mainPanelUI", ui.AddComponent<ChangePanel>());
        Set(panel, "ContainerPlayer", scene.Container(ui, "ContainerPlayer", scene.Backpack.ItemHolders.Count));
        Set(panel, "ContainerCase", scene.Container(ui, "ContainerCase", 10));
        Set(panel, "categoryTypeToEnable", TechTreePanel.CategoryType.BOTANY);
        var remote = Child(ui, "Remote");
        remote.AddComponent<ChangePanel>();
        Set(panel, "remotePanelsParent", remote.AddComponent<RectTransform>());
        Set(panel, "toolTipHolder", Child(ui, "ToolTip").AddComponent<RectTransform>());
        Set(panel, "progressBar", Child(ui, "Progress").AddComponent<Image>());
        Set(panel, "itemIcon", Child(ui, "Icon").AddComponent<Image>());
        Set(panel, "itemName", Child(ui, "Name").AddComponent<TextMeshProUGUI>());
        Set(panel, "decodingInfoPanel", Child(ui, "DecodingInfo").AddComponent<PendrivesDecodingInfoPanel>());
        GameScene.Deserialized(room);
        room.SetActive(true);
        Frames(1);
        var opened = 0;
        monitor.DoOnInteract.AddListener(() => opened++);

        table.OnInteract(scene.Player); // not built yet
        Assert.Equal(0, opened);

        build.CheckIfFinished();
        var points = scene.GameControllerSecond.DevPointsManager;
        int before = points.GetCurrentDevPoints(TechTreeEnums.Category.Botany);
        panel.StartGatheringPoints(); // an empty case
        Assert.Empty(Get<List<SavableItem>>(panel, "pendriveElements"));
        Assert.False(Get<bool>(panel, "decoding"));

        var caseHolders = Get<List<ItemHolder>>(panel, "m_ItemHolders");
        caseHolders[0].SetItem(new SavableItem(pendriveItem, 1));
        panel.StartGatheringPoints();
        MainTimeControler.MinuteUpdate(1, 8);
        Assert.Equal(50f, caseHolders[0].CurrentItem.GetPropertyValue("Durability").Float.Current, 3);
        MainTimeControler.MinuteUpdate(2, 8);
        Assert.False(caseHolders[0].HasItem);
        Assert.Equal(before + 1, points.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
        Assert.False(Get<bool>(panel, "decoding"));

        // The table's technology page: the greenhouse's task counts the iron in the case; buying it takes the iron.
        caseHolders[1].SetItem(new SavableItem(iron, 5));
        caseHolders[2].SetItem(new SavableItem(copper, 4));
        Assert.NotEqual(TechTreeEnums.TechnologyState.ToClaim, greenhouse.techState);
        panel.EnableTechnologyPanel();
        Assert.True(tree.Panel.InRemoteMode);
        Assert.True(task.isCompleted);
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, greenhouse.techState);
        // The copper, then the iron taken out of the case, then put back in that order, the inventory left each time:
        // each task is revoked, then completed again in its own box (the iron's second, the copper's third).
        var boxes = Get<List<TechTreeRequirementElement>>(greenhouse, "reqList");
        bool[] Done() => boxes.GetRange(0, 3).ConvertAll(box => box.reqState == TechTreeEnums.TechnologyState.Completed).ToArray();
        caseHolders[2].SetItem(null);
        panel.OnInventoryLeaveEvent();
        caseHolders[1].SetItem(null);
        panel.OnInventoryLeaveEvent();
        Assert.Equal(new[] { true, false, false }, Done());
        Assert.NotEqual(TechTreeEnums.TechnologyState.ToClaim, greenhouse.techState);
        caseHolders[2].SetItem(new SavableItem(copper, 4));
        panel.OnInventoryLeaveEvent();
        Assert.Equal(new[] { true, false, true }, Done());
        caseHolders[1].SetItem(new SavableItem(iron, 5));
        panel.OnInventoryLeaveEvent();
        Assert.Equal(new[] { true, true, true }, Done());
        Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, greenhouse.techState);
        greenhouse.OnTechnologyResearchedUsePoint();
        Assert.Equal(TechTreeEnums.TechnologyState.Completed, greenhouse.techState);
        Assert.Equal(2, caseHolders[1].CurrentItem.CurrentInStack);
        Assert.Equal(2, caseHolders[2].CurrentItem.CurrentInStack);
        Assert.Equal(before, points.GetCurrentDevPoints(TechTreeEnums.Category.Botany));
        Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]")); // the panel's containers in their grids: their navigation built without an exception
    }
}
