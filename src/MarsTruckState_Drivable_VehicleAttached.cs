/*
 * A drivable state for a vehicle carrying another vehicle. Its next state is always idle with a
 * vehicle attached, and it checks nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class MarsTruckState_Drivable_VehicleAttached : LightVehicleStateAbstract {

    #region Other

    public override LightVehicleState GetNextStateType()
	{
		return LightVehicleStateAbstract.LightVehicleState.Idle_VehicleAttached;
	}

	public override LightVehicleState GetType()
	{
		return LightVehicleStateAbstract.LightVehicleState.Drivable_VehicleAttached;
	}

	#endregion
}
