using UltimateSurvival;
using UnityEngine;

public class ItemPickupES2 : DragableObjectES2
{
    public int itemID;
    public int stackValue;

    public ItemPickupES2()
    {

    }

    public ItemPickupES2(ItemPickup itemPickup) : base(itemPickup.gameObject.transform, itemPickup.BuildingConnectedId)
    {
        SavableItem item = itemPickup.ItemToAdd;
        this.itemID = item.Id;
        this.stackValue = item.CurrentInStack;
    }
}

/// <summary>
/// Pickup layout that adds a quest flag. The constructor taking ItemPickupES2 upgrades older saves.
/// </summary>
public class ItemPickupES2_V20 : ItemPickupES2
{
    public bool questItem;
    public ItemPickupES2_V20()
    {

    }

    public ItemPickupES2_V20(ItemPickup itemPickup) : base(itemPickup)
    {
        SavableItem item = itemPickup.ItemToAdd;
        this.questItem = item.QuestItem;
    }

    public ItemPickupES2_V20(ItemPickupES2 oldData)
    {
        // Older data carries no quest flag, so it defaults to false.
        this.questItem = false;
        this.itemID = oldData.itemID;
        this.stackValue = oldData.stackValue;
        this.position = oldData.position;
        this.euler = oldData.euler;
        this.connectedBuildingId = oldData.connectedBuildingId;
    }
}

/// <summary>
/// Pickup layout with both quest and loot flags.
/// </summary>
public class ItemPickupES2_V28 : ItemPickupES2
{
    public bool questItem;
    public bool lootItem;
    public ItemPickupES2_V28()
    {

    }

    public ItemPickupES2_V28(ItemPickup itemPickup) : base(itemPickup)
    {
        SavableItem item = itemPickup.ItemToAdd;
        this.questItem = item.QuestItem;
        this.lootItem = item.LootItem;
    }

    /// <summary>
    /// Both flags are set to false even when oldData is an ItemPickupES2_V20 whose questItem is
    /// true, because only the base fields are copied.
    /// </summary>
    public ItemPickupES2_V28(ItemPickupES2 oldData)
    {
        this.lootItem = false;
        this.questItem = false;
        this.itemID = oldData.itemID;
        this.stackValue = oldData.stackValue;
        this.position = oldData.position;
        this.euler = oldData.euler;
        this.connectedBuildingId = oldData.connectedBuildingId;
    }
}
