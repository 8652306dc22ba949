/// <summary>
/// Saves and loads a BaseSingleDeviceES2 through ES2. It writes its day and night per-hour values
/// in a fixed order and reads them back in that same order, into either a fresh instance or an
/// existing one.
/// </summary>
public class ES2UserType_PyramidOccupyMarsElecSubsSystemBaseSingleDeviceES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2)obj;
writer.Write(data.valuePerHour);
writer.Write(data.valuePerHourNight);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2 data = new Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2)c;
// Values are read back by position, so this order must match Write: valuePerHour first, then
// valuePerHourNight.
data.valuePerHour = reader.Read<float>();
data.valuePerHourNight = reader.Read<float>();
}

public ES2UserType_PyramidOccupyMarsElecSubsSystemBaseSingleDeviceES2() : base(typeof(Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDeviceES2)){}
}
