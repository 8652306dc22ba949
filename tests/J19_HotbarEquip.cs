using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using Xunit;

/// <summary>J19: picking a hotbar slot equips its item through the player's FPManager (which answers the player's
/// ChangeEquippedItem); picking it again puts the item away; a slot the hotbar does not have is refused, and so is
/// any change while the rover door blocks tools. Narrow start: Hotbar.TrySelectSlot (what TryPickItemFromHotbar calls
/// for a number key) with its slots linked to holders; the tool's On_Hit is not reached.</summary>
public class J19_HotbarEquip : EngineTest
{
    [Fact]
    public void SelectingASlotEquipsItsItemAndSelectingAgainPutsItAway()
    {
        var player = new GameObject("Player").AddComponent<PlayerEventHandler>();
        var hands = new GameObject("FP Manager");
        hands.transform.SetParent(player.transform);
        var manager = hands.AddComponent<FPManager>();
        Frames(1); // Start: FPManager answers the player's equip attempts

        var drill = new SavableItem(new ItemData { Name = "Drill" });
        var slots = new List<Slot>();
        for (int i = 0; i < 3; i++)
        {
            var slot = new GameObject("Slot" + i).AddComponent<Slot>();
            var holder = new ItemHolder();
            if (i == 1) holder.SetItem(drill);
            slot.LinkWithHolder(holder);
            slots.Add(slot);
        }
        var hotbar = new GameObject("Hotbar").AddComponent<Hotbar>();
        Set(hotbar, "m_HotbarSlots", slots);
        var tried = new List<int>();
        Hotbar.OnTryHotbarSelect.AddListener(tried.Add);
        try
        {
            Assert.True(hotbar.TrySelectSlot(1));
            Assert.Same(drill, player.EquippedItem.Get());
            Assert.Same(slots[1], hotbar.GetSelectedSlot());

            Assert.True(hotbar.TrySelectSlot(0));
            Assert.Null(player.EquippedItem.Get());
            Assert.Equal(0, hotbar.getIndexOfSelected());

            Assert.True(hotbar.TrySelectSlot(1));
            Assert.True(hotbar.TrySelectSlot(1));
            Assert.Null(player.EquippedItem.Get());
            Assert.Equal(-1, hotbar.getIndexOfSelected());

            Assert.False(hotbar.TrySelectSlot(5));
            Assert.Equal(new[] { 1, 0, 1, 1, 5 }, tried);

            // Near the rover door no tool can be taken: the selection stays where it was.
            manager.BlockedByRoverDoor = true;
            Assert.False(hotbar.TrySelectSlot(1));
            Assert.Equal(-1, hotbar.getIndexOfSelected());
            Assert.Null(player.EquippedItem.Get());
        }
        finally { Hotbar.OnTryHotbarSelect.RemoveListener(tried.Add); }
    }
}
