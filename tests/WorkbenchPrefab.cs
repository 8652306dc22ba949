/*
 * Builds a workbench for tests in one pass. The bench object stays inactive while GameScene.Parts,
 * Set and Deserialized give the table, its camera, monitor views, notifications and inventory
 * panel their parts, and each of the three item slot controllers gets a robot with one arm. The
 * slot controller and the repair and assembly controllers are then linked to each other and to the
 * UI controller. The caller's more action runs last, before the second Deserialized and before
 * activation, so that WorkbenchTable.Start sees those parts too. Child and Get are helpers that
 * the builder and its callers share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using WBench;
using static GameScene;

/// <summary>The workbench prefab (J45, J46): table, monitor views, the bench's inventory panel and its robots, started through WorkbenchTable.Start.</summary>
public static class WorkbenchPrefab
{
    /// <summary>
    /// Parents the child without keeping its world placement, so it has a default local transform;
    /// its visibility follows the parent's active state.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Reads an instance field by name, public or not. GetField returns null for an unknown name or
    /// for a private field declared on a base class, and this call then throws a
    /// NullReferenceException.
    /// </summary>
    public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);

    /// <summary>Builds the bench; <paramref name="more"/> adds the caller's parts before it starts.</summary>
    public static WorkbenchTable Build(GameScene scene, Action<WorkbenchTable> more = null)
    {
        new GameObject("TutorialController").AddComponent<TutorialController>(); // the older tutorial chain (not running)
        var bench = new GameObject("Workbench");
        // Inactive while wiring, so the bench's components don't start until every part is in
        // place at the end.
        bench.SetActive(false);
        var table = bench.AddComponent<WorkbenchTable>();
        Parts(table, "cam", "cubeToFollow", "lights", "root", "plytka", "infoCanvas", "uIController", "slotController", "repairController",
            "upgradeController", "assemblyController", "dragSprite", "workbenchNotification", "monitorArm");
        Deserialized(bench);
        // movementController is read only after the first Deserialized call; its magnification
        // camera is supplied under the bench.
        Parts(bench, table.movementController, "magnificationCamera");
        var zoom = Get<ZoomCameraWorkbench>(table.movementController, "magnificationCamera");
        // The zoom camera is a Camera added to the magnification camera's own object, and the
        // table holds it as ZoomCamera.
        table.ZoomCamera = zoom.gameObject.AddComponent<Camera>();
        Parts(zoom, "currentProfile", "camScreen", "cameraHidePos", "cameraModeMessage", "cameraFollowPos");
        // A single post-processing profile, created in memory.
        Set(zoom, "cameraProfiles", new List<UnityEngine.PostProcessing.PostProcessingProfile> { ScriptableObject.CreateInstance<UnityEngine.PostProcessing.PostProcessingProfile>() });
        Parts(table.uIController, "inventoryView", "repairView", "toolRepairView", "upgradeView", "toolAssemblyView", "splashView", "circuitPanel", "BadComponentsListObject");
        Set(table.uIController.CircuitPanel, "container", scene.Container(table.uIController.CircuitPanel.gameObject, "Boards", 4)); // the board box panel's slots
        Parts(table.uIController.repairView, "boardName", "boardImage", "partImage", "faultText", "faultNr");
        Set(table.uIController.repairView, "table", table);
        Parts(table.workbenchNotification, "notificationText", "notificationAnimator");
        Set(table.workbenchNotification, "notificationColors", new List<Color> { Color.white, Color.cyan, Color.red }); // information, instruction, warning
        table.workbenchNotification.cam = table.cam;
        Parts(table.uIController.inventoryView, "itemName", "repairButton", "upgradeButton", "takeButton", "assemblyButton");
        Parts(table.uIController.toolRepairView, "itemName", "progressText", "reparingProccesText", "progressBar", "itemIcon");
        Parts(table.uIController.toolAssemblyView, "itemName", "progressText", "assemblyProccesText", "progressBar", "itemIcon");
        table.uIController.splashView.gameObject.SetActive(false); // the monitor's views, hidden until shown
        table.uIController.repairView.gameObject.SetActive(false);
        // The bench's inventory panel: the player's inventory beside the bench's repair slot (set up when it starts).
        var panel = Child(bench, "InventoryPanel").AddComponent<ConteinerInventoryPanel>();
        // Sized to the backpack's item holders, giving one player slot per holder.
        panel.ContainerPlayer = scene.Container(panel.gameObject, "Player", scene.Backpack.ItemHolders.Count);
        panel.ContainerConteiner = scene.Container(panel.gameObject, "Bench", 1);
        Set(panel.ContainerConteiner, "createElementsOnSetup", false); // its one slot, the repair slot, placed in the prefab
        // The repair slot is a copy of the bench container's drag element template, parented to
        // that container. It stands in for the slot the container no longer creates itself.
        table.slotController.repairSlot = UnityEngine.Object.Instantiate(Get<UltimateSurvival.GUISystem.Slot>(panel.ContainerConteiner, "dragElementTemplate"), panel.ContainerConteiner.transform);
        // Matches the single bench slot.
        panel.SlotsFoContainer = 1;
        Set(panel, "alternateSetup", true);
        Set(panel, "containerData", panel.gameObject.AddComponent<ContainerData>());
        // Each of the three controllers gets its own robot animation with one arm and three
        // particle colours, and all of them share the same inventory panel.
        foreach (var slots in new WorkbenchItemSlotController[] { table.repairController, table.upgradeController, table.assemblyController })
        {
            Parts(slots, "animationController");
            Set(slots, "inventoryPanel", panel);
            var robot = Get<UpgradeAnimation>(slots, "animationController");
            Parts(robot, "robot");
            Parts(robot.robot, "particleEffect", "arcCreator", "originPoint", "targetPoint", "defaultPosition", "destinationPosition", "firstJoint", "secondJoint");
            Parts(robot.robot.ArcCreator, "first", "second");
            var arm = Child(robot.robot.gameObject, "Arm").AddComponent<AutomaticRobot.RobotArm>();
            Parts(arm, "lookAtPosition", "rootPosition", "armEnding");
            Set(robot.robot, "arms", new List<AutomaticRobot.RobotArm> { arm });
            robot.robot.distanceTooFar = 1f;
            Set(robot.robot, "particleColors", new List<Color> { Color.white, Color.yellow, Color.red });
        }
        // Only the repair and assembly controllers are given slot and UI controllers here.
        table.repairController.slotController = table.slotController;
        table.repairController.uiController = table.uIController;
        table.assemblyController.slotController = table.slotController;
        table.assemblyController.uiController = table.uIController;
        table.slotController.uiController = table.uIController;
        // The list order is repair, upgrade, assembly.
        table.slotController.slots = new List<WorkbenchItemSlotController> { table.repairController, table.upgradeController, table.assemblyController };
        // Runs while the bench is still inactive, so whatever the caller adds is in place before
        // the second Deserialized and before the bench starts.
        more?.Invoke(table);
        Deserialized(bench);
        // Activation lets the bench's components run Awake and then Start with everything wired.
        bench.SetActive(true);
        return table;
    }
}
