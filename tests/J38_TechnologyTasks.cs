using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using Freeplay.Data;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// J38: a technology's task counts what the player consumes. In free play (the statistics record consumption there),
/// water drunk by a double click on its hotbar slot (the inventory's Consume action, the tablet's inventory page open) raises OnConsumed;
/// the task's event reaches checkRecipe, and once the water drunk reaches the task's requirement the task is completed
/// and the technology is ToClaim; each task done marks its own requirement box. A technology still locked counts its
/// pickup tasks (ice taken: SimpleItemPickup.OnInteract); once the one it needs is bought, it is rechecked as it unlocks
/// and a task already met (water drunk before) marks its own box after the boxes already done. A quest item is not drunk and counts nothing. The rover left (its cancel handler) reports
/// the distance it was driven: a task of driving it 50 m is done after a longer drive, not after a shorter one. Tasks met
/// before a save mark their own boxes in the loaded game.
/// </summary>
public class J38_TechnologyTasks : EngineTest
{
    static void DoubleClick(Slot slot)
    {
        var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = slot.gameObject } };
        slot.OnPointerDown(click);
        slot.OnPointerDown(click);
    }

    static TreePickupReceipe Ice(int count)
    {
        var pick = UnityEngine.ScriptableObject.CreateInstance<TreePickupReceipe>();
        pick.itemname = "Ice";
        pick.itemCount = count;
        return pick;
    }

    /// <summary>The player takes up ice lying in front of him (SimpleItemPickup.OnInteract).</summary>
    static void TakeIce(GameScene scene)
    {
        var lying = new UnityEngine.GameObject("Ice");
        lying.SetActive(false);
        var ice = lying.AddComponent<SimpleItemPickup>();
        ice.m_DefaultItem = "Ice";
        GameScene.Deserialized(lying);
        lying.SetActive(true);
        ice.OnInteract(scene.Player);
    }

    [Fact]
    public void DrinkingWaterCompletesTheTaskAndTheTechnologyIsToClaim()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        int knowledge = FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2; // the free play menu's "first technologies only"
        try
        {
            var water = scene.AddItem("Water", 40, 5, GameScene.Float("Thirst Change", 10f), new ItemProperty.Value("Can Consume", ItemProperty.Type.Bool, true));
            var tree = new TechTreeScreen(scene);
            TreePlayerRecipe Drink(float amount)
            {
                var drink = UnityEngine.ScriptableObject.CreateInstance<TreePlayerRecipe>();
                GameScene.Set(drink, "requirementType", TechTreeEnums.PlayerRequirementType.consume);
                drink.consumeName = "Water";
                drink.taskRequirement = amount;
                return drink;
            }
            var task = Drink(2f);
            var tasks = new List<TreeBaseReceipe> { Drink(1f), task, Drink(2f) }; // the first done alone, then two together
            var basics = tree.Add("Basics", TechTreeEnums.Category.Botany, 0);
            var hydration = tree.Add("Hydration", TechTreeEnums.Category.Botany, 1, tasks, false, basics);
            var wells = tree.Add("Wells", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { Ice(1), Ice(1), Drink(2f) }, false, hydration);
            tree.AddStarters(TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
            tree.Start();
            Assert.Equal(TechTreeEnums.TechnologyState.Unlocked, hydration.techState);

            // Wells, still locked, counts its pickups: ice taken marks its first two boxes.
            scene.AddItem("Ice", 41, 10);
            TakeIce(scene);
            Assert.Equal(TechTreeEnums.TechnologyState.Locked, wells.techState);

            scene.Player.Thirst.Set(50f);
            scene.HotbarContainer.TryAddItem(new SavableItem(water, true, 1));
            scene.HotbarContainer.TryAddItem(new SavableItem(water, 3));
            var questSlot = scene.HotbarContainer.DragElements.Find(s => s.CurrentItem != null && s.CurrentItem.QuestItem);
            var bottles = scene.HotbarContainer.DragElements.Find(s => s.CurrentItem != null && !s.CurrentItem.QuestItem);
            var page = new UnityEngine.GameObject("InventoryPage").AddComponent<Evlemex.OccupyMars.UI.ChangePanel.ChangePanel>();
            GameScene.Deserialized(page.gameObject);
            page.Enable(true);
            GameScene.Crosshair(); // the HUD's GUI controller, with its item inspector

            DoubleClick(questSlot); // a quest item is kept
            Assert.Equal(1, questSlot.CurrentItem.CurrentInStack);
            DoubleClick(bottles);
            Assert.Equal(2, bottles.CurrentItem.CurrentInStack);
            Assert.Equal(60f, scene.Player.Thirst.Get());
            Assert.Equal(TechTreeEnums.TechnologyState.Unlocked, hydration.techState);
            Assert.Equal(1f, task.currentValue);

            UnityEngine.EngineHost.Frame(0.5f); // past the double click's 0.4 s
            DoubleClick(bottles);
            Assert.True(task.isCompleted);
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, hydration.techState);
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, tree.Controller.technologyStatus[hydration.TechnologyId]);
            Assert.Contains(hydration.completedReceipes, r => r == task);
            Assert.All(Get<List<TechTreeRequirementElement>>(hydration, "reqList").GetRange(0, tasks.Count), box => Assert.Equal(TechTreeEnums.TechnologyState.Completed, box.reqState));
            // Hydration bought: Wells unlocks with the water already drunk, and the drinking task marks its own (third) box.
            scene.GameControllerSecond.DevPointsManager.AddDevPointLevel(TechTreeEnums.Category.Botany);
            hydration.OnTechnologyResearchedUsePoint();
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, wells.techState);
            Assert.All(Get<List<TechTreeRequirementElement>>(wells, "reqList").GetRange(0, 3), box => Assert.Equal(TechTreeEnums.TechnologyState.Completed, box.reqState));
            // The inventory page and the HUD as the scene holds them: the slots' selection runs without an exception logged.
            Assert.DoesNotContain(Log, l => l.StartsWith("[Exception]"));
        }
        finally { FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }

    /// <summary>Ice taken (1 of its tasks needs 1, the next 2, the last 5) and the game saved and loaded: the loaded tree's
    /// start (TreeController.Init, the statistics read back) marks the two tasks met in their own boxes, not the third.</summary>
    [Fact]
    public void TasksMetBeforeASaveMarkTheirOwnBoxesInTheLoadedGame()
    {
        int knowledge = FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2;
        try
        {
            var scene = GameScene.Build(mode: GameMode.FreePlay);
            scene.AddItem("Ice", 41, 10);
            TakeIce(scene);
            TakeIce(scene);
            TechTreeTechnology wells = null;
            scene.SaveAndLoad(more: g => // the loaded scene's wrist device holds the tree
            {
                var tree = new TechTreeScreen(g);
                wells = tree.Add("Wells", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { Ice(1), Ice(2), Ice(5) }, false,
                    tree.Add("Basics", TechTreeEnums.Category.Botany, 0));
                tree.AddStarters(TechTreeEnums.Category.Chemistry, TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
            });
            var boxes = Get<List<TechTreeRequirementElement>>(wells, "reqList").ConvertAll(box => box.reqState == TechTreeEnums.TechnologyState.Completed);
            Assert.Equal(new[] { true, true, false }, boxes.GetRange(0, 3));
        }
        finally { FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }

    /// <summary>A free play started with every technology researched: a table technology whose campaign task (a
    /// blueprint to find) is not among its free-play tasks has that task checked as its blueprints unlock, and is
    /// Completed.</summary>
    [Fact]
    public void AllTechnologiesAtAFreePlayStartCompleteATableTechnologyWithOtherCampaignTasks()
    {
        int knowledge = FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 0; // the free play menu's "all technologies"
        try
        {
            var scene = GameScene.Build(mode: GameMode.FreePlay);
            var holder = new UnityEngine.GameObject("Blueprints");
            holder.SetActive(false);
            holder.AddComponent<BlueprintHolder>();
            GameScene.Deserialized(holder);
            holder.SetActive(true);
            var tree = new TechTreeScreen(scene);
            var basics = tree.Add("Basics", TechTreeEnums.Category.Botany, 0);
            var lab = tree.Add("Lab", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { Ice(5) }, true, basics);
            var find = UnityEngine.ScriptableObject.CreateInstance<TreeFindBlueprintRecipe>();
            GameScene.Set(find, "blueprintNedded", UnityEngine.ScriptableObject.CreateInstance<TechBoard>());
            GameScene.Set(lab, "allReceipes", new List<TreeBaseReceipe> { find }); // the campaign's task,
            lab.uncompletedReceipes = new List<TreeBaseReceipe> { find };         // still open as the tree's setup left it
            tree.AddStarters(TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
            tree.Start();
            Assert.Equal(TechTreeEnums.TechnologyState.Completed, lab.techState);
        }
        finally { FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }

    [Fact]
    public void DrivingTheRoverCompletesADistanceTask()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        int knowledge = FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2;
        try
        {
            var rover = J70_Rover.Rover(scene);
            var tree = new TechTreeScreen(scene);
            var task = UnityEngine.ScriptableObject.CreateInstance<TechTree.TreeVehicleReceipe>();
            GameScene.Set(task, "requirementType", TechTreeEnums.VehicleRequirementType.DistanceTraveled);
            GameScene.Set(task, "targetVehicle", VehicleType.Rover);
            task.taskRequirement = 50f;
            var basics = tree.Add("Basics", TechTreeEnums.Category.Mechanics, 0);
            var roads = tree.Add("Roads", TechTreeEnums.Category.Mechanics, 1, new List<TreeBaseReceipe> { task }, false, basics);
            tree.AddStarters(TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Botany);
            tree.Start();

            // A drive of 20.5 m (the stand-in moves no bodies: the run moves the rover), then out: 20 counted, not done.
            J62_Statistics.Enter(scene, rover);
            rover.vehicleController.transform.position += new UnityEngine.Vector3(12.3f, 0f, 16.4f);
            rover.disableRover();
            Frames(60); // leaving takes a moment
            Assert.False(rover.isInside);
            Assert.Equal(20f, task.currentValue);
            Assert.False(task.isCompleted);

            // A drive of 55 m: done.
            J62_Statistics.Enter(scene, rover);
            rover.vehicleController.transform.position += new UnityEngine.Vector3(0f, 0f, -55f);
            rover.disableRover();
            Assert.Equal(75f, task.currentValue);
            Assert.True(task.isCompleted);
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, roads.techState);
        }
        finally { FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }
}
