using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using WBench;
using Xunit;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// J46: tool repair on the workbench. With a worn hand drill in the bench's repair slot the bench offers Repair
/// (WorkbenchSlotController polled by the table); Repair (CheckItemToRepair) takes the drill out of the backpack and
/// puts it on the table; a second worn tool meanwhile is refused; after the repair time the robot leaves a repaired
/// drill on the bench (RepairController → InstantiateTool) and TakeTool puts it into the backpack.
/// </summary>
public class J46_WorkbenchToolRepair : EngineTest
{
    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    [Fact]
    public void WornDrillIsRepairedOnTheBenchAndTaken()
    {
        var scene = GameScene.Build();
        Value[] Tool() => new[] { GameScene.Float("Durability", 100f), new Value("UseOnWorkbench", Type.Bool, true), new Value("ToolLevel", Type.Int, new Int(1)) };
        var drill = scene.AddItem("HandDrill", 90, 1, Tool());
        var grinder = scene.AddItem("Grinder", 91, 1, Tool());
        SavableItem Worn(ItemData item)
        {
            var worn = new SavableItem(item, 1);
            var durability = worn.GetPropertyValue("Durability").Float;
            durability.Current = 30f;
            worn.GetPropertyValue("Durability").SetValue(Type.Float, durability);
            return worn;
        }
        var wornDrill = Worn(drill);
        Assert.True(scene.Backpack.TryAddItem(wornDrill));
        Assert.True(scene.Backpack.TryAddItem(Worn(grinder)));

        // The repaired drill the robot leaves (a pickup prefab).
        var prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        var repaired = Child(prefabs, "HandDrillPickup");
        repaired.AddComponent<Rigidbody>();
        var pickup = repaired.AddComponent<ItemPickup>();
        Set(pickup, "m_DefaultItem", "HandDrill");

        new GameObject("TutorialController").AddComponent<TutorialController>(); // the older tutorial chain (not running)
        var bench = new GameObject("Workbench");
        bench.SetActive(false);
        var table = bench.AddComponent<WorkbenchTable>();
        GameScene.Parts(table, "cam", "cubeToFollow", "lights", "root", "plytka", "infoCanvas", "uIController", "slotController", "repairController",
            "upgradeController", "assemblyController", "dragSprite", "workbenchNotification");
        GameScene.Deserialized(bench);
        GameScene.Parts(bench, table.movementController, "magnificationCamera");
        var zoom = Get<ZoomCameraWorkbench>(table.movementController, "magnificationCamera");
        table.ZoomCamera = zoom.gameObject.AddComponent<Camera>();
        GameScene.Parts(zoom, "currentProfile", "camScreen", "cameraHidePos", "cameraModeMessage", "cameraFollowPos");
        Set(zoom, "cameraProfiles", new List<UnityEngine.PostProcessing.PostProcessingProfile> { ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>() });
        GameScene.Parts(table.uIController, "inventoryView", "repairView", "toolRepairView", "upgradeView", "toolAssemblyView", "splashView", "circuitPanel");
        GameScene.Parts(table.uIController.inventoryView, "itemName", "repairButton", "upgradeButton", "takeButton", "assemblyButton");
        GameScene.Parts(table.uIController.toolRepairView, "itemName", "progressText", "reparingProccesText", "progressBar", "itemIcon");
        table.uIController.splashView.gameObject.SetActive(false); // the monitor's views, hidden until shown
        table.uIController.repairView.gameObject.SetActive(false);
        // The bench's inventory panel: the player's inventory beside the bench's repair slot (set up when it starts).
        var panel = Child(bench, "InventoryPanel").AddComponent<ConteinerInventoryPanel>();
        panel.ContainerPlayer = scene.Container(panel.gameObject, "Player", scene.Backpack.ItemHolders.Count);
        panel.ContainerConteiner = scene.Container(panel.gameObject, "Bench", 1);
        Set(panel.ContainerConteiner, "createElementsOnSetup", false); // its one slot, the repair slot, placed in the prefab
        var benchSlot = Object.Instantiate(Get<UltimateSurvival.GUISystem.Slot>(panel.ContainerConteiner, "dragElementTemplate"), panel.ContainerConteiner.transform);
        table.slotController.repairSlot = benchSlot;
        panel.SlotsFoContainer = 1;
        Set(panel, "alternateSetup", true);
        Set(panel, "containerData", panel.gameObject.AddComponent<ContainerData>());
        foreach (var slots in new WorkbenchItemSlotController[] { table.repairController, table.upgradeController, table.assemblyController })
        {
            GameScene.Parts(slots, "animationController");
            Set(slots, "inventoryPanel", panel);
            var robot = Get<UpgradeAnimation>(slots, "animationController");
            GameScene.Parts(robot, "robot");
            GameScene.Parts(robot.robot, "particleEffect", "arcCreator", "originPoint", "targetPoint", "defaultPosition", "destinationPosition", "firstJoint", "secondJoint");
            GameScene.Parts(robot.robot.ArcCreator, "first", "second");
            var arm = Child(robot.robot.gameObject, "Arm").AddComponent<AutomaticRobot.RobotArm>();
            GameScene.Parts(arm, "lookAtPosition", "rootPosition", "armEnding");
            Set(robot.robot, "arms", new List<AutomaticRobot.RobotArm> { arm });
            robot.robot.distanceTooFar = 1f;
            Set(robot.robot, "particleColors", new List<Color> { Color.white, Color.yellow, Color.red });
        }
        var repair = table.repairController;
        repair.slotController = table.slotController;
        repair.uiController = table.uIController;
        repair.tools = new List<ToolRepairPackage> { new ToolRepairPackage { toolType = PlayerTools.HandDrill, root = Child(bench, "DrillOnTable"),
            pickables = new List<ItemPickup> { pickup }, animationSpots = new List<Transform> { Child(bench, "Spot0").transform, Child(bench, "Spot1").transform }, tool = new List<MeshRenderer>(), materials = new List<Material> { new Material((Shader)null) } } };
        table.slotController.uiController = table.uIController;
        table.slotController.slots = new List<WorkbenchItemSlotController> { repair, table.upgradeController, table.assemblyController };
        GameScene.Deserialized(bench);
        bench.SetActive(true);
        Frames(2);

        // The drill in the bench's repair slot: Repair is offered.
        var slot = table.slotController.repairSlot;
        slot.ItemHolder.SetItem(wornDrill);
        Frames(1);
        Assert.True(Get<UnityEngine.UI.Button>(table.uIController.inventoryView, "repairButton").gameObject.activeSelf);
        table.slotController.CheckItemToRepair();
        Assert.Equal(0, scene.Backpack.GetItemCount("HandDrill"));
        Assert.True(repair.DuringAction());

        // Meanwhile a worn grinder is refused: it stays in the backpack.
        slot.ItemHolder.SetItem(scene.Backpack.ItemHolders.Find(h => h.HasItem && h.CurrentItem.Name == "Grinder").CurrentItem);
        table.slotController.CheckItemToRepair();
        Assert.Equal(1, scene.Backpack.GetItemCount("Grinder"));

        // The repair time (15 s): a repaired drill on the bench, shown in the slot; taken into the backpack.
        Frames(60 * 16);
        Assert.False(repair.DuringAction());
        Assert.True(repair.HasItem());
        Assert.Equal("HandDrill", slot.CurrentItem.Name);
        repair.TakeTool();
        Assert.False(repair.HasItem());
        var taken = scene.Backpack.ItemHolders.Find(h => h.HasItem && h.CurrentItem.Name == "HandDrill").CurrentItem;
        Assert.Equal(100f, taken.GetPropertyValue("Durability").Float.Current);
    }
}
