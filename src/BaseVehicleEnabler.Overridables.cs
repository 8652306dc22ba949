using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// The other half of BaseVehicleEnabler: the steps each kind of vehicle fills in. A vehicle
/// without a circuit board (the rover) always passes the circuit check.
/// </summary>
public partial class BaseVehicleEnabler
{
    /// <summary>The vehicle's battery; by default the one on the vehicle or its children.</summary>
    public virtual BatteryController GetBatteryController()
    {
        return GetComponentInChildren<BatteryController>();
    }

    /// <summary>True when the vehicle's circuit lets it drive.</summary>
    protected virtual bool CheckVehicleCircuit()
    {
        return true;
    }

    /// <summary>The circuit board was installed, removed, broken or repaired.</summary>
    public virtual void OnBoardStateUpdated()
    {
        EnableVehicleController();
    }

    /// <summary>Switches the player's input to this vehicle's controls.</summary>
    protected virtual void SetVehicleInput()
    {
    }

    /// <summary>Gives the camera back to the player when leaving the vehicle.</summary>
    protected virtual void DisableVehicleCamera()
    {
    }
}
