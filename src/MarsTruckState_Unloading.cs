/*
 * A state used while the truck unloads. On entry it freezes the vehicle through the enabler, and
 * on exit it unfreezes the vehicle and clears the bucket's drop-zone flag. Update, enable, disable
 * and break requests have empty bodies here, so they do nothing during unloading. The bucket and
 * the enabler are each fetched from the context's reference holder on first use and then cached.
 */
using System;
using UnityEngine;

[Serializable]
public class MarsTruckState_Unloading : LightVehicleStateAbstract
    {

        private LightVehicleBucket _bucket;

        private MarsTruckEnabler enabler;

        private LightVehicleBucket Bucket
        {
            get
            {
                if (_bucket == null)
                {
                    _bucket = lightVehiclestateContext.LightVehicleReferenceHolder.GetReference<LightVehicleBucket>();
                }
                return _bucket;
            }
        }

        private MarsTruckEnabler Enabler
        {
            get
            {
                if (enabler == null)
                {
                    enabler = lightVehiclestateContext.LightVehicleReferenceHolder.GetReference<MarsTruckEnabler>();
                }
                return enabler;
            }
        }

        #region States

        public override void VehicleUpdate()
        {
        }

        public override void DisableVehicle()
        {
        }

        public override void EnableVehicle()
        {
        }

        public override void BreakVehicle()
        {
        }

        #endregion

        #region other

        public override void EnterState()
        {
            // The vehicle is frozen before the base entry logic runs.
            Enabler.FreezeVehicle();
            base.EnterState();
        }

        public override void ExitState()
        {
            Enabler.UnfreezeVehicle();
            // The drivable-with-resources state reads this flag to allow a drop and to choose
            // Unloading, so it is reset whenever this state is left.
            Bucket.IsOnDropZone = false;
            base.ExitState();
        }

        public override LightVehicleStateAbstract.LightVehicleState GetNextStateType()
        {
            // Unloading ends only when no resources remain. It then moves straight to drivable
            // with nothing attached, and otherwise it throws.
            if (lightVehiclestateContext.ResourcesAttached() == false)
            {
                return LightVehicleStateAbstract.LightVehicleState.Drivable_NothingAttached;
            }

            throw new LightVehicleStateAbstract.StateSwitchException(this.GetType().ToString());
        }

        public override LightVehicleStateAbstract.LightVehicleState GetType()
        {
            return LightVehicleStateAbstract.LightVehicleState.Unloading;
        }

        #endregion
    }
