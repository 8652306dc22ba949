/// <summary>
/// Saves and loads a QuestEventSystemObjectNotMonoES2 through ES2 as an id, a nested
/// BuildingDataES2, coordinates and the resetDataAfterLoad flag, restored in Write's order into a
/// new or passed-in instance.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemQuestEventSystemObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.buildingData);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2)c;
data.ID = reader.Read<int>();
// buildingData is a nested BuildingDataES2 read with Read<BuildingDataES2>, so its own ES2 layout
// sits between the id and cords in the stream.
data.buildingData = reader.Read<BuildingDataES2>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemQuestEventSystemObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.QuestEventSystemObjectNotMonoES2)){}
}
