/*
 * A save record for a greenhouse's cover plate state, nitrogen and soil. Its ES2 type writes a
 * bool, a float and an int, and reads them back in that order.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using System;

[Serializable]
public class GreenHouseES2
{
	public bool coverPlateOpened;

	public float nitrogen;

	public int soil;

	public GreenHouseES2()
	{
	}

	public GreenHouseES2(GreenHouse GH)
	{
		coverPlateOpened = GH.coverPlateOpened;
		nitrogen = GH.nitrogen.Get();
		soil = GH.soil.Get();
	}
}

public class ES2UserType_GreenHouseES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		GreenHouseES2 greenHouseES = (GreenHouseES2)obj;
		// This field order is the saved format. Read must follow it exactly, or later values
		// shift.
		writer.Write<bool>(greenHouseES.coverPlateOpened);
		writer.Write<float>(greenHouseES.nitrogen);
		writer.Write<int>(greenHouseES.soil);
	}

	public override object Read(ES2Reader reader)
	{
		GreenHouseES2 greenHouseES2_V = new GreenHouseES2();
		// Creates an empty record and fills it through the overload below.
		this.Read(reader, greenHouseES2_V);
		return greenHouseES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		GreenHouseES2 greenHouseES = (GreenHouseES2)c;
		greenHouseES.coverPlateOpened = reader.Read<bool>();
		greenHouseES.nitrogen = reader.Read<float>();
		greenHouseES.soil = reader.Read<int>();
	}

	public ES2UserType_GreenHouseES2()
		: base(typeof(GreenHouseES2))
	{
	}
}
