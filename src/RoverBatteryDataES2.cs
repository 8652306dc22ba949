/// <summary>
/// Captures each battery slot of a rover battery controller as a current and a maximum durability,
/// held in two arrays with one entry per slot in slot order. An empty slot writes -1 to both
/// arrays, so slot indexes stay aligned. The default durability value is taken as the maximum.
/// </summary>
public class RoverBatteryDataES2 : RoverBatteryDataES2_V33
{
    public float[] maxCapacities;

    public RoverBatteryDataES2() { }

    public RoverBatteryDataES2(UnityStandardAssets.Vehicles.Car.RoverBatteryController controller)
    {
        currentCapacities = new float[controller.BatteriesInside.Length];
        maxCapacities = new float[controller.BatteriesInside.Length];
        for (int i = 0; i < controller.BatteriesInside.Length; i++)
        {
            if (controller.BatteriesInside[i] == null)
            {
                currentCapacities[i] = -1f;
                maxCapacities[i] = -1f;
                continue;
            }

            var batteryFloatProperties = controller.BatteriesInside[i].ItemToAdd.GetPropertyValue("Durability").Float;
            currentCapacities[i] = batteryFloatProperties.Current;
            maxCapacities[i] = batteryFloatProperties.Default;
        }

    }


}
