using UnityEngine;

/// <summary>
/// Saves and loads RoverDataES2_V20 as forty fields in the same order as the RoverDataES2_V10
/// handler, except that carried rigidbodies are encoded as CarryRigidbodiesES2_V20. That change
/// alone makes the two byte layouts differ from that field onward, so data from one cannot be read
/// by the other. Read(reader) builds a blank instance and fills it through Read(reader, c). Nested
/// types such as CordsES2 and DragBuilderStaticES2 are encoded by their own ES2Type handlers, and
/// the two sequences here must stay identical.
/// </summary>
public class ES2UserType_RoverDataES2_V20 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		// The cast throws InvalidCastException if obj is any type other than RoverDataES2_V20.
		RoverDataES2_V20 data = (RoverDataES2_V20)obj;
		 writer.Write<CordsES2>(data.position);
		 writer.Write<Quaternion>(data.rotation);
		 writer.Write<bool>(data.driving);
		 writer.Write<bool>(data.doorsOpen);
		 writer.Write<float>(data.CrainOpenValue);
		 writer.Write<float>(data.CrainRotation);
		 writer.Write<float>(data.CrainHeight);
		 writer.Write<float>(data.CrainHeight2);
		 writer.Write<float>(data.GrabberOpenValue);
		 writer.Write<float>(data.EndHeight);
		 writer.Write<float>(data.EndRotation);
		 writer.Write<int>(data.endType);
		 // activeLights is an array, matching the ReadArray<bool> call in Read; the writer's
		 // generic argument names only the element type.
		 writer.Write<bool>(data.activeLights);
		 writer.Write<bool>(data.rearCameraActive);
		 writer.Write<bool>(data.craneCameraActive);
		 writer.Write<float>(data.dirtValue);
		 writer.Write<float>(data.hp);
		 writer.Write<float>(data.semiTrailerHp);
		 writer.Write<float>(data.repairHp);
		 writer.Write<bool>(data.isDestroyed);
		 // trashPositions and trashRotations are stored as separate arrays, and nothing here
		 // checks that their lengths agree.
		 writer.Write<CordsES2>(data.trashPositions);
		 writer.Write<Vector3>(data.trashRotations);
		 writer.Write<bool>(data.itemsIsPickup);
		 writer.Write<float>(data.oxygenStoreValue);
		 writer.Write<float>(data.powerStoreValue);
		 writer.Write<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>(data.oxygenUpgrade);
		 writer.Write<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>(data.powerUpgrade);
		 // This is the one field whose nested type differs from the RoverDataES2_V10 layout, so
		 // its handler decides the bytes from here on.
		 writer.Write<CarryRigidbodiesES2_V20>(data.carryRigidbodies);
		 writer.Write<Vector3>(data.RoverLocationToSetAfterReset);
		 writer.Write<Quaternion>(data.RoverRotationToSetAfterReset);
		 writer.Write<Vector3>(data.TrailerLocationToSetAfterReset);
		 writer.Write<Quaternion>(data.TrailerRotationToSetAfterReset);
		 writer.Write<bool>(data.CanResetRover);
		 writer.Write<bool>(data.CanResetTrailer);
		 writer.Write<Vector3>(data.LastRoverLocation);
		 writer.Write<Quaternion>(data.LastRoverRotation);
		 writer.Write<Vector3>(data.LastTrailerLocation);
		 writer.Write<Quaternion>(data.LastTrailerRotation);
		 writer.Write<bool>(data.IsLastRoverLocationAndRotationSet);
		 writer.Write<bool>(data.IsLastTrailerLocationAndRotationSet);
	}

	public override object Read(ES2Reader reader)
	{
		RoverDataES2_V20 data = new RoverDataES2_V20();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RoverDataES2_V20 data = (RoverDataES2_V20)c;
		 data.position = reader.Read<CordsES2>();
		 data.rotation = reader.Read<Quaternion>();
		 data.driving = reader.Read<bool>();
		 data.doorsOpen = reader.Read<bool>();
		 data.CrainOpenValue = reader.Read<float>();
		 data.CrainRotation = reader.Read<float>();
		 data.CrainHeight = reader.Read<float>();
		 data.CrainHeight2 = reader.Read<float>();
		 data.GrabberOpenValue = reader.Read<float>();
		 data.EndHeight = reader.Read<float>();
		 data.EndRotation = reader.Read<float>();
		 data.endType = reader.Read<int>();
		 data.activeLights = reader.ReadArray<bool>();
		 data.rearCameraActive = reader.Read<bool>();
		 data.craneCameraActive = reader.Read<bool>();
		 data.dirtValue = reader.Read<float>();
		 data.hp = reader.Read<float>();
		 data.semiTrailerHp = reader.Read<float>();
		 data.repairHp = reader.Read<float>();
		 data.isDestroyed = reader.Read<bool>();
		 data.trashPositions = reader.ReadArray<CordsES2>();
		 data.trashRotations = reader.ReadArray<Vector3>();
		 // itemsIsPickup is a list, so ReadList is needed to match what Write stored for it.
		 data.itemsIsPickup = reader.ReadList<bool>();
		 data.oxygenStoreValue = reader.Read<float>();
		 data.powerStoreValue = reader.Read<float>();
		 data.oxygenUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		 data.powerUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		 // Must name CarryRigidbodiesES2_V20, the same type used in Write, or the remaining fields
		 // would be read from the wrong position.
		 data.carryRigidbodies = reader.Read<CarryRigidbodiesES2_V20>();
		 data.RoverLocationToSetAfterReset = reader.Read<Vector3>();
		 data.RoverRotationToSetAfterReset = reader.Read<Quaternion>();
		 data.TrailerLocationToSetAfterReset = reader.Read<Vector3>();
		 data.TrailerRotationToSetAfterReset = reader.Read<Quaternion>();
		 data.CanResetRover = reader.Read<bool>();
		 data.CanResetTrailer = reader.Read<bool>();
		 data.LastRoverLocation = reader.Read<Vector3>();
		 data.LastRoverRotation = reader.Read<Quaternion>();
		 data.LastTrailerLocation = reader.Read<Vector3>();
		 data.LastTrailerRotation = reader.Read<Quaternion>();
		 data.IsLastRoverLocationAndRotationSet = reader.Read<bool>();
		 data.IsLastTrailerLocationAndRotationSet = reader.Read<bool>();
	}

	/// <summary>
	/// Binds this handler to RoverDataES2_V20 through the base constructor.
	/// </summary>
	public ES2UserType_RoverDataES2_V20() : base(typeof(RoverDataES2_V20))
	{
	}
}
