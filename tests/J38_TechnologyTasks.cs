using System.Collections.Generic;
using Evlemex.OccupyMars.TechTree;
using Freeplay.Data;
using UltimateSurvival;
using Xunit;

/// <summary>
/// J38: a technology's task counts what the player consumes. In free play (the statistics record consumption there),
/// drinking water from the backpack (ItemContainer.ConsumeElement, the inventory's Consume action) raises OnConsumed;
/// the task's event reaches checkRecipe, and once the water drunk reaches the task's requirement the task is completed
/// and the technology is ToClaim. A quest item is not drunk and counts nothing.
/// </summary>
public class J38_TechnologyTasks : EngineTest
{
    [Fact]
    public void DrinkingWaterCompletesTheTaskAndTheTechnologyIsToClaim()
    {
        var scene = GameScene.Build(mode: GameMode.FreePlay);
        int knowledge = FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE;
        FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = 2; // the free play menu's "first technologies only"
        try
        {
            var water = scene.AddItem("Water", 40, 5, GameScene.Float("Thirst Change", 10f));
            var tree = new TechTreeScreen(scene);
            var task = UnityEngine.ScriptableObject.CreateInstance<TreePlayerRecipe>();
            GameScene.Set(task, "requirementType", TechTreeEnums.PlayerRequirementType.consume);
            task.consumeName = "Water";
            task.taskRequirement = 2f;
            var basics = tree.Add("Basics", TechTreeEnums.Category.Botany, 0);
            var hydration = tree.Add("Hydration", TechTreeEnums.Category.Botany, 1, new List<TreeBaseReceipe> { task }, false, basics);
            tree.AddStarters(TechTreeEnums.Category.Electricity, TechTreeEnums.Category.Materials, TechTreeEnums.Category.Mechanics);
            tree.Start();
            Assert.Equal(TechTreeEnums.TechnologyState.Unlocked, hydration.techState);

            scene.Player.Thirst.Set(50f);
            scene.Backpack.TryAddItem(new SavableItem(water, true, 1));
            scene.Backpack.TryAddItem(new SavableItem(water, 3));
            var questSlot = scene.Backpack.DragElements.Find(s => s.CurrentItem != null && s.CurrentItem.QuestItem);
            var bottles = scene.Backpack.DragElements.Find(s => s.CurrentItem != null && !s.CurrentItem.QuestItem);

            scene.Backpack.ConsumeElement(questSlot); // a quest item is kept
            Assert.Equal(1, questSlot.CurrentItem.CurrentInStack);
            scene.Backpack.ConsumeElement(bottles);
            Assert.Equal(2, bottles.CurrentItem.CurrentInStack);
            Assert.Equal(60f, scene.Player.Thirst.Get());
            Assert.Equal(TechTreeEnums.TechnologyState.Unlocked, hydration.techState);
            Assert.Equal(1f, task.currentValue);

            scene.Backpack.ConsumeElement(bottles);
            Assert.True(task.isCompleted);
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, hydration.techState);
            Assert.Equal(TechTreeEnums.TechnologyState.ToClaim, tree.Controller.technologyStatus[hydration.TechnologyId]);
            Assert.Contains(hydration.completedReceipes, r => r == task);
        }
        finally { FreeplayStartConditions.TECHNOLOGICAL_KNOWLEDGE = knowledge; }
    }
}
