/*
 * A save record for a dome's nitrogen and soil. Its ES2 type writes soil and then nitrogen, and
 * reads them back in the same order.
 */
using UltimateSurvival;
using System;
using Evlemex.OccupyMars;
using UnityEngine;

[Serializable]
public class DomeES2_V9
{
	public float nitrogen;

	public int soil;

	public DomeES2_V9()
	{
	}

	public DomeES2_V9(Evlemex.OccupyMars.PlantSystem.Dome dome)
	{
		nitrogen = dome.Nitrogen.Get();
		soil = dome.Soil.Get();
	}
}

public class ES2UserType_DomeES2_V9 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		DomeES2_V9 domeES2_ = (DomeES2_V9)obj;
		// This order is the saved format: an int soil before a float nitrogen. Read must mirror
		// it, or saved data is misread.
		writer.Write<int>(domeES2_.soil);
		writer.Write<float>(domeES2_.nitrogen);
	}

	public override object Read(ES2Reader reader)
	{
		DomeES2_V9 domeES2_V = new DomeES2_V9();
		this.Read(reader, domeES2_V);
		return domeES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DomeES2_V9 domeES2_ = (DomeES2_V9)c;
		domeES2_.soil = reader.Read<int>();
		domeES2_.nitrogen = reader.Read<float>();
	}

	public ES2UserType_DomeES2_V9()
		: base(typeof(DomeES2_V9))
	{
	}
}
