/*
 * Saves and restores an ItemPropertyListES2 as two string arrays, the name array first and the
 * value array second. The parameterless Read builds a fresh object and fills it through the
 * two-argument Read, so each direction keeps its order in one place.
 */
using UnityEngine;

public class ES2UserType_ItemPropertyListES2 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		ItemPropertyListES2 instance = (ItemPropertyListES2)obj;
		writer.Write(instance.containerItemPropertyName);
		writer.Write(instance.containerItemPropertyValue);
	}
	
	public override System.Object Read(ES2Reader reader)
	{
		ItemPropertyListES2 instance = new ItemPropertyListES2();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		ItemPropertyListES2 instance = (ItemPropertyListES2)c;
		instance.containerItemPropertyName = reader.ReadArray<string>();
		instance.containerItemPropertyValue = reader.ReadArray<string>();
	}

	public ES2UserType_ItemPropertyListES2() : base(typeof(ItemPropertyListES2)){}
}
