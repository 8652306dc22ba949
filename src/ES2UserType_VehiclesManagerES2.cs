/*
 * Registers a custom serializer for VehiclesManagerES2 with the ES2 save system. It writes the
 * vehicle id array and then the vehicle type array, and reads them back in that same order.
 */
using UnityEngine;

public class ES2UserType_VehiclesManagerES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		VehiclesManagerES2 vehiclesManagerES = (VehiclesManagerES2)obj;
		writer.Write(vehiclesManagerES.VehicleIds);
		writer.Write(vehiclesManagerES.VehicleTypes);
	}

	public override object Read(ES2Reader reader)
	{
		VehiclesManagerES2 vehiclesManagerES = new VehiclesManagerES2();
		Read(reader, vehiclesManagerES);
		return vehiclesManagerES;
	}

	/// <summary>
	/// Fills an existing instance in place. The reads must stay in the same order as the writes in
	/// Write, or the data will not line up.
	/// </summary>
	public override void Read(ES2Reader reader, object c)
	{
		VehiclesManagerES2 vehiclesManagerES = (VehiclesManagerES2)c;
		vehiclesManagerES.VehicleIds = reader.ReadArray<int>();
		vehiclesManagerES.VehicleTypes = reader.ReadArray<VehicleType>();
	}

	public ES2UserType_VehiclesManagerES2()
		: base(typeof(VehiclesManagerES2))
	{
	}
}
