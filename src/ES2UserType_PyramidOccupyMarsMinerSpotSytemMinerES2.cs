/// <summary>
/// Saves and loads a MinerES2 through ES2 as a built flag, a spot id and a mined amount, restored
/// by position in Write's order.
/// </summary>
public class ES2UserType_PyramidOccupyMarsMinerSpotSytemMinerES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerES2 data = (Evlemex.OccupyMars.MinerSpotSytem.MinerES2)obj;
writer.Write(data.buildedOnSpot);
writer.Write(data.spotId);
writer.Write(data.minedResources);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerES2 data = new Evlemex.OccupyMars.MinerSpotSytem.MinerES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.MinerSpotSytem.MinerES2 data = (Evlemex.OccupyMars.MinerSpotSytem.MinerES2)c;
// For saved values true, 3 and 12.5 this restores buildedOnSpot true, spotId 3 and minedResources
// 12.5.
data.buildedOnSpot = reader.Read<bool>();
data.spotId = reader.Read<int>();
data.minedResources = reader.Read<float>();
}

public ES2UserType_PyramidOccupyMarsMinerSpotSytemMinerES2() : base(typeof(Evlemex.OccupyMars.MinerSpotSytem.MinerES2)){}
}
