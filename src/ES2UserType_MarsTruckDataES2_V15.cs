/*
 * Saves MarsTruckDataES2_V15 as a positional sequence. It begins with two DragBuilderStaticES2
 * upgrades, the oxygenStoreValue float, the state int and a RoverBucketES2_V15 bucket. After these
 * comes the shared vehicle block: pose, driving and lights flags, condition floats, trash arrays,
 * board flags, attachment id, id and unlock flag. Write and the two-argument Read walk that
 * sequence in the same order, and the one-argument Read only allocates an instance and delegates.
 */
using UnityEngine;

public class ES2UserType_MarsTruckDataES2_V15 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		MarsTruckDataES2_V15 instance = (MarsTruckDataES2_V15)obj;
		writer.Write(instance.oxygenUpgrade);
		writer.Write(instance.powerUpgrade);
		writer.Write(instance.oxygenStoreValue);
		writer.Write(instance.state);
		writer.Write(instance.marsTruckBucket);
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
		MarsTruckDataES2_V15 instance = new MarsTruckDataES2_V15();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		MarsTruckDataES2_V15 instance = (MarsTruckDataES2_V15)c;
		// Nested saved types such as DragBuilderStaticES2 and RoverBucketES2_V15 are read through
		// reader.Read<T>, so their own field layout also becomes part of this record's stream
		// layout.
		instance.oxygenUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		instance.powerUpgrade = reader.Read<Evlemex.OccupyMars.DragBuilder.DragBuilderStaticES2>();
		instance.oxygenStoreValue = reader.Read<float>();
		instance.state = reader.Read<int>();
		instance.marsTruckBucket = reader.Read<RoverBucketES2_V15>();
		instance.position = reader.Read<Vector3>();
		instance.rotation = reader.Read<Quaternion>();
		instance.driving = reader.Read<bool>();
		instance.lightsTurnedOn = reader.Read<bool>();
		// Six floats run in a fixed order from batteryLevel to repairHp. Because they share one
		// type, reordering them on one side would not fail; it would silently put each value into
		// the wrong field.
		instance.batteryLevel = reader.Read<float>();
		instance.dirtValue = reader.Read<float>();
		instance.smogValue = reader.Read<float>();
		instance.iceValue = reader.Read<float>();
		instance.hp = reader.Read<float>();
		instance.repairHp = reader.Read<float>();
		instance.isDestroyed = reader.Read<bool>();
		instance.trashPositions = reader.ReadArray<Vector3>();
		instance.trashRotations = reader.ReadArray<Vector3>();
		instance.isBoardInstalled = reader.Read<bool>();
		instance.isBoardBroken = reader.Read<bool>();
		instance.attachedToAnotherVehicleId = reader.Read<string>();
		instance.id = reader.Read<int>();
		instance.isUnlocked = reader.Read<bool>();
	}

	public ES2UserType_MarsTruckDataES2_V15() : base(typeof(MarsTruckDataES2_V15)){}
}
