/*
 * Saves MarsTruckDataES2_V18 with the same leading truck fields as the V15 layout. It then inserts
 * a block of reset targets and last recorded vehicle and trailer poses, with their bool flags,
 * before the shared pose, condition and trash values. Because the values carry no names, Write and
 * the two-argument Read must list fields in identical order. A stream written in the V15 layout
 * would be misread here, since every field after the bucket lands in a different member. The
 * parameterless Read creates the object and delegates.
 */
using UnityEngine;

public class ES2UserType_MarsTruckDataES2_V18 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		MarsTruckDataES2_V18 instance = (MarsTruckDataES2_V18)obj;
		writer.Write(instance.oxygenUpgrade);
		writer.Write(instance.powerUpgrade);
		writer.Write(instance.oxygenStoreValue);
		writer.Write(instance.state);
		writer.Write(instance.marsTruckBucket);
		// This reset and last-pose block has the same content and order as the opening of the
		// LightVehicleDataES2_V18 layout.
		writer.Write(instance.VehicleLocationToSetAfterReset);
		writer.Write(instance.VehicleRotationToSetAfterReset);
		writer.Write(instance.TrailerLocationToSetAfterReset);
		writer.Write(instance.TrailerRotationToSetAfterReset);
		writer.Write(instance.CanResetVehicle);
		writer.Write(instance.CanResetTrailer);
		writer.Write(instance.LastVehicleLocation);
		writer.Write(instance.LastVehicleRotation);
		writer.Write(instance.LastTrailerLocation);
		writer.Write(instance.LastTrailerRotation);
		writer.Write(instance.IsLastVehicleLocationAndRotationSet);
		writer.Write(instance.IsLastTrailerLocationAndRotationSet);
		writer.Write(instance.position);
		writer.Write(instance.rotation);
		writer.Write(instance.driving);
		writer.Write(instance.lightsTurnedOn);
		writer.Write(instance.batteryLevel);
		writer.Write(instance.dirtValue);
		writer.Write(instance.smogValue);
		writer.Write(instance.iceValue);
		writer.Write(instance.hp);
		writer.Write(instance.repairHp);
		writer.Write(instance.isDestroyed);
		writer.Write(instance.trashPositions);
		writer.Write(instance.trashRotations);
		writer.Write(instance.isBoardInstalled);
		writer.Write(instance.isBoardBroken);
		writer.Write(instance.attachedToAnotherVehicleId);
		writer.Write(instance.id);
		writer.Write(instance.isUnlocked);
	}
	
	public override System.Object Read(ES2Reader reader)
	{
		MarsTruckDataES2_V18 instance = new MarsTruckDataES2_V18();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		MarsTruckDataES2_V18 instance = (MarsTruckDataES2_V18)c;
		instance.oxygenUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		instance.powerUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		instance.oxygenStoreValue = reader.Read<float>();
		instance.state = reader.Read<int>();
		// The bucket is still read as RoverBucketES2_V15 in this layout, so any change to how that
		// type is serialized also changes this record.
		instance.marsTruckBucket = reader.Read<RoverBucketES2_V15>();
		instance.VehicleLocationToSetAfterReset = reader.Read<Vector3>();
		instance.VehicleRotationToSetAfterReset = reader.Read<Quaternion>();
		instance.TrailerLocationToSetAfterReset = reader.Read<Vector3>();
		instance.TrailerRotationToSetAfterReset = reader.Read<Quaternion>();
		// Keeping the two flags between the reset poses and the last poses matters: a bool read
		// where a Vector3 is expected would shift every later value.
		instance.CanResetVehicle = reader.Read<bool>();
		instance.CanResetTrailer = reader.Read<bool>();
		instance.LastVehicleLocation = reader.Read<Vector3>();
		instance.LastVehicleRotation = reader.Read<Quaternion>();
		instance.LastTrailerLocation = reader.Read<Vector3>();
		instance.LastTrailerRotation = reader.Read<Quaternion>();
		instance.IsLastVehicleLocationAndRotationSet = reader.Read<bool>();
		instance.IsLastTrailerLocationAndRotationSet = reader.Read<bool>();
		instance.position = reader.Read<Vector3>();
		instance.rotation = reader.Read<Quaternion>();
		instance.driving = reader.Read<bool>();
		instance.lightsTurnedOn = reader.Read<bool>();
		instance.batteryLevel = reader.Read<float>();
		instance.dirtValue = reader.Read<float>();
		instance.smogValue = reader.Read<float>();
		instance.iceValue = reader.Read<float>();
		instance.hp = reader.Read<float>();
		instance.repairHp = reader.Read<float>();
		instance.isDestroyed = reader.Read<bool>();
		// trashRotations is read as a Vector3 array, not as Quaternions like the single rotation
		// field.
		instance.trashPositions = reader.ReadArray<Vector3>();
		instance.trashRotations = reader.ReadArray<Vector3>();
		instance.isBoardInstalled = reader.Read<bool>();
		instance.isBoardBroken = reader.Read<bool>();
		instance.attachedToAnotherVehicleId = reader.Read<string>();
		instance.id = reader.Read<int>();
		instance.isUnlocked = reader.Read<bool>();
	}

	/// <summary>
	/// Passes MarsTruckDataES2_V18 to the ES2Type base constructor as the handled type.
	/// </summary>
	public ES2UserType_MarsTruckDataES2_V18() : base(typeof(MarsTruckDataES2_V18)){}
}
