/// <summary>
/// Saves and loads an EventMapObjectNotMonoES2 through ES2 as an id, an event type, two state
/// flags, coordinates and the resetDataAfterLoad flag, reading each back in the exact order Write
/// emits it.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemEventMapObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.eventType);
writer.Write(data.isOccupy);
writer.Write(data.eventEnded);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2)c;
data.ID = reader.Read<int>();
data.eventType = reader.Read<int>();
// isOccupy and eventEnded are both bools read one after the other, so swapping these two lines
// would silently exchange their values instead of failing.
data.isOccupy = reader.Read<bool>();
data.eventEnded = reader.Read<bool>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemEventMapObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.EventMapObjectNotMonoES2)){}
}
