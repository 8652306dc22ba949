/// <summary>
/// Saves and loads a SinglePowerDeviceES2 through ES2 as a disabled flag followed by day and night
/// per-hour floats, with Read restoring them in the order Write emitted them.
/// </summary>
public class ES2UserType_PyramidOccupyMarsElecSubsSystemElectricitySinglePowerDeviceES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2)obj;
writer.Write(data.isDisabled);
writer.Write(data.valuePerHour);
writer.Write(data.valuePerHourNight);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2 data = new Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2();
Read(reader, data);
return data;
}

public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2)c;
// isDisabled is read first because Write emits it first; for saved false, 2 and 1 this yields
// isDisabled false, valuePerHour 2 and valuePerHourNight 1.
data.isDisabled = reader.Read<bool>();
data.valuePerHour = reader.Read<float>();
data.valuePerHourNight = reader.Read<float>();
}

public ES2UserType_PyramidOccupyMarsElecSubsSystemElectricitySinglePowerDeviceES2() : base(typeof(Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDeviceES2)){}
}
