/*
 * Serializes ItemNormalES2_V20 for Easy Save 2: the quest flag first, then the item id, stack
 * amount and position as ints. Because the layout starts with a bool, it differs from the
 * ItemNormalES2 layout, which starts with the id.
 */
using System;

public class ES2UserType_ItemNormalES2_V20 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ItemNormalES2_V20 itemNormalES2_ = (ItemNormalES2_V20)obj;
		writer.Write<bool>(itemNormalES2_.questItem);
		writer.Write<int>(itemNormalES2_.itemID);
		writer.Write<int>(itemNormalES2_.amountInStack);
		writer.Write<int>(itemNormalES2_.position);
	}

	public override object Read(ES2Reader reader)
	{
		ItemNormalES2_V20 itemNormalES2_V = new ItemNormalES2_V20();
		this.Read(reader, itemNormalES2_V);
		return itemNormalES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ItemNormalES2_V20 itemNormalES2_ = (ItemNormalES2_V20)c;
		itemNormalES2_.questItem = reader.Read<bool>();
		itemNormalES2_.itemID = reader.Read<int>();
		itemNormalES2_.amountInStack = reader.Read<int>();
		itemNormalES2_.position = reader.Read<int>();
	}

	public ES2UserType_ItemNormalES2_V20()
		: base(typeof(ItemNormalES2_V20))
	{
	}
}
