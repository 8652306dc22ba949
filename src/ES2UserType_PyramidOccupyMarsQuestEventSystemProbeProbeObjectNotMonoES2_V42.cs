/// <summary>
/// Saves and loads a ProbeObjectNotMonoES2_V42 through ES2 as a finished flag, WasRocketActive,
/// coordinates, the resetDataAfterLoad flag and finally the id, read back in that exact order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsQuestEventSystemProbeProbeObjectNotMonoES2_V42 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42 data = (Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42)obj;
writer.Write(data.finished);
writer.Write(data.WasRocketActive);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
writer.Write(data.ID);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42 data = new Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42 data = (Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42)c;
data.finished = reader.Read<bool>();
data.WasRocketActive = reader.Read<bool>();
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
// ID is read last because Write emits it last; for saved true, false, cords, false and 5 this
// yields finished true, WasRocketActive false, resetDataAfterLoad false and ID 5.
data.ID = reader.Read<int>();
}

public ES2UserType_PyramidOccupyMarsQuestEventSystemProbeProbeObjectNotMonoES2_V42() : base(typeof(Evlemex.OccupyMars.QuestEventSystem.Probe.ProbeObjectNotMonoES2_V42)){}
}
