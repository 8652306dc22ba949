/*
 * Saves and loads a CentrifugeES2 record through Easy Save 2. Write emits the producing flag, then
 * the progress array, then the slot array. Read must take them back in that same order, because it
 * consumes values by position.
 */
using System;
using Evlemex.OccupyMars;
using UnityEngine;

public class ES2UserType_CentrifugeES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CentrifugeES2 centrifugeES = (CentrifugeES2)obj;
		writer.Write<bool>(centrifugeES.isProducing);
		writer.Write<float>(centrifugeES.progresses);
		writer.Write<int>(centrifugeES.slotsProducing);
	}

	public override object Read(ES2Reader reader)
	{
		CentrifugeES2 centrifugeES2_V = new CentrifugeES2();
		this.Read(reader, centrifugeES2_V);
		return centrifugeES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CentrifugeES2 centrifugeES = (CentrifugeES2)c;
		centrifugeES.isProducing = reader.Read<bool>();
		centrifugeES.progresses = reader.ReadArray<float>();
		centrifugeES.slotsProducing = reader.ReadArray<int>();
	}

	public ES2UserType_CentrifugeES2()
		: base(typeof(CentrifugeES2))
	{
	}
}
