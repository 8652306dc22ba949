/*
 * An idle state with a vehicle attached. Driving leads to drivable with a vehicle, and every other
 * case falls back to idle with nothing attached, so this state never throws.
 */
using UnityEngine;
using System;

[Serializable]
public class MarsTruckState_Idle_VehicleAttached : LightVehicleStateAbstract {
    #region Other
    public override LightVehicleState GetNextStateType()
    {
        if (lightVehiclestateContext.IsDriving())
        {
            return LightVehicleStateAbstract.LightVehicleState.Drivable_VehicleAttached;
        }

        return LightVehicleStateAbstract.LightVehicleState.Idle_NothingAttached;
    }
    public override LightVehicleState GetType()
    {
        return LightVehicleStateAbstract.LightVehicleState.Idle_VehicleAttached;
    }

    #endregion
}
