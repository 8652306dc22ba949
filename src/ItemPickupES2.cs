using UltimateSurvival;
using UnityEngine;
using System;

[Serializable]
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
/// Matches ItemPickupES2 except for a leading questItem. The extra bool at the front shifts
/// everything, so the two types cannot read each other's saves.
/// </summary>
[System.Serializable]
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
/// Adds lootItem before questItem on top of ItemPickupES2_V20's fields. The two bools must stay in
/// this order in both Write and Read.
/// </summary>
[System.Serializable]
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

/// <summary>
/// Writes itemID, stackValue, a CordsES2 position, a Vector3 euler and connectedBuildingId. The
/// nested CordsES2 layout must stay as its serializer reads it, or the later fields misalign.
/// </summary>
public class ES2UserType_ItemPickupES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPickupES2 data = (ItemPickupES2)obj;
		writer.Write<int>(data.itemID);
		writer.Write<int>(data.stackValue);
		writer.Write<CordsES2>(data.position);
		writer.Write<Vector3>(data.euler);
		writer.Write<int>(data.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		ItemPickupES2 data = new ItemPickupES2();
		this.Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPickupES2 data = (ItemPickupES2)c;
		data.itemID = reader.Read<int>();
		data.stackValue = reader.Read<int>();
		data.position = reader.Read<CordsES2>();
		data.euler = reader.Read<Vector3>();
		data.connectedBuildingId = reader.Read<int>();
	}

	public ES2UserType_ItemPickupES2()
		: base(typeof(ItemPickupES2))
	{
	}
}
