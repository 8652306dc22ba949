/// <summary>
/// Saves and loads a SingleWaterDeviceES2 through ES2 as a stored amount, a substance value and day
/// and night per-hour rates, reading them back in the order Write emits them.
/// </summary>
public class ES2UserType_PyramidOccupyMarsElecSubsSystemSubstanceSingleWaterDeviceES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2)obj;
writer.Write(data.storeValue);
writer.Write(data.substance);
writer.Write(data.valuePerHour);
writer.Write(data.valuePerHourNight);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2 data = new Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2)c;
data.storeValue = reader.Read<float>();
// substance is read as an int between the stored amount and the two rates, so the value Write
// emits for it has to be an int for the later floats to land in the right fields.
data.substance = reader.Read<int>();
data.valuePerHour = reader.Read<float>();
data.valuePerHourNight = reader.Read<float>();
}

public ES2UserType_PyramidOccupyMarsElecSubsSystemSubstanceSingleWaterDeviceES2() : base(typeof(Evlemex.OccupyMars.ElecSubsSystem.Substance.SingleWaterDeviceES2)){}
}
