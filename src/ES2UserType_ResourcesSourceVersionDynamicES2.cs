/*
 * Saves a ResourcesSourceVersionDynamicES2 as a string name followed by a nested
 * ResourcesSourceES2, whose fields are written and read by its own ES2Type handler. Read must take
 * the name before the nested object because the stream carries no field tags.
 */
using UnityEngine;

public class ES2UserType_ResourcesSourceVersionDynamicES2 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		ResourcesSourceVersionDynamicES2 data = (ResourcesSourceVersionDynamicES2)obj;
		 writer.Write<string>(data.itemName);
		 writer.Write<ResourcesSourceES2>(data.RSES2);
	}

	public override object Read(ES2Reader reader)
	{
		ResourcesSourceVersionDynamicES2 data = new ResourcesSourceVersionDynamicES2();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ResourcesSourceVersionDynamicES2 data = (ResourcesSourceVersionDynamicES2)c;
		 data.itemName = reader.Read<string>();
		 data.RSES2 = reader.Read<ResourcesSourceES2>();
	}

	public ES2UserType_ResourcesSourceVersionDynamicES2() : base(typeof(ResourcesSourceVersionDynamicES2))
	{
	}
}
