/*
 * Saves a RoverBucketES2_V15 as two ints, id and actualRb, followed by the mass int array, and
 * reads them back in that order.
 */
using UnityEngine;

public class ES2UserType_RoverBucketES2_V15 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		RoverBucketES2_V15 data = (RoverBucketES2_V15)obj;
		 writer.Write<int>(data.id);
		 writer.Write<int>(data.actualRb);
		 writer.Write<int>(data.mass);
	}

	public override object Read(ES2Reader reader)
	{
		RoverBucketES2_V15 data = new RoverBucketES2_V15();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RoverBucketES2_V15 data = (RoverBucketES2_V15)c;
		 data.id = reader.Read<int>();
		 data.actualRb = reader.Read<int>();
		 // mass is an int array, so it is read with ReadArray, even though Write names it only by
		 // its element type int.
		 data.mass = reader.ReadArray<int>();
	}

	public ES2UserType_RoverBucketES2_V15() : base(typeof(RoverBucketES2_V15))
	{
	}
}
