using System;
using UnityEngine;

/// <summary>
/// Saved pickup whose property names and values sit in parallel arrays at matching indices.
/// propertyName and propertyValue are separate arrays. Nothing here checks that they have equal
/// length, so any pairing by index relies on whatever fills them.
/// </summary>
[Serializable]
public class ItemPickupPropertyES2 : ItemPickupES2
{
    public string[] propertyName;
    public string[] propertyValue;
}

/// <summary>
/// Layout: two string arrays, two ints, a CordsES2, a Vector3, then an int. Reordering any step
/// shifts every later value.
/// </summary>
public class ES2UserType_ItemPickupPropertyES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPickupPropertyES2 itemPickupPropertyES = (ItemPickupPropertyES2)obj;
		writer.Write<string>(itemPickupPropertyES.propertyName);
		writer.Write<string>(itemPickupPropertyES.propertyValue);
		writer.Write<int>(itemPickupPropertyES.itemID);
		writer.Write<int>(itemPickupPropertyES.stackValue);
		writer.Write<CordsES2>(itemPickupPropertyES.position);
		writer.Write<Vector3>(itemPickupPropertyES.euler);
		writer.Write<int>(itemPickupPropertyES.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		ItemPickupPropertyES2 itemPickupPropertyES2_V = new ItemPickupPropertyES2();
		this.Read(reader, itemPickupPropertyES2_V);
		return itemPickupPropertyES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPickupPropertyES2 itemPickupPropertyES = (ItemPickupPropertyES2)c;
		itemPickupPropertyES.propertyName = reader.ReadArray<string>();
		itemPickupPropertyES.propertyValue = reader.ReadArray<string>();
		itemPickupPropertyES.itemID = reader.Read<int>();
		itemPickupPropertyES.stackValue = reader.Read<int>();
		itemPickupPropertyES.position = reader.Read<CordsES2>();
		itemPickupPropertyES.euler = reader.Read<Vector3>();
		itemPickupPropertyES.connectedBuildingId = reader.Read<int>();
	}

	public ES2UserType_ItemPickupPropertyES2()
		: base(typeof(ItemPickupPropertyES2))
	{
	}
}
