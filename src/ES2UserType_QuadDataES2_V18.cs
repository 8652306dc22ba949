/*
 * Saves a QuadDataES2_V18 with Easy Save 2 as one fixed sequence of 32 values. It covers the two
 * DragBuilderStaticES2 upgrades and the reset and last-known vehicle and trailer poses with their
 * flags. It continues with the current pose, driving and light state, and floats for battery,
 * dirt, smog, ice, hp and repairHp. It ends with the destroyed flag, the trash arrays, the board
 * flags, the attached-vehicle string, id and isUnlocked. Read(reader, obj) consumes them in the
 * same order, so an added field must go at the same position in both methods.
 */
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;

public class ES2UserType_QuadDataES2_V18 : ES2Type {
    public ES2UserType_QuadDataES2_V18() : base(typeof(QuadDataES2_V18)) { }

    public override void Write(object obj, ES2Writer writer) {
        QuadDataES2_V18 data = (QuadDataES2_V18)obj;
        // Each upgrade is written by the DragBuilderStaticES2 handler, and its values sit before
        // the first Vector3, so a change to that handler's layout moves every later value.
        writer.Write<DragBuilderStaticES2>(data.rocketEngineUpgrade);
        writer.Write<DragBuilderStaticES2>(data.crateUpgrade);
        // Reset poses come first, as Vector3 then Quaternion pairs, vehicle before trailer; Read
        // expects the same interleaving.
        writer.Write<Vector3>(data.VehicleLocationToSetAfterReset);
        writer.Write<Quaternion>(data.VehicleRotationToSetAfterReset);
        writer.Write<Vector3>(data.TrailerLocationToSetAfterReset);
        writer.Write<Quaternion>(data.TrailerRotationToSetAfterReset);
        writer.Write<bool>(data.CanResetVehicle);
        writer.Write<bool>(data.CanResetTrailer);
        writer.Write<Vector3>(data.LastVehicleLocation);
        writer.Write<Quaternion>(data.LastVehicleRotation);
        writer.Write<Vector3>(data.LastTrailerLocation);
        writer.Write<Quaternion>(data.LastTrailerRotation);
        writer.Write<bool>(data.IsLastVehicleLocationAndRotationSet);
        writer.Write<bool>(data.IsLastTrailerLocationAndRotationSet);
        writer.Write<Vector3>(data.position);
        writer.Write<Quaternion>(data.rotation);
        writer.Write<bool>(data.driving);
        writer.Write<bool>(data.lightsTurnedOn);
        writer.Write<float>(data.batteryLevel);
        writer.Write<float>(data.dirtValue);
        writer.Write<float>(data.smogValue);
        writer.Write<float>(data.iceValue);
        writer.Write<float>(data.hp);
        writer.Write<float>(data.repairHp);
        writer.Write<bool>(data.isDestroyed);
        // trashPositions and trashRotations are Vector3 arrays, so the array overload writes them;
        // the rotations here are Vector3 values, not Quaternions.
        writer.Write<Vector3>(data.trashPositions);
        writer.Write<Vector3>(data.trashRotations);
        writer.Write<bool>(data.isBoardInstalled);
        writer.Write<bool>(data.isBoardBroken);
        writer.Write<string>(data.attachedToAnotherVehicleId);
        writer.Write<int>(data.id);
        writer.Write<bool>(data.isUnlocked);
    }

    public override object Read(ES2Reader reader) {
        QuadDataES2_V18 data = new QuadDataES2_V18();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        QuadDataES2_V18 data = (QuadDataES2_V18)obj;
        data.rocketEngineUpgrade = reader.Read<DragBuilderStaticES2>();
        data.crateUpgrade = reader.Read<DragBuilderStaticES2>();
        data.VehicleLocationToSetAfterReset = reader.Read<Vector3>();
        data.VehicleRotationToSetAfterReset = reader.Read<Quaternion>();
        data.TrailerLocationToSetAfterReset = reader.Read<Vector3>();
        data.TrailerRotationToSetAfterReset = reader.Read<Quaternion>();
        data.CanResetVehicle = reader.Read<bool>();
        data.CanResetTrailer = reader.Read<bool>();
        data.LastVehicleLocation = reader.Read<Vector3>();
        data.LastVehicleRotation = reader.Read<Quaternion>();
        data.LastTrailerLocation = reader.Read<Vector3>();
        data.LastTrailerRotation = reader.Read<Quaternion>();
        data.IsLastVehicleLocationAndRotationSet = reader.Read<bool>();
        data.IsLastTrailerLocationAndRotationSet = reader.Read<bool>();
        data.position = reader.Read<Vector3>();
        data.rotation = reader.Read<Quaternion>();
        data.driving = reader.Read<bool>();
        data.lightsTurnedOn = reader.Read<bool>();
        data.batteryLevel = reader.Read<float>();
        data.dirtValue = reader.Read<float>();
        data.smogValue = reader.Read<float>();
        data.iceValue = reader.Read<float>();
        data.hp = reader.Read<float>();
        data.repairHp = reader.Read<float>();
        data.isDestroyed = reader.Read<bool>();
        // ReadArray replaces both trash arrays with new ones built from the save.
        data.trashPositions = reader.ReadArray<Vector3>();
        data.trashRotations = reader.ReadArray<Vector3>();
        data.isBoardInstalled = reader.Read<bool>();
        data.isBoardBroken = reader.Read<bool>();
        data.attachedToAnotherVehicleId = reader.Read<string>();
        data.id = reader.Read<int>();
        data.isUnlocked = reader.Read<bool>();
    }
}
