/// <summary>
/// Stores the current durability of each battery slot of a battery controller, one float per slot
/// in slot order. An empty slot is written as -1, so later slots keep their index.
/// </summary>
public class RoverBatteryDataES2_V33
{
    public float[] currentCapacities;

    public RoverBatteryDataES2_V33() { }

    public RoverBatteryDataES2_V33(UnityStandardAssets.Vehicles.Car.BatteryController controller)
    {
        currentCapacities = new float[controller.BatteriesInside.Length];
        for (int i = 0; i < controller.BatteriesInside.Length; i++)
        {
            if (controller.BatteriesInside[i] == null)
            {
                currentCapacities[i] = -1f;
                continue;
            }

            // Only the Current part of the Durability property is kept here, and the default value
            // is ignored.
            var batteryFloatProperties = controller.BatteriesInside[i].ItemToAdd.GetPropertyValue("Durability").Float;
            currentCapacities[i] = batteryFloatProperties.Current;

        }

    }


}
