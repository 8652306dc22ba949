/// <summary>
/// Saves and loads a TrackedEventData through ES2 as a Follow flag, an event id and an ended flag,
/// restored in Write's order. Elements of EventSpawnerManagerES2.trackedEventData have this type.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemEventSpawningTrackedEventData : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData data = (Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData)obj;
writer.Write(data.Follow);
writer.Write(data.eventID);
writer.Write(data.isEnded);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData data = new Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData data = (Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData)c;
// For saved true, 7 and false this yields Follow true, eventID 7 and isEnded false.
data.Follow = reader.Read<bool>();
data.eventID = reader.Read<int>();
data.isEnded = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemEventSpawningTrackedEventData() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData)){}
}
