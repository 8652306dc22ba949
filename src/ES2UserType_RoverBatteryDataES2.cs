/*
 * Saves a RoverBatteryDataES2 as two float arrays, current capacities and then maximum capacities,
 * and reads them back in that order. Nothing here ties the two array lengths together; each is
 * stored and restored as it is.
 */
using UnityEngine;

public class ES2UserType_RoverBatteryDataES2 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		RoverBatteryDataES2 data = (RoverBatteryDataES2)obj;
		 writer.Write<float>(data.currentCapacities);
		 writer.Write<float>(data.maxCapacities);
	}

	public override object Read(ES2Reader reader)
	{
		RoverBatteryDataES2 data = new RoverBatteryDataES2();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RoverBatteryDataES2 data = (RoverBatteryDataES2)c;
		 data.currentCapacities = reader.ReadArray<float>();
		 data.maxCapacities = reader.ReadArray<float>();
	}

	public ES2UserType_RoverBatteryDataES2() : base(typeof(RoverBatteryDataES2))
	{
	}
}
