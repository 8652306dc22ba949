/*
 * Saves a RoverBatteryDataES2_V33 as a single float array of current capacities. Unlike the
 * RoverBatteryDataES2 handler it stores no maximum capacities, so data written by one of these
 * handlers cannot be read by the other.
 */
using UnityEngine;

public class ES2UserType_RoverBatteryDataES2_V33 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		RoverBatteryDataES2_V33 data = (RoverBatteryDataES2_V33)obj;
		 writer.Write<float>(data.currentCapacities);
	}

	public override object Read(ES2Reader reader)
	{
		RoverBatteryDataES2_V33 data = new RoverBatteryDataES2_V33();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RoverBatteryDataES2_V33 data = (RoverBatteryDataES2_V33)c;
		 data.currentCapacities = reader.ReadArray<float>();
	}

	public ES2UserType_RoverBatteryDataES2_V33() : base(typeof(RoverBatteryDataES2_V33))
	{
	}
}
