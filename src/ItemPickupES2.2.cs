using System;
using UnityEngine;

[Serializable]
public class ItemPickupES2
{
	public int itemID;

	public int stackValue;

	public CordsES2 position;

	public Vector3 euler;

	public int connectedBuildingId;
}

/// <summary>
/// Writes itemID, stackValue, a CordsES2 position, a Vector3 euler and connectedBuildingId. The
/// nested CordsES2 layout must stay as its serializer reads it, or the later fields misalign.
/// </summary>
public class ES2UserType_ItemPickupES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPickupES2 itemPickupES = (ItemPickupES2)obj;
		writer.Write<int>(itemPickupES.itemID);
		writer.Write<int>(itemPickupES.stackValue);
		writer.Write<CordsES2>(itemPickupES.position);
		writer.Write<Vector3>(itemPickupES.euler);
		writer.Write<int>(itemPickupES.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		ItemPickupES2 itemPickupES2_V = new ItemPickupES2();
		this.Read(reader, itemPickupES2_V);
		return itemPickupES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPickupES2 itemPickupES = (ItemPickupES2)c;
		itemPickupES.itemID = reader.Read<int>();
		itemPickupES.stackValue = reader.Read<int>();
		itemPickupES.position = reader.Read<CordsES2>();
		itemPickupES.euler = reader.Read<Vector3>();
		itemPickupES.connectedBuildingId = reader.Read<int>();
	}

	public ES2UserType_ItemPickupES2()
		: base(typeof(ItemPickupES2))
	{
	}
}
