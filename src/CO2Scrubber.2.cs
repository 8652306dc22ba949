using System;
using Evlemex.OccupyMars;
using UnityEngine;

/// <summary>
/// Ten fields are saved by position with no names. Inserting, removing or reordering one shifts
/// every later value read from existing saves.
/// </summary>
[Serializable]
public class CO2ScrubberES2_V1
{
	public string ItemName;

	public int valveCounter1;

	public int valveCounter2;

	public bool coller1;

	public bool coller2;

	public float koef1;

	public float koef2;

	public float koef3;

	public bool scrubberIsActivated;

	/// <summary>
	/// The eight-slot default only matters before loading. Read replaces it with the array from the
	/// file, whatever its saved length.
	/// </summary>
	public bool[] createdItem = new bool[8];
}

public class ES2UserType_CO2ScrubberES2_V1 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		// The cast throws if obj is not a CO2ScrubberES2_V1.
		CO2ScrubberES2_V1 co2ScrubberES2_ = (CO2ScrubberES2_V1)obj;
		writer.Write<string>(co2ScrubberES2_.ItemName);
		writer.Write<int>(co2ScrubberES2_.valveCounter1);
		writer.Write<int>(co2ScrubberES2_.valveCounter2);
		writer.Write<bool>(co2ScrubberES2_.coller1);
		writer.Write<bool>(co2ScrubberES2_.coller2);
		writer.Write<float>(co2ScrubberES2_.koef1);
		writer.Write<float>(co2ScrubberES2_.koef2);
		writer.Write<float>(co2ScrubberES2_.koef3);
		writer.Write<bool>(co2ScrubberES2_.scrubberIsActivated);
		writer.Write<bool>(co2ScrubberES2_.createdItem);
	}

	public override object Read(ES2Reader reader)
	{
		CO2ScrubberES2_V1 co2ScrubberES2_V = new CO2ScrubberES2_V1();
		this.Read(reader, co2ScrubberES2_V);
		return co2ScrubberES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CO2ScrubberES2_V1 co2ScrubberES2_ = (CO2ScrubberES2_V1)c;
		co2ScrubberES2_.ItemName = reader.Read<string>();
		co2ScrubberES2_.valveCounter1 = reader.Read<int>();
		co2ScrubberES2_.valveCounter2 = reader.Read<int>();
		co2ScrubberES2_.coller1 = reader.Read<bool>();
		co2ScrubberES2_.coller2 = reader.Read<bool>();
		co2ScrubberES2_.koef1 = reader.Read<float>();
		co2ScrubberES2_.koef2 = reader.Read<float>();
		co2ScrubberES2_.koef3 = reader.Read<float>();
		co2ScrubberES2_.scrubberIsActivated = reader.Read<bool>();
		co2ScrubberES2_.createdItem = reader.ReadArray<bool>();
	}

	public ES2UserType_CO2ScrubberES2_V1()
		: base(typeof(CO2ScrubberES2_V1))
	{
	}
}
