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
    static GameObject Child(GameObject parent, string name) => WorkbenchPrefab.Child(parent, name);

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

        var table = WorkbenchPrefab.Build(scene, t => t.repairController.tools = new List<ToolRepairPackage> { new ToolRepairPackage { toolType = PlayerTools.HandDrill,
            root = Child(t.gameObject, "DrillOnTable"), pickables = new List<ItemPickup> { pickup }, animationSpots = new List<Transform> { Child(t.gameObject, "Spot0").transform, Child(t.gameObject, "Spot1").transform },
            tool = new List<MeshRenderer>(), materials = new List<Material> { new Material((Shader)null) } } });
        var repair = table.repairController;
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

    [Fact]
    public void KitKeptOnlyInTheHotbarIsTakenForAssembly()
    {
        var scene = GameScene.Build();
        scene.AddItem("RocketKit", 92, 5, GameScene.Float("Assembled", 20f));
        Assert.True(scene.HotbarContainer.TryAddItem("RocketKit"));
        var pickup = new GameObject("RocketKitPickup").AddComponent<ItemPickup>();
        Set(pickup, "m_DefaultItem", "RocketKit");
        var table = WorkbenchPrefab.Build(scene, t => t.assemblyController.tools = new List<ToolAssemblyPackage> { new ToolAssemblyPackage { toolType = PlayerTools.RocketKit,
            Name = "RocketKit", Stack = 1, root = Child(t.gameObject, "KitOnTable"), pickables = new List<ItemPickup> { pickup }, animationSpots = new List<Transform>() } });
        Frames(2);

        // The kit dragged from the hotbar into the bench's slot and assembled: it is on the table and gone from the hotbar.
        table.slotController.repairSlot.ItemHolder.SetItem(scene.HotbarContainer.ItemHolders.Find(h => h.HasItem).CurrentItem);
        table.slotController.CheckItemToAssemble();
        Assert.True(table.assemblyController.DuringAction());
        Assert.Equal(0, scene.HotbarContainer.GetItemCount("RocketKit"));
    }
}
