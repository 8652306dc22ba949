/*
 * Serializes a pickup record that also carries string properties. Two string arrays, names then
 * values, come before the usual pickup fields: quest flag, item id, stack value, CordsES2
 * location, euler vector and connected building id. Read fills a fresh or supplied instance in
 * that same order.
 */
using System;
using UnityEngine;

public class ES2UserType_ItemPickupPropertyES2_V20 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPickupPropertyES2_V20 itemPickupPropertyES2_ = (ItemPickupPropertyES2_V20)obj;
		writer.Write<string>(itemPickupPropertyES2_.propertyName);
		writer.Write<string>(itemPickupPropertyES2_.propertyValue);
		writer.Write<bool>(itemPickupPropertyES2_.questItem);
		writer.Write<int>(itemPickupPropertyES2_.itemID);
		writer.Write<int>(itemPickupPropertyES2_.stackValue);
		writer.Write<CordsES2>(itemPickupPropertyES2_.position);
		writer.Write<Vector3>(itemPickupPropertyES2_.euler);
		writer.Write<int>(itemPickupPropertyES2_.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		ItemPickupPropertyES2_V20 itemPickupPropertyES2_V = new ItemPickupPropertyES2_V20();
		this.Read(reader, itemPickupPropertyES2_V);
		return itemPickupPropertyES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPickupPropertyES2_V20 itemPickupPropertyES2_ = (ItemPickupPropertyES2_V20)c;
		// Each string array is read with the length it was saved with and replaces any array the
		// instance already had.
		itemPickupPropertyES2_.propertyName = reader.ReadArray<string>();
		itemPickupPropertyES2_.propertyValue = reader.ReadArray<string>();
		itemPickupPropertyES2_.questItem = reader.Read<bool>();
		itemPickupPropertyES2_.itemID = reader.Read<int>();
		itemPickupPropertyES2_.stackValue = reader.Read<int>();
		itemPickupPropertyES2_.position = reader.Read<CordsES2>();
		itemPickupPropertyES2_.euler = reader.Read<Vector3>();
		itemPickupPropertyES2_.connectedBuildingId = reader.Read<int>();
	}

	public ES2UserType_ItemPickupPropertyES2_V20()
		: base(typeof(ItemPickupPropertyES2_V20))
	{
	}
}
