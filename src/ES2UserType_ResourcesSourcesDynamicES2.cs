/*
 * Saves and loads a ResourcesSourcesDynamicES2 as an item ID, a CordsES2 position, a Vector3 Euler
 * rotation and an int array, in that order. Read(reader) creates an empty instance and fills it
 * through Read(reader, c).
 */
using UnityEngine;

public class ES2UserType_ResourcesSourcesDynamicES2 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		ResourcesSourcesDynamicES2 data = (ResourcesSourcesDynamicES2)obj;
		 writer.Write<string>(data.itemID);
		 writer.Write<CordsES2>(data.position);
		 writer.Write<Vector3>(data.euler);
		 writer.Write<int>(data.resourcesValue);
	}

	public override object Read(ES2Reader reader)
	{
		ResourcesSourcesDynamicES2 data = new ResourcesSourcesDynamicES2();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ResourcesSourcesDynamicES2 data = (ResourcesSourcesDynamicES2)c;
		 data.itemID = reader.Read<string>();
		 data.position = reader.Read<CordsES2>();
		 data.euler = reader.Read<Vector3>();
		 // ReadArray shows that resourcesValue is an int array, so Write<int> above receives the
		 // whole array rather than a single int.
		 data.resourcesValue = reader.ReadArray<int>();
	}

	public ES2UserType_ResourcesSourcesDynamicES2() : base(typeof(ResourcesSourcesDynamicES2))
	{
	}
}
