using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J18: a pickup lying in the world is kept in the save under its item name and instance id, and taking it
/// (OnInteract's PickableItemsManager.Remove) deletes that entry. Narrow start: PickableItemsManager with one
/// SimpleItemPickup (the player's raycast and inventory are not built).</summary>
public class J18_PickupSaved : EngineTest
{
    [Fact]
    public void PickupIsSavedUnderItsTagAndRemovedWhenTaken()
    {
        var pickup = new GameObject("Rock").AddComponent<SimpleItemPickup>();
        pickup.ItemToAdd = new SavableItem(new ItemData { Id = 7, Name = "Rock", StackSize = 10 }, 3);
        string tag = "ItemsData?tag=Rock" + pickup.gameObject.GetInstanceID();

        PickableItemsManager.Add(pickup);
        Assert.True(ES2.Exists(tag));
        Assert.False(ES2.Exists(tag + "p"));
        var saved = ES2.Load<ItemPickupES2_V28>(tag);
        Assert.Equal(7, saved.itemID);
        Assert.Equal(3, saved.stackValue);

        PickableItemsManager.Remove(pickup);
        Assert.False(ES2.Exists(tag));
    }
}
