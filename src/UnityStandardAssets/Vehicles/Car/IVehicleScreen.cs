namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>A vehicle's dashboard screen (battery, oxygen and board state shown to the driver).</summary>
    public interface IVehicleScreen
    {
    }
}
