/*
 * Adds dashboard output and optional solar charging to BatteryController. When isChargingWithSolar
 * is set, Init subscribes ChargeWithSolarEnergy to both 10-minute MainTimeControler events, and
 * Deinit removes it from both. Charging state and battery fraction are passed to the assigned
 * BaseVehicleScreenController. It also reports whether a power cable is plugged into the device's
 * input hub, and can disconnect one.
 */
using TMPro;

using UltimateSurvival;

using UnityEngine;
using UnityEngine.UI;

using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace UnityStandardAssets.Vehicles.Car
{
    public class LightVehicleBatteryController : BatteryController
    {
        [SerializeField] private BaseVehicleScreenController screenController;
        [SerializeField] private bool isChargingWithSolar;
        [SerializeField] private float valuePerHour;
        public void Init(SinglePowerDevice powerDevice,
        BaseVehicleScreenController screenController)
        {
            // The screen must be assigned before base Init, because Init ends by filling the
            // battery, which calls ShowOnScreen.
            this.screenController = screenController;
            Init(powerDevice);
        }



        public override void Init(SinglePowerDevice powerDevice)
        {
            base.Init(powerDevice);
            if (isChargingWithSolar)
            {
                MainTimeControler.after10MinuteUpdateEvent += ChargeWithSolarEnergy;
                MainTimeControler.forceAfter10MinuteEvent += ChargeWithSolarEnergy;
            }
        }

        private void ChargeWithSolarEnergy()
        {
            if (MainTimeControler.powerManager.canProduceEnergy)
            {
                float oldVal = GetBatteryLevel();
                // Each 10-minute tick adds one sixth of valuePerHour: 12 per hour gives 2 per
                // tick, or a stored 1 with a multiplier of 2. The event reports the actual change
                // in shown units.
                SetBatteryLevel(currentEnergyInRover + currentEnergyInBatteries + (batteryUpgradeUnlocked ? (valuePerHour / 6) / batteryUpgradeMultiplier : valuePerHour / 6), true);
                MonoSingleton<GameEvents>.Instance.CallOnVehicleGetPower(vehicleType, batteryUpgradeUnlocked ? (GetBatteryLevel() - oldVal) * batteryUpgradeMultiplier : GetBatteryLevel() - oldVal);
            }
        }

        public bool IsPowerPlugConnected()
        {
            // Returns false when the cable list is null or empty.
            return powerDevice.inHub.pluggedDragCable != null ? powerDevice.inHub.pluggedDragCable.Count > 0 : false;
        }

        public void DisconnectCable()
        {
            if (powerDevice.inHub.pluggedDragCable != null)
            {
                // Only the first non-null cable is disconnected.
                foreach (PowerDragCable cable in powerDevice.inHub.pluggedDragCable)
                {
                    if (cable != null)
                    {
                        cable.disconnectAutomatically();
                        break;
                    }

                }
            }
        }

        public override void Deinit()
        {
            base.Deinit();
            if (isChargingWithSolar)
            {
                MainTimeControler.after10MinuteUpdateEvent -= ChargeWithSolarEnergy;
                MainTimeControler.forceAfter10MinuteEvent -= ChargeWithSolarEnergy;
            }
        }

        public override bool CanDrive()
        {
            return base.CanDrive();
        }

        protected override void SetProcessCharge(bool value)
        {
            base.SetProcessCharge(value);
            screenController.OnProcessCharge(value);
        }

        protected override void ShowOnScreen()
        {
            base.ShowOnScreen();
            if (screenController != null)
            {
                // Equals level divided by max: a level of 30 with a max of 120 gives 1 - 90/120 =
                // 0.25.
                screenController.OnBatteryChange(1 - (MaxBatteryWorkingTime - currentBatteryLevel) / MaxBatteryWorkingTime);
            }
        }
    }
}
