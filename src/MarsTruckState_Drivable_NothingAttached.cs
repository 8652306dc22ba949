/*
 * Represents driving with nothing attached; when the state machine advances, the truck returns to
 * Idle_NothingAttached.
 */
using System;

[Serializable]
public class MarsTruckState_Drivable_NothingAttached : LightVehicleStateAbstract
{
    public override LightVehicleState GetNextStateType()
    {
        return LightVehicleState.Idle_NothingAttached;
    }
    public override LightVehicleState GetType()
    {
        return LightVehicleState.Drivable_NothingAttached;
    }
}
