/*
 * Saves a greenhouse fertilizer record for Easy Save 2 as two arrays, the created-item flags and
 * then the created-item names. Read takes them back in that order and replaces the record's arrays
 * with the loaded ones.
 */
using System;
using Evlemex.OccupyMars.Greenhouses;
using Evlemex.OccupyMars;
using UnityEngine;

public class ES2UserType_GreenHouseFertelizerES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		FertelizerES2 fertelizerES = (FertelizerES2)obj;
		writer.Write<bool>(fertelizerES.createdItem);
		writer.Write<string>(fertelizerES.createdItemName);
	}

	public override object Read(ES2Reader reader)
	{
		FertelizerES2 fertelizerES2_V = new FertelizerES2();
		this.Read(reader, fertelizerES2_V);
		return fertelizerES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		FertelizerES2 fertelizerES = (FertelizerES2)c;
		fertelizerES.createdItem = reader.ReadArray<bool>();
		fertelizerES.createdItemName = reader.ReadArray<string>();
	}

	public ES2UserType_GreenHouseFertelizerES2()
		: base(typeof(FertelizerES2))
	{
	}
}
