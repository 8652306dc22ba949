/*
 * Converts twelve save-data classes to and from an ES2Writer/ES2Reader stream, with one ES2Type
 * subclass per class. Every subclass has the same shape. Write casts the object and writes its
 * fields one at a time in a fixed order. Read(reader) builds a fresh instance and passes it to
 * Read(reader, object), which reads the same fields back in the same order. Collections go out
 * through Write<T> and come back through ReadArray<T> or ReadList<T>, while single values use
 * Read<T>. Each constructor hands the handled type to the base class, and the read order alone
 * decides which value lands in which field.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Stores vehicle and trailer placement as four collections: vehicle and trailer positions as
/// Vector3, then vehicle and trailer rotations as Quaternion.
/// </summary>
public class ES2UserType_AdditionalLightVehicleDataES2 : ES2Type
{
	/// <summary>
	/// The order here is VehicleCords, TrailerCords, VehicleRotation, TrailerRotation. The
	/// two-argument Read below must consume them in exactly this order. Adding a field here without
	/// adding it in the same slot there moves every later value onto the wrong field.
	/// </summary>
	public override void Write(object obj, ES2Writer writer)
	{
		AdditionalLightVehicleDataES2 additionalLightVehicleDataES = (AdditionalLightVehicleDataES2)obj;
		writer.Write<Vector3>(additionalLightVehicleDataES.VehicleCords);
		writer.Write<Vector3>(additionalLightVehicleDataES.TrailerCords);
		writer.Write<Quaternion>(additionalLightVehicleDataES.VehicleRotation);
		writer.Write<Quaternion>(additionalLightVehicleDataES.TrailerRotation);
	}

	/// <summary>
	/// Used when no existing object is supplied. It creates an empty instance and fills it through
	/// the two-argument overload, so the field order is defined in one place only.
	/// </summary>
	public override object Read(ES2Reader reader)
	{
		AdditionalLightVehicleDataES2 additionalLightVehicleDataES = new AdditionalLightVehicleDataES2();
		Read(reader, additionalLightVehicleDataES);
		return additionalLightVehicleDataES;
	}

	/// <summary>
	/// Each ReadArray call consumes one whole collection before the next one starts. For example,
	/// if VehicleCords was written with three positions, the first call returns a three-element
	/// array, and TrailerCords is read only after it. The cast throws if c is not an
	/// AdditionalLightVehicleDataES2.
	/// </summary>
	public override void Read(ES2Reader reader, object c)
	{
		AdditionalLightVehicleDataES2 additionalLightVehicleDataES = (AdditionalLightVehicleDataES2)c;
		additionalLightVehicleDataES.VehicleCords = reader.ReadArray<Vector3>();
		additionalLightVehicleDataES.TrailerCords = reader.ReadArray<Vector3>();
		additionalLightVehicleDataES.VehicleRotation = reader.ReadArray<Quaternion>();
		additionalLightVehicleDataES.TrailerRotation = reader.ReadArray<Quaternion>();
	}

	/// <summary>
	/// The base constructor receives the type this serializer handles.
	/// </summary>
	public ES2UserType_AdditionalLightVehicleDataES2()
		: base(typeof(AdditionalLightVehicleDataES2))
	{
	}
}

/// <summary>
/// Handles a plant container: a collection of PlantES2_V2 entries, then three float growth values
/// and an int soil value.
/// </summary>
public class ES2UserType_BasePlantsContainerES2_V2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		BasePlantsContainerES2_V2 basePlantsContainerES_V = (BasePlantsContainerES2_V2)obj;
		// plants is written first as a collection. The four scalars after it are read correctly
		// only once that whole collection has been consumed.
		writer.Write<PlantES2_V2>(basePlantsContainerES_V.plants);
		writer.Write<float>(basePlantsContainerES_V.water);
		writer.Write<float>(basePlantsContainerES_V.nitrogen);
		writer.Write<float>(basePlantsContainerES_V.lightParam);
		writer.Write<int>(basePlantsContainerES_V.soil);
	}

	public override object Read(ES2Reader reader)
	{
		BasePlantsContainerES2_V2 basePlantsContainerES_V = new BasePlantsContainerES2_V2();
		Read(reader, basePlantsContainerES_V);
		return basePlantsContainerES_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		BasePlantsContainerES2_V2 basePlantsContainerES_V = (BasePlantsContainerES2_V2)c;
		// Reads back in the written order: the plant collection, then water, nitrogen and
		// lightParam as floats, and soil as an int. Reading any slot as a different type from the
		// one written would misread that value and every value after it.
		basePlantsContainerES_V.plants = reader.ReadArray<PlantES2_V2>();
		basePlantsContainerES_V.water = reader.Read<float>();
		basePlantsContainerES_V.nitrogen = reader.Read<float>();
		basePlantsContainerES_V.lightParam = reader.Read<float>();
		basePlantsContainerES_V.soil = reader.Read<int>();
	}

	public ES2UserType_BasePlantsContainerES2_V2()
		: base(typeof(BasePlantsContainerES2_V2))
	{
	}
}

/// <summary>
/// Three single values: lastPanel, savedText and savedImageID.
/// </summary>
public class ES2UserType_BoardES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		BoardES2 boardES = (BoardES2)obj;
		writer.Write<int>(boardES.lastPanel);
		// The string sits between two ints, so the reader must take it with Read<string> in
		// exactly this slot before savedImageID can be read.
		writer.Write<string>(boardES.savedText);
		writer.Write<int>(boardES.savedImageID);
	}

	public override object Read(ES2Reader reader)
	{
		BoardES2 boardES = new BoardES2();
		Read(reader, boardES);
		return boardES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		// Mirrors Write one-to-one: int, string, int.
		BoardES2 boardES = (BoardES2)c;
		boardES.lastPanel = reader.Read<int>();
		boardES.savedText = reader.Read<string>();
		boardES.savedImageID = reader.Read<int>();
	}

	public ES2UserType_BoardES2()
		: base(typeof(BoardES2))
	{
	}
}

/// <summary>
/// Fifteen fields describing a placed building: an id, the prefab name, transform parts, condition
/// levels, a colour, four device ids and a container id collection.
/// </summary>
public class ES2UserType_BuildingDataES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		BuildingDataES2 buildingDataES = (BuildingDataES2)obj;
		writer.Write<int>(buildingDataES.dataID);
		writer.Write<string>(buildingDataES.prefabName);
		// position uses CordsES2 rather than Vector3, so the matching read below uses
		// Read<CordsES2> in the same slot.
		writer.Write<CordsES2>(buildingDataES.position);
		writer.Write<Vector3>(buildingDataES.euler);
		writer.Write<Vector3>(buildingDataES.lossyScale);
		writer.Write<float>(buildingDataES.hp);
		writer.Write<float>(buildingDataES.smogLevel);
		writer.Write<float>(buildingDataES.iceLevel);
		writer.Write<float>(buildingDataES.dirtLevel);
		writer.Write<Color>(buildingDataES.buildingColor);
		writer.Write<int>(buildingDataES.powerDeviceId);
		writer.Write<int>(buildingDataES.oxygenDeviceId);
		writer.Write<int>(buildingDataES.methaneDeviceId);
		writer.Write<int>(buildingDataES.waterDeviceId);
		// containerDataId is the only collection in this record and comes last. Read brings it
		// back with ReadArray<int>, while the four device ids before it are single ints.
		writer.Write<int>(buildingDataES.containerDataId);
	}

	public override object Read(ES2Reader reader)
	{
		BuildingDataES2 buildingDataES = new BuildingDataES2();
		Read(reader, buildingDataES);
		return buildingDataES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		BuildingDataES2 buildingDataES = (BuildingDataES2)c;
		// Values come back in the same fifteen-step order. For example, hp is the sixth value in
		// the stream, after dataID, prefabName, position, euler and lossyScale.
		buildingDataES.dataID = reader.Read<int>();
		buildingDataES.prefabName = reader.Read<string>();
		buildingDataES.position = reader.Read<CordsES2>();
		buildingDataES.euler = reader.Read<Vector3>();
		buildingDataES.lossyScale = reader.Read<Vector3>();
		buildingDataES.hp = reader.Read<float>();
		buildingDataES.smogLevel = reader.Read<float>();
		buildingDataES.iceLevel = reader.Read<float>();
		buildingDataES.dirtLevel = reader.Read<float>();
		buildingDataES.buildingColor = reader.Read<Color>();
		buildingDataES.powerDeviceId = reader.Read<int>();
		buildingDataES.oxygenDeviceId = reader.Read<int>();
		buildingDataES.methaneDeviceId = reader.Read<int>();
		buildingDataES.waterDeviceId = reader.Read<int>();
		buildingDataES.containerDataId = reader.ReadArray<int>();
	}

	public ES2UserType_BuildingDataES2()
		: base(typeof(BuildingDataES2))
	{
	}
}

/// <summary>
/// Same layout as ES2UserType_BuildingDataES2 with insideWhoID added in front. The stream therefore
/// holds sixteen values, and each value after the first sits one slot later than in that class.
/// </summary>
public class ES2UserType_BuildingDataInsideES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		BuildingDataInsideES2 buildingDataInsideES = (BuildingDataInsideES2)obj;
		// insideWhoID goes first, ahead of the fields shared with the plain building record.
		writer.Write<int>(buildingDataInsideES.insideWhoID);
		writer.Write<int>(buildingDataInsideES.dataID);
		writer.Write<string>(buildingDataInsideES.prefabName);
		writer.Write<CordsES2>(buildingDataInsideES.position);
		writer.Write<Vector3>(buildingDataInsideES.euler);
		writer.Write<Vector3>(buildingDataInsideES.lossyScale);
		writer.Write<float>(buildingDataInsideES.hp);
		writer.Write<float>(buildingDataInsideES.smogLevel);
		writer.Write<float>(buildingDataInsideES.iceLevel);
		writer.Write<float>(buildingDataInsideES.dirtLevel);
		writer.Write<Color>(buildingDataInsideES.buildingColor);
		writer.Write<int>(buildingDataInsideES.powerDeviceId);
		writer.Write<int>(buildingDataInsideES.oxygenDeviceId);
		writer.Write<int>(buildingDataInsideES.methaneDeviceId);
		writer.Write<int>(buildingDataInsideES.waterDeviceId);
		writer.Write<int>(buildingDataInsideES.containerDataId);
	}

	public override object Read(ES2Reader reader)
	{
		BuildingDataInsideES2 buildingDataInsideES = new BuildingDataInsideES2();
		Read(reader, buildingDataInsideES);
		return buildingDataInsideES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		BuildingDataInsideES2 buildingDataInsideES = (BuildingDataInsideES2)c;
		// insideWhoID must be read first. If it were skipped, dataID would receive its value and
		// every later field would shift by one.
		buildingDataInsideES.insideWhoID = reader.Read<int>();
		buildingDataInsideES.dataID = reader.Read<int>();
		buildingDataInsideES.prefabName = reader.Read<string>();
		buildingDataInsideES.position = reader.Read<CordsES2>();
		buildingDataInsideES.euler = reader.Read<Vector3>();
		buildingDataInsideES.lossyScale = reader.Read<Vector3>();
		buildingDataInsideES.hp = reader.Read<float>();
		buildingDataInsideES.smogLevel = reader.Read<float>();
		buildingDataInsideES.iceLevel = reader.Read<float>();
		buildingDataInsideES.dirtLevel = reader.Read<float>();
		buildingDataInsideES.buildingColor = reader.Read<Color>();
		buildingDataInsideES.powerDeviceId = reader.Read<int>();
		buildingDataInsideES.oxygenDeviceId = reader.Read<int>();
		buildingDataInsideES.methaneDeviceId = reader.Read<int>();
		buildingDataInsideES.waterDeviceId = reader.Read<int>();
		buildingDataInsideES.containerDataId = reader.ReadArray<int>();
	}

	public ES2UserType_BuildingDataInsideES2()
		: base(typeof(BuildingDataInsideES2))
	{
	}
}

/// <summary>
/// A building record preceded by two int collections and two FuseSaveES2 records. The fifteen
/// fields that follow use the same order as ES2UserType_BuildingDataES2.
/// </summary>
public class ES2UserType_BuildingDataSocketsES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		BuildingDataSocketsES2 buildingDataSocketsES = (BuildingDataSocketsES2)obj;
		// attachedSockets and indexOfSocket are written as collections and read back with
		// ReadArray<int>, before any single value.
		writer.Write<int>(buildingDataSocketsES.attachedSockets);
		writer.Write<int>(buildingDataSocketsES.indexOfSocket);
		// The internal fuse box comes before the external one. Swapping them here without swapping
		// the reads would load each box's data into the other field.
		writer.Write<Evlemex.OccupyMars.FuseManagement.FuseSaveES2>(buildingDataSocketsES.internalFuseBox);
		writer.Write<Evlemex.OccupyMars.FuseManagement.FuseSaveES2>(buildingDataSocketsES.externalFuseBox);
		writer.Write<int>(buildingDataSocketsES.dataID);
		writer.Write<string>(buildingDataSocketsES.prefabName);
		writer.Write<CordsES2>(buildingDataSocketsES.position);
		writer.Write<Vector3>(buildingDataSocketsES.euler);
		writer.Write<Vector3>(buildingDataSocketsES.lossyScale);
		writer.Write<float>(buildingDataSocketsES.hp);
		writer.Write<float>(buildingDataSocketsES.smogLevel);
		writer.Write<float>(buildingDataSocketsES.iceLevel);
		writer.Write<float>(buildingDataSocketsES.dirtLevel);
		writer.Write<Color>(buildingDataSocketsES.buildingColor);
		writer.Write<int>(buildingDataSocketsES.powerDeviceId);
		writer.Write<int>(buildingDataSocketsES.oxygenDeviceId);
		writer.Write<int>(buildingDataSocketsES.methaneDeviceId);
		writer.Write<int>(buildingDataSocketsES.waterDeviceId);
		writer.Write<int>(buildingDataSocketsES.containerDataId);
	}

	public override object Read(ES2Reader reader)
	{
		BuildingDataSocketsES2 buildingDataSocketsES = new BuildingDataSocketsES2();
		Read(reader, buildingDataSocketsES);
		return buildingDataSocketsES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		BuildingDataSocketsES2 buildingDataSocketsES = (BuildingDataSocketsES2)c;
		// The two collections come first, then the two fuse-box records, then the shared building
		// fields, matching Write exactly.
		buildingDataSocketsES.attachedSockets = reader.ReadArray<int>();
		buildingDataSocketsES.indexOfSocket = reader.ReadArray<int>();
		buildingDataSocketsES.internalFuseBox = reader.Read<Evlemex.OccupyMars.FuseManagement.FuseSaveES2>();
		buildingDataSocketsES.externalFuseBox = reader.Read<Evlemex.OccupyMars.FuseManagement.FuseSaveES2>();
		buildingDataSocketsES.dataID = reader.Read<int>();
		buildingDataSocketsES.prefabName = reader.Read<string>();
		buildingDataSocketsES.position = reader.Read<CordsES2>();
		buildingDataSocketsES.euler = reader.Read<Vector3>();
		buildingDataSocketsES.lossyScale = reader.Read<Vector3>();
		buildingDataSocketsES.hp = reader.Read<float>();
		buildingDataSocketsES.smogLevel = reader.Read<float>();
		buildingDataSocketsES.iceLevel = reader.Read<float>();
		buildingDataSocketsES.dirtLevel = reader.Read<float>();
		buildingDataSocketsES.buildingColor = reader.Read<Color>();
		buildingDataSocketsES.powerDeviceId = reader.Read<int>();
		buildingDataSocketsES.oxygenDeviceId = reader.Read<int>();
		buildingDataSocketsES.methaneDeviceId = reader.Read<int>();
		buildingDataSocketsES.waterDeviceId = reader.Read<int>();
		buildingDataSocketsES.containerDataId = reader.ReadArray<int>();
	}

	public ES2UserType_BuildingDataSocketsES2()
		: base(typeof(BuildingDataSocketsES2))
	{
	}
}


/// <summary>
/// Wraps a single collection of BuildingRoomES2 records. ES2UserType_BuildingRoomES2 below handles
/// that element type.
/// </summary>
public class ES2UserType_BuildingHolderES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2 buildingHolderES = (global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2)obj;
		// The rooms collection is the only content, so an empty holder writes just an empty
		// collection.
		writer.Write<global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2>(buildingHolderES.rooms);
	}

	public override object Read(ES2Reader reader)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2 buildingHolderES = new global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2();
		Read(reader, buildingHolderES);
		return buildingHolderES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2 buildingHolderES = (global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2)c;
		// rooms comes back as an array built by ReadArray, not as the object that was written.
		buildingHolderES.rooms = reader.ReadArray<global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2>();
	}

	public ES2UserType_BuildingHolderES2()
		: base(typeof(global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingHolderES2))
	{
	}
}

/// <summary>
/// Four int collections of building and section ids, followed by pressure, a player-inside flag and
/// temperature.
/// </summary>
public class ES2UserType_BuildingRoomES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2 buildingRoomES = (global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2)obj;
		writer.Write<int>(buildingRoomES.buildingID);
		writer.Write<int>(buildingRoomES.piecePowerSectionID);
		writer.Write<int>(buildingRoomES.pieceWaterSectionID);
		writer.Write<int>(buildingRoomES.pieceOxygenSectionID);
		writer.Write<float>(buildingRoomES.pressure);
		// The bool sits between the two floats, so the three trailing values must be read as
		// float, bool, float in that order.
		writer.Write<bool>(buildingRoomES.isPlayerInside);
		writer.Write<float>(buildingRoomES.temperature);
	}

	public override object Read(ES2Reader reader)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2 buildingRoomES = new global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2();
		Read(reader, buildingRoomES);
		return buildingRoomES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2 buildingRoomES = (global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2)c;
		// Each of the four id collections is read as a whole array before the next one begins, so
		// their lengths can differ.
		buildingRoomES.buildingID = reader.ReadArray<int>();
		buildingRoomES.piecePowerSectionID = reader.ReadArray<int>();
		buildingRoomES.pieceWaterSectionID = reader.ReadArray<int>();
		buildingRoomES.pieceOxygenSectionID = reader.ReadArray<int>();
		buildingRoomES.pressure = reader.Read<float>();
		buildingRoomES.isPlayerInside = reader.Read<bool>();
		buildingRoomES.temperature = reader.Read<float>();
	}

	public ES2UserType_BuildingRoomES2()
		: base(typeof(global::Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomES2))
	{
	}
}

/// <summary>
/// A cable stored as its collection of points plus a single length value.
/// </summary>
public class ES2UserType_CableSystemES2_V1 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CableSystemES2_V1 cableSystemES_V = (CableSystemES2_V1)obj;
		writer.Write<Vector3>(cableSystemES_V.positions);
		writer.Write<float>(cableSystemES_V.length);
	}

	public override object Read(ES2Reader reader)
	{
		CableSystemES2_V1 cableSystemES_V = new CableSystemES2_V1();
		Read(reader, cableSystemES_V);
		return cableSystemES_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CableSystemES2_V1 cableSystemES_V = (CableSystemES2_V1)c;
		// For example, if five points were written, ReadArray returns a five-element array, and
		// length is read from the value right after the last point.
		cableSystemES_V.positions = reader.ReadArray<Vector3>();
		cableSystemES_V.length = reader.Read<float>();
	}

	public ES2UserType_CableSystemES2_V1()
		: base(typeof(CableSystemES2_V1))
	{
	}
}

/// <summary>
/// Three collections of carried items: pickups, pickup properties and drag builders, in that order.
/// </summary>
public class ES2UserType_CarryRigidbodiesES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CarryRigidbodiesES2 carryRigidbodiesES = (CarryRigidbodiesES2)obj;
		writer.Write<ItemPickupES2>(carryRigidbodiesES.rigidbodiesItemPickup);
		writer.Write<ItemPickupPropertyES2>(carryRigidbodiesES.rigidbodiesItemPickupProperty);
		writer.Write<global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2>(carryRigidbodiesES.rigidbodiesDragBuilder);
	}

	public override object Read(ES2Reader reader)
	{
		CarryRigidbodiesES2 carryRigidbodiesES = new CarryRigidbodiesES2();
		Read(reader, carryRigidbodiesES);
		return carryRigidbodiesES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CarryRigidbodiesES2 carryRigidbodiesES = (CarryRigidbodiesES2)c;
		// These fields are filled with ReadList, so they receive List<T> values rather than
		// arrays.
		carryRigidbodiesES.rigidbodiesItemPickup = reader.ReadList<ItemPickupES2>();
		carryRigidbodiesES.rigidbodiesItemPickupProperty = reader.ReadList<ItemPickupPropertyES2>();
		carryRigidbodiesES.rigidbodiesDragBuilder = reader.ReadList<global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2>();
	}

	public ES2UserType_CarryRigidbodiesES2()
		: base(typeof(CarryRigidbodiesES2))
	{
	}
}

/// <summary>
/// Same three-list layout as ES2UserType_CarryRigidbodiesES2, but with the ItemPickupES2_V28,
/// ItemPickupPropertyES2_V20 and DragBuilderES2_V20 element types.
/// </summary>
public class ES2UserType_CarryRigidbodiesES2_V20 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CarryRigidbodiesES2_V20 carryRigidbodiesES_V = (CarryRigidbodiesES2_V20)obj;
		// The element types here must match the ones in the ReadList calls below. Writing one
		// element type and reading another would misread the stream.
		writer.Write<ItemPickupES2_V28>(carryRigidbodiesES_V.rigidbodiesItemPickup);
		writer.Write<ItemPickupPropertyES2_V20>(carryRigidbodiesES_V.rigidbodiesItemPickupProperty);
		writer.Write<global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20>(carryRigidbodiesES_V.rigidbodiesDragBuilder);
	}

	public override object Read(ES2Reader reader)
	{
		CarryRigidbodiesES2_V20 carryRigidbodiesES_V = new CarryRigidbodiesES2_V20();
		Read(reader, carryRigidbodiesES_V);
		return carryRigidbodiesES_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CarryRigidbodiesES2_V20 carryRigidbodiesES_V = (CarryRigidbodiesES2_V20)c;
		// Lists are read in the written order: pickups, properties, drag builders.
		carryRigidbodiesES_V.rigidbodiesItemPickup = reader.ReadList<ItemPickupES2_V28>();
		carryRigidbodiesES_V.rigidbodiesItemPickupProperty = reader.ReadList<ItemPickupPropertyES2_V20>();
		carryRigidbodiesES_V.rigidbodiesDragBuilder = reader.ReadList<global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20>();
	}

	public ES2UserType_CarryRigidbodiesES2_V20()
		: base(typeof(CarryRigidbodiesES2_V20))
	{
	}
}

/// <summary>
/// The smallest record here: one bool, with no collection.
/// </summary>
public class ES2UserType_CaveComplexES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CaveComplexES2 caveComplexES = (CaveComplexES2)obj;
		writer.Write<bool>(caveComplexES.IsPlayerInside);
	}

	public override object Read(ES2Reader reader)
	{
		CaveComplexES2 caveComplexES = new CaveComplexES2();
		Read(reader, caveComplexES);
		return caveComplexES;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CaveComplexES2 caveComplexES = (CaveComplexES2)c;
		// A single Read<bool> consumes the whole record.
		caveComplexES.IsPlayerInside = reader.Read<bool>();
	}

	public ES2UserType_CaveComplexES2()
		: base(typeof(CaveComplexES2))
	{
	}
}
