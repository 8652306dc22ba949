/// <summary>
/// Saves and loads a MeteoriteObjectNotMonoES2 through ES2. It stores an id, two state flags and
/// four Vector3 values for target, position, velocity and rotation, then coordinates and the
/// resetDataAfterLoad flag, all read back in Write's order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemMeteoriteMeteoriteObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.WasSpawnedMeteorite);
writer.Write(data.MeteoriteHitGround);
writer.Write(data.MeteoriteTarget);
writer.Write(data.MeteoritePosition);
writer.Write(data.Velocity);
writer.Write(data.Rotation);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2)c;
data.ID = reader.Read<int>();
// The flags are read as WasSpawnedMeteorite then MeteoriteHitGround, the same order Write uses.
data.WasSpawnedMeteorite = reader.Read<bool>();
data.MeteoriteHitGround = reader.Read<bool>();
// The four Vector3 reads have the same type, so their order alone decides which field gets which
// value; swapping two lines would, for example, load the saved velocity into MeteoritePosition
// without any error.
data.MeteoriteTarget = reader.Read<UnityEngine.Vector3>();
data.MeteoritePosition = reader.Read<UnityEngine.Vector3>();
data.Velocity = reader.Read<UnityEngine.Vector3>();
data.Rotation = reader.Read<UnityEngine.Vector3>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemMeteoriteMeteoriteObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Meteorite.MeteoriteObjectNotMonoES2)){}
}
