using UnityEngine;

/// <summary>
/// Saves and loads RoverDataES2_V40 as forty-six fields: two leading flags, sonarRadarEnabled and
/// lockDiffEnabled, then the four rover and trailer coordinate and rotation arrays, then the same
/// forty fields as the RoverDataES2_V20 handler. The layout after the two flags matches the
/// RoverDataES2_V32 handler, so a stream from either handler is not readable by the other.
/// Read(reader) creates a blank instance and fills it through Read(reader, c). Nested types are
/// encoded by their own ES2Type handlers, and Write and Read must list the fields identically.
/// </summary>
public class ES2UserType_RoverDataES2_V40 : ES2Type
{

	public override void Write(object obj, ES2Writer writer)
	{
		// The cast throws InvalidCastException if obj is not a RoverDataES2_V40.
		RoverDataES2_V40 data = (RoverDataES2_V40)obj;
		 // The two flags come first in the stream, so Read must take them before any of the
		 // arrays.
		 writer.Write<bool>(data.sonarRadarEnabled);
		 writer.Write<bool>(data.lockDiffEnabled);
		 // These four fields are arrays, read back with ReadArray. Write names only their element
		 // types.
		 writer.Write<Vector3>(data.RoverCords);
		 writer.Write<Vector3>(data.TrailerCords);
		 writer.Write<Quaternion>(data.RoverRotation);
		 writer.Write<Quaternion>(data.TrailerRotation);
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
		 writer.Write<bool>(data.activeLights);
		 writer.Write<bool>(data.rearCameraActive);
		 writer.Write<bool>(data.craneCameraActive);
		 writer.Write<float>(data.dirtValue);
		 writer.Write<float>(data.hp);
		 writer.Write<float>(data.semiTrailerHp);
		 writer.Write<float>(data.repairHp);
		 writer.Write<bool>(data.isDestroyed);
		 writer.Write<CordsES2>(data.trashPositions);
		 writer.Write<Vector3>(data.trashRotations);
		 // itemsIsPickup is a list and is read back with ReadList.
		 writer.Write<bool>(data.itemsIsPickup);
		 writer.Write<float>(data.oxygenStoreValue);
		 writer.Write<float>(data.powerStoreValue);
		 writer.Write<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>(data.oxygenUpgrade);
		 writer.Write<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>(data.powerUpgrade);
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
		RoverDataES2_V40 data = new RoverDataES2_V40();
		Read(reader, data);
		return data;
	}

	public override void Read(ES2Reader reader, object c)
	{
		RoverDataES2_V40 data = (RoverDataES2_V40)c;
		 // Reading the two flags first keeps every later field aligned. Without them, RoverCords
		 // would start two bytes-worth of fields early and every value after it would be wrong.
		 data.sonarRadarEnabled = reader.Read<bool>();
		 data.lockDiffEnabled = reader.Read<bool>();
		 // RoverCords, TrailerCords, RoverRotation and TrailerRotation are read as arrays in the
		 // order Write stored them, and their lengths are not compared.
		 data.RoverCords = reader.ReadArray<Vector3>();
		 data.TrailerCords = reader.ReadArray<Vector3>();
		 data.RoverRotation = reader.ReadArray<Quaternion>();
		 data.TrailerRotation = reader.ReadArray<Quaternion>();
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
		 // activeLights is a bool array, matching the array Write stored.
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
		 data.itemsIsPickup = reader.ReadList<bool>();
		 data.oxygenStoreValue = reader.Read<float>();
		 data.powerStoreValue = reader.Read<float>();
		 data.oxygenUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		 data.powerUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		 // CarryRigidbodiesES2_V20 must match the type used in Write so that the reset poses and
		 // flags that follow are read from the right position.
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
	/// Binds this handler to RoverDataES2_V40 through the base constructor, so it is used whenever
	/// such an object is saved or loaded.
	/// </summary>
	public ES2UserType_RoverDataES2_V40() : base(typeof(RoverDataES2_V40))
	{
	}
}
