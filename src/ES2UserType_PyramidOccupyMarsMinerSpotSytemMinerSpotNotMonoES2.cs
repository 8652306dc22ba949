/// <summary>
/// Saves and loads a MinerSpotNotMonoES2 through ES2. It stores an id, a resource count, a
/// variation id and a group name, then coordinates and the resetDataAfterLoad flag, and reads each
/// back in Write's order into a new or given instance.
/// </summary>
public class ES2UserType_PyramidOccupyMarsMinerSpotSytemMinerSpotNotMonoES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2 data = (Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2)obj;
writer.Write(data.ID);
writer.Write(data.currentResourcesCount);
writer.Write(data.minerSpotVariationID);
writer.Write(data.minerSpotVariationGroupName);
writer.Write(data.cords);
writer.Write(data.resetDataAfterLoad);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2 data = new Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2 data = (Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2)c;
data.ID = reader.Read<int>();
data.currentResourcesCount = reader.Read<float>();
data.minerSpotVariationID = reader.Read<int>();
data.minerSpotVariationGroupName = reader.Read<string>();
// cords is a nested CordsES2 value read through ES2 in the same slot where Write emitted it, just
// before the trailing flag.
data.cords = reader.Read<CordsES2>();
data.resetDataAfterLoad = reader.Read<bool>();
}

public ES2UserType_PyramidOccupyMarsMinerSpotSytemMinerSpotNotMonoES2() : base(typeof(Evlemex.OccupyMars.MinerSpotSytem.MinerSpotNotMonoES2)){}
}
