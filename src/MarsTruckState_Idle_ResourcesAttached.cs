/*
 * An idle state with resources attached. While resources remain, its next state is drivable with
 * resources.
 */
using UnityEngine;
using System;

[Serializable]
public class MarsTruckState_Idle_ResourcesAttached : LightVehicleStateAbstract {
    #region Other

    public override LightVehicleStateAbstract.LightVehicleState GetNextStateType()
	{
		if (lightVehiclestateContext.ResourcesAttached()) {
			return LightVehicleStateAbstract.LightVehicleState.Drivable_ResourcesAttached;
		}
		
		// This throws, using this state's enum name, once no resources remain attached.
		throw new LightVehicleStateAbstract.StateSwitchException(this.GetType().ToString());
	}
	
	public override LightVehicleStateAbstract.LightVehicleState GetType()
	{
		return LightVehicleStateAbstract.LightVehicleState.Idle_ResourcesAttached;
	}

	#endregion
}
