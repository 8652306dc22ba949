/*
 * Defines a plain item record holding an id, a stack amount and an integer position. Its Easy Save
 * 2 serializer writes and reads those three ints in that fixed order.
 */
using System;

[Serializable]
public class ItemNormalES2
{
	public int itemID;

	public int amountInStack;

	/// <summary>
	/// The position is stored as a single int, unlike the pickup records, which use CordsES2.
	/// </summary>
	public int position;
}

public class ES2UserType_ItemNormalES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemNormalES2 itemNormalES = (ItemNormalES2)obj;
		writer.Write<int>(itemNormalES.itemID);
		writer.Write<int>(itemNormalES.amountInStack);
		writer.Write<int>(itemNormalES.position);
	}

	public override object Read(ES2Reader reader)
	{
		ItemNormalES2 itemNormalES2_V = new ItemNormalES2();
		this.Read(reader, itemNormalES2_V);
		return itemNormalES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemNormalES2 itemNormalES = (ItemNormalES2)c;
		itemNormalES.itemID = reader.Read<int>();
		itemNormalES.amountInStack = reader.Read<int>();
		itemNormalES.position = reader.Read<int>();
	}

	public ES2UserType_ItemNormalES2()
		: base(typeof(ItemNormalES2))
	{
	}
}
