using UltimateSurvival;
using UnityEngine;
using Xunit;

/// <summary>J18: a pickup lying in the world is kept in the save under its item name and instance id; the player
/// taking it (SimpleItemPickup.OnInteract) puts its stack into the backpack, deletes that save entry and removes the
/// pickup from the world. A full backpack and hotbar take nothing.</summary>
public class J18_PickupSaved : EngineTest
{
    [Fact]
    public void PickupGoesIntoTheInventoryAndLeavesTheSave()
    {
        var scene = GameScene.Build(3);
        var pickup = Pickup(scene, "Rock", 7);
        var go = pickup.gameObject;
        string tag = "ItemsData?tag=Rock" + go.GetInstanceID();

        PickableItemsManager.Add(pickup);
        var saved = ES2.Load<ItemPickupES2_V28>(tag);
        Assert.Equal(7, saved.itemID);
        Assert.Equal(3, saved.stackValue);

        pickup.OnInteract(scene.Player);
        Frames(1);
        Assert.Equal(3, scene.Backpack.GetItemCount("Rock"));
        Assert.False(ES2.Exists(tag));
        Assert.True(go == null); // taken from the world

        // A full backpack and hotbar take nothing: the pickup stays, and so does its save entry.
        scene.AddItem("Boulder", 8, 1);
        scene.Backpack.TryAddItem("Boulder", 23, out _);
        scene.HotbarContainer.TryAddItem("Boulder", 6, out _);
        var ice = Pickup(scene, "Ice", 9);
        PickableItemsManager.Add(ice);
        ice.OnInteract(scene.Player);
        Frames(1);
        Assert.Equal(0, scene.Backpack.GetItemCount("Ice"));
        Assert.True(ES2.Exists("ItemsData?tag=Ice" + ice.gameObject.GetInstanceID()));
        Assert.True(ice != null);
    }

    /// <summary>A pickup of 3 as the world holds it: it wakes and makes its stack from the database.</summary>
    static SimpleItemPickup Pickup(GameScene scene, string name, int id)
    {
        scene.AddItem(name, id, 10);
        var go = new GameObject(name);
        go.SetActive(false);
        var pickup = go.AddComponent<SimpleItemPickup>();
        pickup.m_DefaultItem = name;
        pickup.m_DefaultAmount = 3;
        go.SetActive(true);
        return pickup;
    }
}
