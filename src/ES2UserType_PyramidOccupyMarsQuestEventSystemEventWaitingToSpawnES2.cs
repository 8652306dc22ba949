/// <summary>
/// Saves and loads an EventWaitingToSpawnES2 through ES2 as a Vector2 cord, an eventType int and an
/// eventpawnedObjectID int, read back in Write's order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemEventWaitingToSpawnES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2)obj;
writer.Write(data.cord);
writer.Write(data.eventType);
writer.Write(data.eventpawnedObjectID);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2 data = new Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2 data = (Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2)c;
// cord is a UnityEngine.Vector2 of two floats, read before the two ints so that the ints line up
// with what Write emitted after it.
data.cord = reader.Read<UnityEngine.Vector2>();
data.eventType = reader.Read<int>();
data.eventpawnedObjectID = reader.Read<int>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemEventWaitingToSpawnES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.EventWaitingToSpawnES2)){}
}
