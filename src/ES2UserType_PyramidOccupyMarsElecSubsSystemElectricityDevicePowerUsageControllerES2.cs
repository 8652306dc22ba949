/// <summary>
/// Saves and loads a DevicePowerUsageControllerES2 through ES2. Write emits three flags and then
/// two usage floats. Read(reader, c) pulls them back in the same order into a given instance, and
/// Read(reader) builds a new instance and hands it to that method.
/// </summary>
public class ES2UserType_PyramidOccupyMarsElecSubsSystemElectricityDevicePowerUsageControllerES2 : ES2Type
{
public override void Write(object obj, ES2Writer writer)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2)obj;
writer.Write(data.waitsForEnoughPower);
writer.Write(data.isUsingPower);
writer.Write(data.isActivated);
writer.Write(data.dayPowerUsage);
writer.Write(data.nightPowerUsage);
}

public override object Read(ES2Reader reader)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2 data = new Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2();
Read(reader, data);
return data;
}

/// <summary>
/// Overwrites each listed field on the passed object; the cast throws if c is not a
/// DevicePowerUsageControllerES2.
/// </summary>
public override void Read(ES2Reader reader, object c)
{
Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2 data = (Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2)c;
data.waitsForEnoughPower = reader.Read<bool>();
data.isUsingPower = reader.Read<bool>();
data.isActivated = reader.Read<bool>();
// Day usage is read before night usage, as in Write.
data.dayPowerUsage = reader.Read<float>();
data.nightPowerUsage = reader.Read<float>();
}

public ES2UserType_PyramidOccupyMarsElecSubsSystemElectricityDevicePowerUsageControllerES2() : base(typeof(Evlemex.OccupyMars.ElecSubsSystem.Electricity.DevicePowerUsageControllerES2)){}
}
