/*
 * Save record for an inventory item that carries parallel arrays of property names and values,
 * plus its ES2 custom type. Write and Read handle fields in one fixed order: names, values,
 * itemID, amountInStack, position. Any change to one method must be mirrored in the other, or
 * saved files will be read out of order.
 */
using System;

[Serializable]
public class ItemPropertyES2 : ItemNormalES2
{
    public string[] propertyName;
    public string[] propertyValue;
}

public class ES2UserType_ItemPropertyES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemPropertyES2 itemPropertyES = (ItemPropertyES2)obj;
		writer.Write<string>(itemPropertyES.propertyName);
		writer.Write<string>(itemPropertyES.propertyValue);
		writer.Write<int>(itemPropertyES.itemID);
		writer.Write<int>(itemPropertyES.amountInStack);
		writer.Write<int>(itemPropertyES.position);
	}

	/// <summary>
	/// A fresh record is created and filled by the two-argument Read, so field order is kept in one
	/// place.
	/// </summary>
	public override object Read(ES2Reader reader)
	{
		ItemPropertyES2 itemPropertyES2_V = new ItemPropertyES2();
		this.Read(reader, itemPropertyES2_V);
		return itemPropertyES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemPropertyES2 itemPropertyES = (ItemPropertyES2)c;
		itemPropertyES.propertyName = reader.ReadArray<string>();
		itemPropertyES.propertyValue = reader.ReadArray<string>();
		itemPropertyES.itemID = reader.Read<int>();
		itemPropertyES.amountInStack = reader.Read<int>();
		itemPropertyES.position = reader.Read<int>();
	}

	public ES2UserType_ItemPropertyES2()
		: base(typeof(ItemPropertyES2))
	{
	}
}
