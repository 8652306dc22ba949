/// <summary>
/// Saves and loads an EventSpawnerManagerES2 through ES2 as three arrays: waiting events, int
/// timers and tracked event records. Each array is written whole and read back with ReadArray in
/// the same order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemEventSpawnerManagerES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2)obj;
writer.Write(data.eventWaitingToSpawn);
writer.Write(data.timers);
writer.Write(data.trackedEventData);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2 data = new Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2)c;
// The elements of this array and the last one are EventWaitingToSpawnES2 and TrackedEventData
// values, whose layouts come from their own ES2 types.
data.eventWaitingToSpawn = reader.ReadArray<Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2>();
data.timers = reader.ReadArray<int>();
data.trackedEventData = reader.ReadArray<Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemEventSpawnerManagerES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.EventSpawnerManagerES2)){}
}
