using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Xunit;

/// <summary>J17: items put into an inventory container top up stacks of the same item first, then take empty slots;
/// what does not fit stays out; removing by name takes from the stacks. Narrow start: an ItemContainer whose slots
/// are linked to their holders as Setup links them (the slot prefab and the drag handler are not built).</summary>
public class J17_InventoryStacks : EngineTest
{
    [Fact]
    public void AddTopsUpStacksThenFillsEmptySlotsAndRemoveTakesBack()
    {
        var container = new GameObject("Inventory").AddComponent<ItemContainer>();
        var slots = new List<Slot>();
        var holders = new List<ItemHolder>();
        for (int i = 0; i < 3; i++)
        {
            var holder = new ItemHolder();
            var slot = new GameObject("Slot" + i).AddComponent<Slot>();
            slot.LinkWithHolder(holder);
            slots.Add(slot);
            holders.Add(holder);
        }
        Set(container, "dragElements", slots);
        Set(container, "itemHolders", holders);

        var rock = new ItemData { Id = 7, Name = "Rock", StackSize = 10 };
        var bolt = new ItemData { Id = 8, Name = "Bolt", StackSize = 5 };
        Assert.True(container.IsEmpty());

        Assert.True(container.TryAddItem(bolt, 2, out int added));
        Assert.Equal(2, added);
        Assert.True(container.TryAddItem(rock, 4, out added));
        Assert.Equal(4, added);
        // 6 to the rock stack (4 -> 10), the other 8 to the last empty slot; 0 left over.
        Assert.True(container.TryAddItem(rock, 14, out added));
        Assert.Equal(14, added);
        Assert.Equal(18, container.GetItemCount("Rock"));
        Assert.Equal(10, holders[1].CurrentItem.CurrentInStack);
        Assert.Equal(8, holders[2].CurrentItem.CurrentInStack);

        // Room left: 2 rocks; 5 asked, 2 go in.
        Assert.True(container.TryAddItem(rock, 5, out added));
        Assert.Equal(2, added);
        Assert.Equal(20, container.GetItemCount(7));
        Assert.False(container.TryAddItem(rock, 1, out added));
        Assert.Equal(0, container.CheckHowManyCanBeAdded(rock, 3));
        Assert.Equal(3, container.CheckHowManyCanBeAdded(bolt, 3));

        container.RemoveItems("Rock", 12, out int removed);
        Assert.Equal(12, removed);
        Assert.Equal(8, container.GetItemCount("Rock"));
        Assert.Equal(2, container.GetItemCount("Bolt"));
        Assert.True(container.TryRemoveItem(holders[0].CurrentItem, 5));
        Assert.Equal(0, container.GetItemCount("Bolt"));
        Assert.False(container.HasItem("Bolt"));
    }
}
