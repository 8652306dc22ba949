/*
 * An idle state with nothing attached. Of the states here, it is the only one that allows another
 * vehicle to be attached, and it leaves when driving starts or when something becomes attached.
 */
using UnityEngine;
using System;

[Serializable]
public class MarsTruckState_Idle_NothingAttached : LightVehicleStateAbstract {

	#region States

	public override bool CanAnotherVehicleBeAttached()
	{
		return true;
	}

	#endregion

	#region Other

	public override LightVehicleStateAbstract.LightVehicleState GetNextStateType()
	{
		// The checks run in order, so driving wins over an attached vehicle, and an attached
		// vehicle wins over resources. If none of them is true, the switch throws.
		if (lightVehiclestateContext.IsDriving()) {
			return LightVehicleStateAbstract.LightVehicleState.Drivable_NothingAttached;
		}

        if (lightVehiclestateContext.VehicleAttached())
        {
            return LightVehicleStateAbstract.LightVehicleState.Idle_VehicleAttached;
        }

        if (lightVehiclestateContext.ResourcesAttached())
        {
            return LightVehicleStateAbstract.LightVehicleState.Idle_ResourcesAttached;
        }

        throw new LightVehicleStateAbstract.StateSwitchException(this.GetType().ToString());
    }

	public override LightVehicleStateAbstract.LightVehicleState GetType()
	{
		return LightVehicleStateAbstract.LightVehicleState.Idle_NothingAttached;
	}

	#endregion
}
