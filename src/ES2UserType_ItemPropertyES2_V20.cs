/*
 * Converts an ItemPropertyES2_V20 to and from a save stream as six values in a fixed order: two
 * string arrays, a bool and three ints. Both Read overloads share one field order, and it must
 * mirror Write exactly because values are written without names and taken back by position.
 */
using UnityEngine;

public class ES2UserType_ItemPropertyES2_V20 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
        ItemPropertyES2_V20 instance = (ItemPropertyES2_V20)obj;
		writer.Write(instance.propertyName);
		writer.Write(instance.propertyValue);
		writer.Write(instance.questItem);
        writer.Write(instance.itemID);
        writer.Write(instance.amountInStack);
        writer.Write(instance.position);
    }
	
	public override System.Object Read(ES2Reader reader)
	{
        ItemPropertyES2_V20 instance = new ItemPropertyES2_V20();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
    {
        ItemPropertyES2_V20 instance = (ItemPropertyES2_V20)c;
		// The two string arrays are read separately, so each keeps the length it was written with.
		instance.propertyName = reader.ReadArray<string>();
		instance.propertyValue = reader.ReadArray<string>();
		instance.questItem = reader.Read<bool>();
        instance.itemID = reader.Read<int>();
        instance.amountInStack = reader.Read<int>();
        instance.position = reader.Read<int>();
    }

    public ES2UserType_ItemPropertyES2_V20() : base(typeof(ItemPropertyES2_V20)){}
}
