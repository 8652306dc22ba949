/// <summary>
/// Saves and loads a ProbeObjectNotMonoES2 through ES2 as an id, a WasRocketActive flag,
/// coordinates and the resetDataAfterLoad flag, in that order for both Write and Read.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemProbeProbeObjectNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.WasRocketActive);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2 data = new Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2 data = (Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2)c;
// This layout starts with the int ID, while the _V42 type stores a finished flag first and ID
// last, so data saved by one handler does not line up with the other's Read.
data.ID = reader.Read<int>();
data.WasRocketActive = reader.Read<bool>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemProbeProbeObjectNotMonoES2() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2)){}
}
