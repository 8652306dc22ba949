/// <summary>
/// Saves and loads a MinigameObjectNotMonoES2 through ES2 as twelve values in a fixed order, mixing
/// scalars, int and OneOrderES2 lists, single OneOrderES2 values and coordinates. Read restores
/// them in Write's order into a new or a passed-in instance.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemHackingMinigameObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.triesRemaining);
writer.Write(data.UIOrderInt);
writer.Write(data.GuessedOrders);
writer.Write(data.correctOrder);
writer.Write(data.tempOrder);
writer.Write(data.rewardID);
writer.Write(data.gameWon);
writer.Write(data.delay);
writer.Write(data.prizePicked);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2)c;
data.ID = reader.Read<int>();
data.triesRemaining = reader.Read<int>();
// UIOrderInt and GuessedOrders come back as lists through ReadList, and each OneOrderES2 inside
// GuessedOrders is itself an int list loaded through its own ES2 type.
data.UIOrderInt = reader.ReadList<int>();
data.GuessedOrders = reader.ReadList<Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2>();
data.correctOrder = reader.Read<Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2>();
data.tempOrder = reader.Read<Evlemex.OccupyMars.QuestEventSystem.Hacking.OneOrderES2>();
data.rewardID = reader.Read<int>();
data.gameWon = reader.Read<bool>();
// delay is the only float here and sits between the gameWon and prizePicked bools, so it must keep
// this slot for both flags to load correctly.
data.delay = reader.Read<float>();
data.prizePicked = reader.Read<bool>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemHackingMinigameObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Hacking.MinigameObjectNotMonoES2)){}
}
