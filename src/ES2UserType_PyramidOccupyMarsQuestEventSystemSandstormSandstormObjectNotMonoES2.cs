/// <summary>
/// Saves and loads a SandstormObjectNotMonoES2 through ES2 as two int timings, a float time, five
/// state flags, a BoxID, coordinates, the resetDataAfterLoad flag and the id, which comes last.
/// Read assigns the twelve values in Write's order, so the two methods must change together.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemSandstormSandstormObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2)obj;
writer.Write(data.StartEventTimeOfPending);
writer.Write(data.CurrentEventTimeOfPending);
writer.Write(data.TimeUntilEndOfAcceptedEvent);
writer.Write(data.IsAccepted);
writer.Write(data.WasAsked);
writer.Write(data.WasCompleted);
writer.Write(data.EventEnded);
writer.Write(data.DontEnableEvent);
writer.Write(data.BoxID);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
writer.Write(data.ID);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2)c;
// The two pending times are ints while TimeUntilEndOfAcceptedEvent is a float; for saved 10, 4 and
// 2.5 this yields StartEventTimeOfPending 10, CurrentEventTimeOfPending 4 and
// TimeUntilEndOfAcceptedEvent 2.5.
data.StartEventTimeOfPending = reader.Read<int>();
data.CurrentEventTimeOfPending = reader.Read<int>();
data.TimeUntilEndOfAcceptedEvent = reader.Read<float>();
// Five bools are read in a row, so reordering them would swap flag values without any read error.
data.IsAccepted = reader.Read<bool>();
data.WasAsked = reader.Read<bool>();
data.WasCompleted = reader.Read<bool>();
data.EventEnded = reader.Read<bool>();
data.DontEnableEvent = reader.Read<bool>();
data.BoxID = reader.Read<int>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
data.ID = reader.Read<int>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemSandstormSandstormObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Sandstorm.SandstormObjectNotMonoES2)){}
}
