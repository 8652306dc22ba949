/*
 * Snapshots a CO2Scrubber into a plain serializable object and defines the ES2 type that writes
 * and reads it. The snapshot holds the valve counters, cooler flags, three koef values, the
 * activation flag and which bottle, if any, is produced. The constructor copies the live scrubber.
 * Write and Read must keep the same field order, because the stream carries values in sequence
 * with no field names.
 */
using UnityEngine;
using System;
using Evlemex.OccupyMars;

[Serializable]
public class CO2ScrubberES2_V1
{
	public int valveCounter1;
	public int valveCounter2;

	public bool coller1;
	public bool coller2;

	public float koef1;
	public float koef2;
	public float koef3;

	public bool scrubberIsActivated;

	/// <summary>
	/// Eight elements exist only on the parameterless path, and only until Read replaces the array.
	/// The snapshot constructor always stores a single element.
	/// </summary>
	public bool[] createdItem = new bool[8];
	public string ItemName;

	public CO2ScrubberES2_V1() { }
	public CO2ScrubberES2_V1(CO2Scrubber scrubber)
	{
		valveCounter1 = scrubber.counter;
		valveCounter2 = scrubber.counter2;
		coller1 = scrubber.cooler1IsOn;
		coller2 = scrubber.cooler2IsOn;
		koef1 = scrubber.koef1;
		koef2 = scrubber.koef2;
		koef3 = scrubber.koef3;
		scrubberIsActivated = scrubber.scrubberIsActivated;
		// createdItem[0] is true when either bottle object is active. A false flag with an empty
		// ItemName means nothing was produced.
		createdItem = new bool[1];
		if (scrubber.oxygenCreatedItem.gameObject.activeSelf || scrubber.Co2CreatedItem.gameObject.activeSelf)
			createdItem[0] = true;
		else
			createdItem[0] = false;

		ItemName = "";

		if (scrubber.oxygenCreatedItem.gameObject.activeSelf)
			ItemName = "Oxygen Bottle";

		// This check runs after the oxygen one, so when both bottle objects are active the name
		// ends as the carbon dioxide bottle.
		if (scrubber.Co2CreatedItem.gameObject.activeSelf)
			ItemName = "Carbon dioxide Bottle";
	}
}

public class ES2UserType_CO2ScrubberES2_V1 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CO2ScrubberES2_V1 co2ScrubberES2_ = (CO2ScrubberES2_V1)obj;
		// ItemName goes first and createdItem last. Read must take them at the same positions, or
		// every later field is misread.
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
		// Builds an empty instance and fills it through the two-argument Read, so both entry
		// points share one field order.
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
		// The array comes back at the length written, so a restored snapshot again has one
		// element.
		co2ScrubberES2_.createdItem = reader.ReadArray<bool>();
	}

	public ES2UserType_CO2ScrubberES2_V1()
		: base(typeof(CO2ScrubberES2_V1))
	{
	}
}
