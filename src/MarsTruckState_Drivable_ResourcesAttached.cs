/*
 * A vehicle state for driving with resources attached. It allows a normal drop or an emergency
 * drop, and it picks the next state from the context's driving flag and the bucket's drop-zone and
 * emergency flags. The bucket is fetched from the context's reference holder on first use and then
 * cached.
 */
using UnityEngine;
using System;

[Serializable]
public class MarsTruckState_Drivable_ResourcesAttached : LightVehicleStateAbstract {

    private LightVehicleBucket _bucket;

    private LightVehicleBucket Bucket {
        get {
            if (_bucket == null)
            {
                _bucket = lightVehiclestateContext.LightVehicleReferenceHolder.GetReference<LightVehicleBucket>();
            }
            return _bucket;
        }
    }

    #region States

    public override void Drop()
    {
        // A normal drop needs attached resources and the bucket resting on a drop zone. If either
        // is missing, the call does nothing.
        if (lightVehiclestateContext.ResourcesAttached() && Bucket.IsOnDropZone)
        {
            lightVehiclestateContext.DoDrop();
        }
    }

    public override void EmergencyDrop()
    {
        if (lightVehiclestateContext.ResourcesAttached())
        {
            lightVehiclestateContext.DoEmergencyDrop();
        }
    }

    #endregion

    #region Other

    public override LightVehicleStateAbstract.LightVehicleState GetNextStateType()
    {
        // Stopping is checked first, so a stopped vehicle goes to idle with resources whatever the
        // bucket flags say.
        if (lightVehiclestateContext.IsDriving() == false)
        {
            return LightVehicleStateAbstract.LightVehicleState.Idle_ResourcesAttached;
        }

        if (Bucket.IsOnDropZone && lightVehiclestateContext.ResourcesAttached())
        {
            return LightVehicleStateAbstract.LightVehicleState.Unloading;
        }

        if (Bucket.EmergencyDroping && lightVehiclestateContext.ResourcesAttached())
        {
            return LightVehicleStateAbstract.LightVehicleState.Unloading;
        }

        // This is reached while driving when neither bucket flag is set, or when no resources
        // remain. The message is this state's own enum name, because the overridden GetType
        // returns the enum.
        throw new LightVehicleStateAbstract.StateSwitchException(this.GetType().ToString());
    }

    public override LightVehicleStateAbstract.LightVehicleState GetType()
    {
        return LightVehicleStateAbstract.LightVehicleState.Drivable_ResourcesAttached;
    }

    #endregion
}
