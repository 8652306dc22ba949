/// <summary>
/// Saves and loads a LandMarkSpawnedObjectNotMonoES2 through ES2. It stores an id, a ladmarkType, a
/// visited flag, a loot table name, the int arrays lootItemId and lootItemTaken, coordinates and
/// the resetDataAfterLoad flag, and reads them back in Write's order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemLandMarkSpawnedObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.ladmarkType);
writer.Write(data.visited);
writer.Write(data.lootTableName);
writer.Write(data.lootItemId);
writer.Write(data.lootItemTaken);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2)c;
data.ID = reader.Read<int>();
data.ladmarkType = reader.Read<int>();
data.visited = reader.Read<bool>();
data.lootTableName = reader.Read<string>();
// Each loot array is read by its own ReadArray<int> call with its own length, so the two arrays
// come back with whatever separate lengths they were saved with.
data.lootItemId = reader.ReadArray<int>();
data.lootItemTaken = reader.ReadArray<int>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemLandMarkSpawnedObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.LandMarkSpawnedObjectNotMonoES2)){}
}
