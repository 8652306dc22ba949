/*
 * Saves and loads a ResourcesSourceES2 for Easy Save 2 by writing its eight fields in one fixed
 * order and reading them back in that same order. Read(reader) builds an empty object and passes
 * it to Read(reader, c), so both read paths share one field sequence. The stream holds no field
 * names, so the two sequences must always match.
 */
using UnityEngine;

public class ES2UserType_ResourcesSourceES2 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		ResourcesSourceES2 data = (ResourcesSourceES2)obj;
		 writer.Write<float>(data.Progres);
		 writer.Write<int>(data.completMax);
		 writer.Write<int>(data.BuildingID);
		 writer.Write<bool>(data.isDestoyed);
		 writer.Write<bool>(data.canRemove);
		 writer.Write<CordsES2>(data.Position);
		 writer.Write<Vector3>(data.Localscale);
		 writer.Write<Quaternion>(data.Rotation);
	}

	public override object Read(ES2Reader reader)
	{
		ResourcesSourceES2 data = new ResourcesSourceES2();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		ResourcesSourceES2 data = (ResourcesSourceES2)c;
		 data.Progres = reader.Read<float>();
		 data.completMax = reader.Read<int>();
		 data.BuildingID = reader.Read<int>();
		 data.isDestoyed = reader.Read<bool>();
		 data.canRemove = reader.Read<bool>();
		 // Position is a CordsES2, so its bytes come from whichever ES2Type handles CordsES2, and
		 // that handler must be available as well.
		 data.Position = reader.Read<CordsES2>();
		 data.Localscale = reader.Read<Vector3>();
		 data.Rotation = reader.Read<Quaternion>();
	}

	public ES2UserType_ResourcesSourceES2() : base(typeof(ResourcesSourceES2))
	{
	}
}
