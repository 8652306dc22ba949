/*
 * Serializes LightVehicleDataES2_V18 as thirty values written without names, so Read must consume
 * them in exactly the order Write emits them. The sequence starts with the reset targets and last
 * recorded poses for vehicle and trailer, with their bool flags. It continues with the vehicle's
 * own pose, driving and lights flags and condition floats, and ends with the trash arrays, board
 * flags, attachedToAnotherVehicleId, id and isUnlocked. From the reset block to the end, it
 * matches the tail of the MarsTruckDataES2_V18 layout, without that type's leading truck fields.
 */
using UnityEngine;

public class ES2UserType_LightVehicleDataES2_V18 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		LightVehicleDataES2_V18 instance = (LightVehicleDataES2_V18)obj;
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
	
	/// <summary>
	/// Creates an empty instance and lets the two-argument overload fill it, so only one read order
	/// has to stay in step with Write.
	/// </summary>
	public override System.Object Read(ES2Reader reader)
	{
		LightVehicleDataES2_V18 instance = new LightVehicleDataES2_V18();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		LightVehicleDataES2_V18 instance = (LightVehicleDataES2_V18)c;
		// Each Vector3 location is followed by its Quaternion rotation. Swapping a Read<Vector3>
		// with a Read<Quaternion> would misread the stream from that point on.
		instance.VehicleLocationToSetAfterReset = reader.Read<Vector3>();
		instance.VehicleRotationToSetAfterReset = reader.Read<Quaternion>();
		instance.TrailerLocationToSetAfterReset = reader.Read<Vector3>();
		instance.TrailerRotationToSetAfterReset = reader.Read<Quaternion>();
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
		// Both trash arrays are read as Vector3 arrays, so trashRotations holds three components
		// per entry, unlike the single rotation, which is a Quaternion.
		instance.trashPositions = reader.ReadArray<Vector3>();
		instance.trashRotations = reader.ReadArray<Vector3>();
		instance.isBoardInstalled = reader.Read<bool>();
		instance.isBoardBroken = reader.Read<bool>();
		instance.attachedToAnotherVehicleId = reader.Read<string>();
		instance.id = reader.Read<int>();
		instance.isUnlocked = reader.Read<bool>();
	}

	/// <summary>
	/// Passes LightVehicleDataES2_V18 to the ES2Type base constructor as the type this class
	/// handles.
	/// </summary>
	public ES2UserType_LightVehicleDataES2_V18() : base(typeof(LightVehicleDataES2_V18)){}
}
