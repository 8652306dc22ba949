/// <summary>
/// Adapters that let Easy Save 2 save and load the game's data records field by field, one ES2Type
/// subclass per record type. In each, Write casts the object and writes its fields in a fixed
/// sequence. Read(reader) creates a new instance and hands it to Read(reader, object), which reads
/// the same fields with the same types in the same sequence, so the write order is the stored
/// format. The constructor passes the record type to the base. Versioned records get separate
/// adapters with their own layouts, and some adapters read lists whose elements use other adapters
/// here.
/// </summary>
public class ES2UserType_MotocrossDataES2_V18 : ES2Type
{
    /// <summary>
    /// Writes thirty values with no field names or markers between them, so a value's place in the
    /// stream is the only thing that identifies it; adding, removing or moving a line here needs
    /// the same change in Read(ES2Reader, object) below, or existing saves stop lining up.
    /// </summary>
    public override void Write(object obj, ES2Writer writer)
    {
        // The cast throws InvalidCastException when obj is some other type, and a null obj ends in
        // a NullReferenceException, so callers must pass a real MotocrossDataES2_V18.
        MotocrossDataES2_V18 data = (MotocrossDataES2_V18)obj;
        // The reset targets come first: vehicle location and rotation, then trailer location and
        // rotation, each pair stored as a Vector3 followed by a Quaternion.
        writer.Write(data.VehicleLocationToSetAfterReset);
        writer.Write(data.VehicleRotationToSetAfterReset);
        writer.Write(data.TrailerLocationToSetAfterReset);
        writer.Write(data.TrailerRotationToSetAfterReset);
        // The two reset flags sit between the reset targets and the last-known transforms; Read
        // expects two booleans at exactly this point.
        writer.Write(data.CanResetVehicle);
        writer.Write(data.CanResetTrailer);
        // The last-known transforms repeat the Vector3-then-Quaternion pattern of the reset
        // targets and are followed by the two IsLast...Set booleans.
        writer.Write(data.LastVehicleLocation);
        writer.Write(data.LastVehicleRotation);
        writer.Write(data.LastTrailerLocation);
        writer.Write(data.LastTrailerRotation);
        writer.Write(data.IsLastVehicleLocationAndRotationSet);
        writer.Write(data.IsLastTrailerLocationAndRotationSet);
        // The current transform, two booleans and six float values follow; the floats are written
        // as System.Single, matching the Read<System.Single> calls in the same positions.
        writer.Write(data.position);
        writer.Write(data.rotation);
        writer.Write(data.driving);
        writer.Write(data.lightsTurnedOn);
        writer.Write(data.batteryLevel);
        writer.Write(data.dirtValue);
        writer.Write(data.smogValue);
        writer.Write(data.iceValue);
        writer.Write(data.hp);
        writer.Write(data.repairHp);
        writer.Write(data.isDestroyed);
        // Both trash arrays are written whole; Read takes both back as Vector3 arrays, so
        // trashRotations is stored as three-component vectors rather than quaternions.
        writer.Write(data.trashPositions);
        writer.Write(data.trashRotations);
        writer.Write(data.isBoardInstalled);
        writer.Write(data.isBoardBroken);
        // attachedToAnotherVehicleId is a string while id right after it is an Int32; each must
        // keep its own type on both sides, because the reader is told which type to expect at
        // every step.
        writer.Write(data.attachedToAnotherVehicleId);
        writer.Write(data.id);
        writer.Write(data.isUnlocked);
    }

    /// <summary>
    /// Allocating here and delegating to the two-argument Read keeps a single list of field reads;
    /// every field of the new object is then overwritten from the stream, replacing whatever the
    /// MotocrossDataES2_V18 constructor set.
    /// </summary>
    public override object Read(ES2Reader reader)
    {
        MotocrossDataES2_V18 data = new MotocrossDataES2_V18();
        Read(reader, data);
        return data;
    }

