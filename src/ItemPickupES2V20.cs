/*
 * Serializes an item pickup record for Easy Save 2. The fields go out as the quest flag, item id,
 * stack value, a CordsES2 location, an euler Vector3 and the connected building id.
 */
using System;
using UnityEngine;

public class ES2UserType_ItemPickupES2_V20 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPickupES2_V20 itemPickupES2_ = (ItemPickupES2_V20)obj;
		writer.Write<bool>(itemPickupES2_.questItem);
		writer.Write<int>(itemPickupES2_.itemID);
		writer.Write<int>(itemPickupES2_.stackValue);
		writer.Write<CordsES2>(itemPickupES2_.position);
		writer.Write<Vector3>(itemPickupES2_.euler);
		writer.Write<int>(itemPickupES2_.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		ItemPickupES2_V20 itemPickupES2_V = new ItemPickupES2_V20();
		this.Read(reader, itemPickupES2_V);
		return itemPickupES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPickupES2_V20 itemPickupES2_ = (ItemPickupES2_V20)c;
		itemPickupES2_.questItem = reader.Read<bool>();
		itemPickupES2_.itemID = reader.Read<int>();
		itemPickupES2_.stackValue = reader.Read<int>();
		// The location is a nested CordsES2 handled by its own serializer, so its three values sit
		// between stackValue and euler in the stream.
		itemPickupES2_.position = reader.Read<CordsES2>();
		itemPickupES2_.euler = reader.Read<Vector3>();
		itemPickupES2_.connectedBuildingId = reader.Read<int>();
	}

	public ES2UserType_ItemPickupES2_V20()
		: base(typeof(ItemPickupES2_V20))
	{
	}
}
