/*
 * Writes and reads a RockES2 as eleven fields in a fixed order: a level flag, names, pose, hit
 * points and resource data. The last three fields are lists, read with ReadList, while Write names
 * only their element type. Changing the order on one side alone would shift every later field.
 */
using UnityEngine;

public class ES2UserType_RockES2 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		RockES2 data = (RockES2)obj;
		 writer.Write<bool>(data.firstlevel);
		 writer.Write<string>(data._name);
		 writer.Write<CordsES2>(data.position);
		 writer.Write<Quaternion>(data.rotation);
		 writer.Write<float>(data.HP);
		 writer.Write<float>(data.maxHP);
		 writer.Write<string>(data.rockname);
		 writer.Write<int>(data.resources);
		 writer.Write<string>(data.resourcesname);
		 writer.Write<int>(data.resourcesmax);
		 writer.Write<int>(data.resourcesmin);
	}

	public override object Read(ES2Reader reader)
	{
		RockES2 data = new RockES2();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RockES2 data = (RockES2)c;
		 data.firstlevel = reader.Read<bool>();
		 data._name = reader.Read<string>();
		 data.position = reader.Read<CordsES2>();
		 data.rotation = reader.Read<Quaternion>();
		 data.HP = reader.Read<float>();
		 data.maxHP = reader.Read<float>();
		 data.rockname = reader.Read<string>();
		 data.resources = reader.Read<int>();
		 // resourcesname, resourcesmax and resourcesmin come back as lists and must be read in the
		 // order Write stored them.
		 data.resourcesname = reader.ReadList<string>();
		 data.resourcesmax = reader.ReadList<int>();
		 data.resourcesmin = reader.ReadList<int>();
	}

	public ES2UserType_RockES2() : base(typeof(RockES2))
	{
	}
}