    /// <summary>
    /// Fills an existing instance, the same path the one-argument Read uses; c must be a
    /// MotocrossDataES2_V18 or the cast throws. The thirty reads mirror Write one for one.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        MotocrossDataES2_V18 data = (MotocrossDataES2_V18)c;
        // Each Read<T> consumes the next value as type T, so swapping two lines, such as the
        // Vector3 at this step and the Quaternion after it, makes this read and every later one
        // disagree with what Write produced.
        data.VehicleLocationToSetAfterReset = reader.Read<UnityEngine.Vector3>();
        data.VehicleRotationToSetAfterReset = reader.Read<UnityEngine.Quaternion>();
        data.TrailerLocationToSetAfterReset = reader.Read<UnityEngine.Vector3>();
        data.TrailerRotationToSetAfterReset = reader.Read<UnityEngine.Quaternion>();
        data.CanResetVehicle = reader.Read<System.Boolean>();
        data.CanResetTrailer = reader.Read<System.Boolean>();
        data.LastVehicleLocation = reader.Read<UnityEngine.Vector3>();
        data.LastVehicleRotation = reader.Read<UnityEngine.Quaternion>();
        data.LastTrailerLocation = reader.Read<UnityEngine.Vector3>();
        data.LastTrailerRotation = reader.Read<UnityEngine.Quaternion>();
        data.IsLastVehicleLocationAndRotationSet = reader.Read<System.Boolean>();
        data.IsLastTrailerLocationAndRotationSet = reader.Read<System.Boolean>();
        data.position = reader.Read<UnityEngine.Vector3>();
        data.rotation = reader.Read<UnityEngine.Quaternion>();
        data.driving = reader.Read<System.Boolean>();
        data.lightsTurnedOn = reader.Read<System.Boolean>();
        data.batteryLevel = reader.Read<System.Single>();
        data.dirtValue = reader.Read<System.Single>();
        data.smogValue = reader.Read<System.Single>();
        data.iceValue = reader.Read<System.Single>();
        data.hp = reader.Read<System.Single>();
        data.repairHp = reader.Read<System.Single>();
        data.isDestroyed = reader.Read<System.Boolean>();
        // ReadArray returns arrays whose lengths come from the saved data; nothing here checks
        // that trashPositions and trashRotations have the same length.
        data.trashPositions = reader.ReadArray<UnityEngine.Vector3>();
        data.trashRotations = reader.ReadArray<UnityEngine.Vector3>();
        data.isBoardInstalled = reader.Read<System.Boolean>();
        data.isBoardBroken = reader.Read<System.Boolean>();
        data.attachedToAnotherVehicleId = reader.Read<System.String>();
        data.id = reader.Read<System.Int32>();
        // isUnlocked is the last value of the record; a field added after it would have no
        // matching data in saves written by the current Write.
        data.isUnlocked = reader.Read<System.Boolean>();
    }

    // Constructor.
    public ES2UserType_MotocrossDataES2_V18() : base(typeof(MotocrossDataES2_V18))
    {
    }
}
/// <summary>
/// Serializes OlympusLoaderES2 as a Vector3 Position followed by the AllReadyLoaded boolean;
/// Read(reader, c) must keep that two-value order.
/// </summary>
public class ES2UserType_OlympusLoaderES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        // The cast rules match the other adapters: another type throws InvalidCastException and
        // null ends in a NullReferenceException.
        OlympusLoaderES2 data = (OlympusLoaderES2)obj;
        writer.Write(data.Position);
        writer.Write(data.AllReadyLoaded);
    }

    /// <summary>
    /// Creates a fresh OlympusLoaderES2 and fills it through the two-argument overload, so both
    /// read paths share one field order.
    /// </summary>
    public override object Read(ES2Reader reader)
    {
        OlympusLoaderES2 data = new OlympusLoaderES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        OlympusLoaderES2 data = (OlympusLoaderES2)c;
        data.Position = reader.Read<UnityEngine.Vector3>();
        data.AllReadyLoaded = reader.Read<System.Boolean>();
    }

    // Constructor.
    public ES2UserType_OlympusLoaderES2() : base(typeof(OlympusLoaderES2))
    {
    }
}
/// <summary>
/// Serializes OneQueueElementES2, the element type of the queueElementsData list in
/// Printer3DES2_V23, so every element of that list is stored in the layout written here.
/// </summary>
public class ES2UserType_OneQueueElementES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        OneQueueElementES2 data = (OneQueueElementES2)obj;
        // The lists are written whole; Read expects the ReqSmallItemES2 list first, then the Int32
        // list, then the boolean.
        writer.Write(data.reqSmallItems);
        writer.Write(data.resourcesReq);
        writer.Write(data.matuseUsed);
    }

    public override object Read(ES2Reader reader)
    {
        OneQueueElementES2 data = new OneQueueElementES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        OneQueueElementES2 data = (OneQueueElementES2)c;
        // Each element is read as ReqSmallItemES2, so the bytes of this list follow the saved
        // layout of that type; a change to that layout changes this record's format as well.
        data.reqSmallItems = reader.ReadList<ReqSmallItemES2>();
        data.resourcesReq = reader.ReadList<System.Int32>();
        data.matuseUsed = reader.Read<System.Boolean>();
    }

    // Constructor.
    public ES2UserType_OneQueueElementES2() : base(typeof(OneQueueElementES2))
    {
    }
}
/// <summary>
/// Serializes PendriveInfoHolders as a string, an Int32 and a float, in that order.
/// </summary>
public class ES2UserType_PendriveInfoHolders : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PendriveInfoHolders data = (PendriveInfoHolders)obj;
        writer.Write(data.PendriveCategory);
        writer.Write(data.PendrivesDecoded);
        writer.Write(data.PendrivesXP);
    }

    public override object Read(ES2Reader reader)
    {
        PendriveInfoHolders data = new PendriveInfoHolders();
        Read(reader, data);
        return data;
    }

    /// <summary>
    /// Reads PendriveCategory, PendrivesDecoded and PendrivesXP back with the same types Write
    /// used: String, Int32, Single.
    /// </summary>
    public override void Read(ES2Reader reader, object c)
    {
        PendriveInfoHolders data = (PendriveInfoHolders)c;
        data.PendriveCategory = reader.Read<System.String>();
        data.PendrivesDecoded = reader.Read<System.Int32>();
        data.PendrivesXP = reader.Read<System.Single>();
    }

    // Constructor.
    public ES2UserType_PendriveInfoHolders() : base(typeof(PendriveInfoHolders))
    {
    }
}
/// <summary>
/// Serializes PlantES2_V2 as nine values; regrowStatus comes first, ahead of prefabName, and Read
/// must keep that exact sequence.
/// </summary>
public class ES2UserType_PlantES2_V2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PlantES2_V2 data = (PlantES2_V2)obj;
        writer.Write(data.regrowStatus);
        writer.Write(data.prefabName);
        writer.Write(data.position);
        writer.Write(data.growStatus);
        writer.Write(data.grainBonus);
        writer.Write(data.speedBonus);
        writer.Write(data.seedsBonus);
        writer.Write(data.durability);
        writer.Write(data.fruitCount);
    }

    public override object Read(ES2Reader reader)
    {
        PlantES2_V2 data = new PlantES2_V2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlantES2_V2 data = (PlantES2_V2)c;
        data.regrowStatus = reader.Read<System.Single>();
        data.prefabName = reader.Read<System.String>();
        // position is an Int32 in this record, not a Vector3 as in the vehicle record, so both
        // sides must keep treating it as an integer.
        data.position = reader.Read<System.Int32>();
        data.growStatus = reader.Read<System.Single>();
        data.grainBonus = reader.Read<System.Single>();
        data.speedBonus = reader.Read<System.Single>();
        data.seedsBonus = reader.Read<System.Single>();
        data.durability = reader.Read<System.Single>();
        // Field names are not stored, so renaming a field is harmless to saves, but moving any of
        // the five floats between position and fruitCount changes which value lands where.
        data.fruitCount = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PlantES2_V2() : base(typeof(PlantES2_V2))
    {
    }
}
/// <summary>
/// Serializes PlayerAndSuitParamsES2 as eighteen values: ten floats, six booleans and two integers,
/// interleaved rather than grouped by type.
/// </summary>
public class ES2UserType_PlayerAndSuitParamsES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PlayerAndSuitParamsES2 data = (PlayerAndSuitParamsES2)obj;
        writer.Write(data.stamina);
        writer.Write(data.hunger);
        writer.Write(data.thirst);
        writer.Write(data.hp);
        writer.Write(data.isCrouch);
        writer.Write(data.suitEnergy);
        writer.Write(data.radiation);
        writer.Write(data.suitMaxEnergy);
        writer.Write(data.flashLightEnabled);
        // hotbarItemEq and playerState are the two Int32 values; Read takes them back with
        // Read<System.Int32> at the same steps.
        writer.Write(data.hotbarItemEq);
        writer.Write(data.playerState);
        writer.Write(data.oxygen);
        writer.Write(data.autoChangeBatteryUnlocked);
        writer.Write(data.maxOxygen);
        writer.Write(data.autoChangeOxygenUnlocked);
        writer.Write(data.autoChangeWaterUnlocked);
        writer.Write(data.thirstDeplationMultiplayer);
        writer.Write(data.nightVisionEnabled);
    }

    public override object Read(ES2Reader reader)
    {
        PlayerAndSuitParamsES2 data = new PlayerAndSuitParamsES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlayerAndSuitParamsES2 data = (PlayerAndSuitParamsES2)c;
        data.stamina = reader.Read<System.Single>();
        data.hunger = reader.Read<System.Single>();
        data.thirst = reader.Read<System.Single>();
        data.hp = reader.Read<System.Single>();
        data.isCrouch = reader.Read<System.Boolean>();
        data.suitEnergy = reader.Read<System.Single>();
        data.radiation = reader.Read<System.Single>();
        data.suitMaxEnergy = reader.Read<System.Single>();
        data.flashLightEnabled = reader.Read<System.Boolean>();
        // Because booleans, floats and integers alternate in this record, a moved line asks for
        // the wrong type at that step and every value after it is misread.
        data.hotbarItemEq = reader.Read<System.Int32>();
        data.playerState = reader.Read<System.Int32>();
        data.oxygen = reader.Read<System.Single>();
        data.autoChangeBatteryUnlocked = reader.Read<System.Boolean>();
        data.maxOxygen = reader.Read<System.Single>();
        data.autoChangeOxygenUnlocked = reader.Read<System.Boolean>();
        data.autoChangeWaterUnlocked = reader.Read<System.Boolean>();
        data.thirstDeplationMultiplayer = reader.Read<System.Single>();
        data.nightVisionEnabled = reader.Read<System.Boolean>();
    }

    // Constructor.
    public ES2UserType_PlayerAndSuitParamsES2() : base(typeof(PlayerAndSuitParamsES2))
    {
    }
}
/// <summary>
/// Serializes the V7 player profile as twelve values: five Int32 indices, then the name, avatar
/// sex, head index, suit color, hair color index, patch texture and suit.
/// </summary>
public class ES2UserType_PlayerProfileDataES2_V7 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        // PlayerProfileDataES2_V7 is nested inside PlayerProfile, so it is named with that prefix
        // at every use.
        PlayerProfile.PlayerProfileDataES2_V7 data = (PlayerProfile.PlayerProfileDataES2_V7)obj;
        writer.Write(data.playerEyeColorIndex);
        writer.Write(data.playerSkinColorIndex);
        writer.Write(data.playerAgeIndex);
        writer.Write(data.hairIndex);
        writer.Write(data.beardIndex);
        writer.Write(data.profileName);
        writer.Write(data.playerAvatarSex);
        writer.Write(data.headIndex);
        // playerSuitColor is a UnityEngine.Color and playerPatch a UnityEngine.Texture2D; Read
        // takes them back as those same types at the same steps.
        writer.Write(data.playerSuitColor);
        writer.Write(data.playerHairColorIndex);
        writer.Write(data.playerPatch);
        writer.Write(data.playerSuit);
    }

    public override object Read(ES2Reader reader)
    {
        PlayerProfile.PlayerProfileDataES2_V7 data = new PlayerProfile.PlayerProfileDataES2_V7();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlayerProfile.PlayerProfileDataES2_V7 data = (PlayerProfile.PlayerProfileDataES2_V7)c;
        data.playerEyeColorIndex = reader.Read<System.Int32>();
        data.playerSkinColorIndex = reader.Read<System.Int32>();
        data.playerAgeIndex = reader.Read<System.Int32>();
        data.hairIndex = reader.Read<System.Int32>();
        data.beardIndex = reader.Read<System.Int32>();
        data.profileName = reader.Read<System.String>();
        // The avatar sex is read with Read<PlayerProfile.PlayerAvatarSex>, matching the enum value
        // Write stored at this step.
        data.playerAvatarSex = reader.Read<PlayerProfile.PlayerAvatarSex>();
        data.headIndex = reader.Read<System.Int32>();
        data.playerSuitColor = reader.Read<UnityEngine.Color>();
        data.playerHairColorIndex = reader.Read<System.Int32>();
        data.playerPatch = reader.Read<UnityEngine.Texture2D>();
        data.playerSuit = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PlayerProfileDataES2_V7() : base(typeof(PlayerProfile.PlayerProfileDataES2_V7))
    {
    }
}
/// <summary>
/// The V8 layout is the V7 layout with one Int32, playerPhysiqueIndex, appended at the end; the
/// first twelve values are identical in type and order.
/// </summary>
public class ES2UserType_PlayerProfileDataES2_V8 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PlayerProfile.PlayerProfileDataES2_V8 data = (PlayerProfile.PlayerProfileDataES2_V8)obj;
        writer.Write(data.playerEyeColorIndex);
        writer.Write(data.playerSkinColorIndex);
        writer.Write(data.playerAgeIndex);
        writer.Write(data.hairIndex);
        writer.Write(data.beardIndex);
        writer.Write(data.profileName);
        writer.Write(data.playerAvatarSex);
        writer.Write(data.headIndex);
        writer.Write(data.playerSuitColor);
        writer.Write(data.playerHairColorIndex);
        writer.Write(data.playerPatch);
        writer.Write(data.playerSuit);
        // playerPhysiqueIndex is the only value V8 adds, and it comes last, after playerSuit.
        writer.Write(data.playerPhysiqueIndex);
    }

    public override object Read(ES2Reader reader)
    {
        PlayerProfile.PlayerProfileDataES2_V8 data = new PlayerProfile.PlayerProfileDataES2_V8();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlayerProfile.PlayerProfileDataES2_V8 data = (PlayerProfile.PlayerProfileDataES2_V8)c;
        data.playerEyeColorIndex = reader.Read<System.Int32>();
        data.playerSkinColorIndex = reader.Read<System.Int32>();
        data.playerAgeIndex = reader.Read<System.Int32>();
        data.hairIndex = reader.Read<System.Int32>();
        data.beardIndex = reader.Read<System.Int32>();
        data.profileName = reader.Read<System.String>();
        data.playerAvatarSex = reader.Read<PlayerProfile.PlayerAvatarSex>();
        data.headIndex = reader.Read<System.Int32>();
        data.playerSuitColor = reader.Read<UnityEngine.Color>();
        data.playerHairColorIndex = reader.Read<System.Int32>();
        data.playerPatch = reader.Read<UnityEngine.Texture2D>();
        data.playerSuit = reader.Read<System.Int32>();
        // Reading playerPhysiqueIndex last matches Write; the twelve reads before it are the same
        // as in the V7 adapter.
        data.playerPhysiqueIndex = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PlayerProfileDataES2_V8() : base(typeof(PlayerProfile.PlayerProfileDataES2_V8))
    {
    }
}
/// <summary>
/// V9 keeps V8's thirteen fields but in a new order, starting with profileName and moving the five
/// index fields after playerSuit, and appends a boolean, so V7 or V8 data cannot be read with this
/// adapter, nor V9 data with theirs.
/// </summary>
public class ES2UserType_PlayerProfilePlayerProfileDataES2_V9 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PlayerProfile.PlayerProfileDataES2_V9 data = (PlayerProfile.PlayerProfileDataES2_V9)obj;
        // profileName now leads the stream, where in V7 and V8 it was the sixth value.
        writer.Write(data.profileName);
        writer.Write(data.playerAvatarSex);
        writer.Write(data.headIndex);
        writer.Write(data.playerSuitColor);
        writer.Write(data.playerHairColorIndex);
        writer.Write(data.playerPatch);
        writer.Write(data.playerSuit);
        // hairIndex, beardIndex and the eye, skin and age indices follow playerSuit here; in V8
        // they opened the record.
        writer.Write(data.hairIndex);
        writer.Write(data.beardIndex);
        writer.Write(data.playerEyeColorIndex);
        writer.Write(data.playerSkinColorIndex);
        writer.Write(data.playerAgeIndex);
        writer.Write(data.playerPhysiqueIndex);
        // This trailing boolean is the only value V9 adds over V8.
        writer.Write(data.playerKickstarterActive);
    }

    public override object Read(ES2Reader reader)
    {
        PlayerProfile.PlayerProfileDataES2_V9 data = new PlayerProfile.PlayerProfileDataES2_V9();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlayerProfile.PlayerProfileDataES2_V9 data = (PlayerProfile.PlayerProfileDataES2_V9)c;
        // Mirrors the V9 Write order exactly; copying the read sequence from the V8 adapter would
        // misread this record from its first value.
        data.profileName = reader.Read<System.String>();
        data.playerAvatarSex = reader.Read<PlayerProfile.PlayerAvatarSex>();
        data.headIndex = reader.Read<System.Int32>();
        data.playerSuitColor = reader.Read<UnityEngine.Color>();
        data.playerHairColorIndex = reader.Read<System.Int32>();
        data.playerPatch = reader.Read<UnityEngine.Texture2D>();
        data.playerSuit = reader.Read<System.Int32>();
        data.hairIndex = reader.Read<System.Int32>();
        data.beardIndex = reader.Read<System.Int32>();
        data.playerEyeColorIndex = reader.Read<System.Int32>();
        data.playerSkinColorIndex = reader.Read<System.Int32>();
        data.playerAgeIndex = reader.Read<System.Int32>();
        data.playerPhysiqueIndex = reader.Read<System.Int32>();
        data.playerKickstarterActive = reader.Read<System.Boolean>();
    }

    // Constructor.
    public ES2UserType_PlayerProfilePlayerProfileDataES2_V9() : base(typeof(PlayerProfile.PlayerProfileDataES2_V9))
    {
    }
}
/// <summary>
/// Serializes PlaylistContainerES2 as the list of clip names followed by the playlist name.
/// </summary>
public class ES2UserType_PlaylistContainerES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PlaylistContainerES2 data = (PlaylistContainerES2)obj;
        writer.Write(data.clipNames);
        writer.Write(data.playlistName);
    }

    public override object Read(ES2Reader reader)
    {
        PlaylistContainerES2 data = new PlaylistContainerES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PlaylistContainerES2 data = (PlaylistContainerES2)c;
        // clipNames is read as a List<string> and must precede playlistName, as it does in Write.
        data.clipNames = reader.ReadList<System.String>();
        data.playlistName = reader.Read<System.String>();
    }

    // Constructor.
    public ES2UserType_PlaylistContainerES2() : base(typeof(PlaylistContainerES2))
    {
    }
}
/// <summary>
/// Serializes PowerContainerES2 as three floats, maxPower, currPower and valuePowerOut, followed by
/// the powerDistribution float array.
/// </summary>
public class ES2UserType_PowerContainerES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PowerContainerES2 data = (PowerContainerES2)obj;
        writer.Write(data.maxPower);
        writer.Write(data.currPower);
        writer.Write(data.valuePowerOut);
        writer.Write(data.powerDistribution);
    }

    public override object Read(ES2Reader reader)
    {
        PowerContainerES2 data = new PowerContainerES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PowerContainerES2 data = (PowerContainerES2)c;
        data.maxPower = reader.Read<System.Single>();
        data.currPower = reader.Read<System.Single>();
        data.valuePowerOut = reader.Read<System.Single>();
        // ReadArray returns a float array of whatever length was saved; this adapter fixes no size
        // for powerDistribution.
        data.powerDistribution = reader.ReadArray<System.Single>();
    }

    // Constructor.
    public ES2UserType_PowerContainerES2() : base(typeof(PowerContainerES2))
    {
    }
}
/// <summary>
/// Serializes PowerContainerInOutES2 as a string containerID, a float distribution and two Int32
/// values, inOrOut then socketId.
/// </summary>
public class ES2UserType_PowerContainerInOutES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PowerContainerInOutES2 data = (PowerContainerInOutES2)obj;
        writer.Write(data.containerID);
        writer.Write(data.distribution);
        writer.Write(data.inOrOut);
        writer.Write(data.socketId);
    }

    public override object Read(ES2Reader reader)
    {
        PowerContainerInOutES2 data = new PowerContainerInOutES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PowerContainerInOutES2 data = (PowerContainerInOutES2)c;
        data.containerID = reader.Read<System.String>();
        data.distribution = reader.Read<System.Single>();
        // inOrOut and socketId are both Int32, so swapping these two reads raises no error and
        // silently swaps their values.
        data.inOrOut = reader.Read<System.Int32>();
        data.socketId = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PowerContainerInOutES2() : base(typeof(PowerContainerInOutES2))
    {
    }
}
/// <summary>
/// Serializes PowerSwitchES2 as a single float array, powerDistribution.
/// </summary>
public class ES2UserType_PowerSwitchES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        PowerSwitchES2 data = (PowerSwitchES2)obj;
        writer.Write(data.powerDistribution);
    }

    public override object Read(ES2Reader reader)
    {
        PowerSwitchES2 data = new PowerSwitchES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        PowerSwitchES2 data = (PowerSwitchES2)c;
        // The whole record is this one array, so the saved array length alone decides how much is
        // read.
        data.powerDistribution = reader.ReadArray<System.Single>();
    }

    // Constructor.
    public ES2UserType_PowerSwitchES2() : base(typeof(PowerSwitchES2))
    {
    }
}
/// <summary>
/// Serializes Printer3DES2 as queueProgress followed by two Int32 arrays, queueIds and
/// queueAmounts.
/// </summary>
public class ES2UserType_Printer3DES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        Printer3DES2 data = (Printer3DES2)obj;
        writer.Write(data.queueProgress);
        // queueIds and queueAmounts are stored as separate arrays; nothing here checks that their
        // lengths match.
        writer.Write(data.queueIds);
        writer.Write(data.queueAmounts);
    }

    public override object Read(ES2Reader reader)
    {
        Printer3DES2 data = new Printer3DES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        Printer3DES2 data = (Printer3DES2)c;
        data.queueProgress = reader.Read<System.Single>();
        data.queueIds = reader.ReadArray<System.Int32>();
        data.queueAmounts = reader.ReadArray<System.Int32>();
    }

    // Constructor.
    public ES2UserType_Printer3DES2() : base(typeof(Printer3DES2))
    {
    }
}
/// <summary>
/// Printer3DES2_V23 keeps the Printer3DES2 layout and appends queueElementsData, a list whose
/// elements use the OneQueueElementES2 layout from this file, so the two printer records differ
/// only in that final list.
/// </summary>
public class ES2UserType_Printer3DES2_V23 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        Printer3DES2_V23 data = (Printer3DES2_V23)obj;
        writer.Write(data.queueProgress);
        writer.Write(data.queueIds);
        writer.Write(data.queueAmounts);
        writer.Write(data.queueElementsData);
    }

    public override object Read(ES2Reader reader)
    {
        Printer3DES2_V23 data = new Printer3DES2_V23();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        Printer3DES2_V23 data = (Printer3DES2_V23)c;
        data.queueProgress = reader.Read<System.Single>();
        data.queueIds = reader.ReadArray<System.Int32>();
        data.queueAmounts = reader.ReadArray<System.Int32>();
        // queueElementsData is read last as a List<OneQueueElementES2>, each element consuming two
        // lists and a boolean in the order set by ES2UserType_OneQueueElementES2.
        data.queueElementsData = reader.ReadList<OneQueueElementES2>();
    }

    // Constructor.
    public ES2UserType_Printer3DES2_V23() : base(typeof(Printer3DES2_V23))
    {
    }
}
/// <summary>
/// Serializes RocketLauncherSaveES2 as two Int32 values, currentActionState then ammoAmount.
/// </summary>
public class ES2UserType_PyramidOccupyMarsAntiMeteoriteLauncherRocketLauncherSaveES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2 data = (global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2)obj;
        writer.Write(data.currentActionState);
        writer.Write(data.ammoAmount);
    }

    public override object Read(ES2Reader reader)
    {
        global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2 data = new global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2 data = (global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2)c;
        // Both values are Int32, so reversing these reads raises no error and silently swaps the
        // state and the amount.
        data.currentActionState = reader.Read<System.Int32>();
        data.ammoAmount = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PyramidOccupyMarsAntiMeteoriteLauncherRocketLauncherSaveES2() : base(typeof(global::Evlemex.OccupyMars.AntiMeteorite.Launcher.RocketLauncherSaveES2))
    {
    }
}
/// <summary>
/// Serializes BatteryRackES2 as a single list of BatteryRackSocketES2 entries, each stored through
/// the socket adapter that follows.
/// </summary>
public class ES2UserType_PyramidOccupyMarsBuildingsBatteryRackBatteryRackES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2 data = (global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2)obj;
        writer.Write(data.populatedSocketsInfo);
    }

    public override object Read(ES2Reader reader)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2 data = new global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2 data = (global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2)c;
        // Each element is read with the four-value socket layout, so changing that adapter changes
        // this record's stored format as well.
        data.populatedSocketsInfo = reader.ReadList<global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2>();
    }

    // Constructor.
    public ES2UserType_PyramidOccupyMarsBuildingsBatteryRackBatteryRackES2() : base(typeof(global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackES2))
    {
    }
}
/// <summary>
/// Serializes BatteryRackSocketES2 as a string name, a float charge and two Int32 indices,
/// SocketIndex then ShelfIndex.
/// </summary>
public class ES2UserType_PyramidOccupyMarsBuildingsBatteryRackBatteryRackSocketES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2 data = (global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2)obj;
        writer.Write(data.BatteryName);
        writer.Write(data.BatteryCharge);
        writer.Write(data.SocketIndex);
        writer.Write(data.ShelfIndex);
    }

    public override object Read(ES2Reader reader)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2 data = new global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2 data = (global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2)c;
        data.BatteryName = reader.Read<System.String>();
        data.BatteryCharge = reader.Read<System.Single>();
        // SocketIndex and ShelfIndex are both Int32, so their order must match Write or the two
        // indices are swapped without any error.
        data.SocketIndex = reader.Read<System.Int32>();
        data.ShelfIndex = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PyramidOccupyMarsBuildingsBatteryRackBatteryRackSocketES2() : base(typeof(global::Evlemex.OccupyMars.Buildings.BatteryRack.BatteryRackSocketES2))
    {
    }
}
/// <summary>
/// Serializes DragBuilderES2 as two boolean arrays, two Int32 values, a CordsES2 position, a
/// Vector3 euler and the connected building id.
/// </summary>
public class ES2UserType_PyramidOccupyMarsDragBuilderDragBuilderES2 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2 data = (global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2)obj;
        writer.Write(data.addedParts);
        writer.Write(data.socketNotSnap);
        writer.Write(data.itemID);
        writer.Write(data.stackValue);
        writer.Write(data.position);
        writer.Write(data.euler);
        writer.Write(data.connectedBuildingId);
    }

    public override object Read(ES2Reader reader)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2 data = new global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2 data = (global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2)c;
        data.addedParts = reader.ReadArray<System.Boolean>();
        data.socketNotSnap = reader.ReadArray<System.Boolean>();
        data.itemID = reader.Read<System.Int32>();
        data.stackValue = reader.Read<System.Int32>();
        // position is read as CordsES2, so its stored form follows that type's serialization,
        // while euler beside it is a plain Vector3.
        data.position = reader.Read<CordsES2>();
        data.euler = reader.Read<UnityEngine.Vector3>();
        data.connectedBuildingId = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PyramidOccupyMarsDragBuilderDragBuilderES2() : base(typeof(global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2))
    {
    }
}
/// <summary>
/// DragBuilderES2_V20 inserts the questItem boolean right after the two boolean arrays, so its
/// layout matches the older adapter for the first two values only and is shifted by one from there
/// on.
/// </summary>
public class ES2UserType_PyramidOccupyMarsDragBuilderDragBuilderES2_V20 : ES2Type
{
    public override void Write(object obj, ES2Writer writer)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20 data = (global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20)obj;
        writer.Write(data.addedParts);
        writer.Write(data.socketNotSnap);
        writer.Write(data.questItem);
        writer.Write(data.itemID);
        writer.Write(data.stackValue);
        writer.Write(data.position);
        writer.Write(data.euler);
        writer.Write(data.connectedBuildingId);
    }

    public override object Read(ES2Reader reader)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20 data = new global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c)
    {
        global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20 data = (global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20)c;
        data.addedParts = reader.ReadArray<System.Boolean>();
        data.socketNotSnap = reader.ReadArray<System.Boolean>();
        // questItem sits third, between socketNotSnap and itemID; reading it anywhere else would
        // misalign every later value against what Write produced.
        data.questItem = reader.Read<System.Boolean>();
        data.itemID = reader.Read<System.Int32>();
        data.stackValue = reader.Read<System.Int32>();
        data.position = reader.Read<CordsES2>();
        data.euler = reader.Read<UnityEngine.Vector3>();
        data.connectedBuildingId = reader.Read<System.Int32>();
    }

    // Constructor.
    public ES2UserType_PyramidOccupyMarsDragBuilderDragBuilderES2_V20() : base(typeof(global::Evlemex.OccupyMars.DragBuilder.DragBuilderES2_V20))
    {
    }
}
