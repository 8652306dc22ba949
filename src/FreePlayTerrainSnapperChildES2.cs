/*
 * Serializes a FreeplayTerrainSnapperChildSaveES2 for Easy Save 2 as a name string followed by a
 * CordsES2 location. The one-argument Read creates an empty record and fills it through the
 * two-argument overload.
 */
using System;
using UnityEngine;

public class ES2UserType_FreeplayTerrainSnapperChildSaveES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		FreeplayTerrainSnapperChildSaveES2 freeplayTerrainSnapperChildSaveES = (FreeplayTerrainSnapperChildSaveES2)obj;
		writer.Write<string>(freeplayTerrainSnapperChildSaveES.name);
		writer.Write<CordsES2>(freeplayTerrainSnapperChildSaveES.cord);
	}

	public override object Read(ES2Reader reader)
	{
		FreeplayTerrainSnapperChildSaveES2 freeplayTerrainSnapperChildSaveES2_V = new FreeplayTerrainSnapperChildSaveES2();
		this.Read(reader, freeplayTerrainSnapperChildSaveES2_V);
		return freeplayTerrainSnapperChildSaveES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		FreeplayTerrainSnapperChildSaveES2 freeplayTerrainSnapperChildSaveES = (FreeplayTerrainSnapperChildSaveES2)c;
		freeplayTerrainSnapperChildSaveES.name = reader.Read<string>();
		// The cord is read through the CordsES2 serializer, which consumes its X, Y and position
		// in turn.
		freeplayTerrainSnapperChildSaveES.cord = reader.Read<CordsES2>();
	}

	public ES2UserType_FreeplayTerrainSnapperChildSaveES2()
		: base(typeof(FreeplayTerrainSnapperChildSaveES2))
	{
	}
}
