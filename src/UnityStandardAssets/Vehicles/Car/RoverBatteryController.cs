/*
 * Battery controller for rovers that mirrors the charge level onto the panel's bars and charging
 * indicators. It raises the energy-lost event when a refresh that invokes events finds the level
 * at exactly zero. It toggles a low-energy error and power-save mode, guarded by a flag so that
 * repeated show or hide calls change nothing.
 */
using System;
using EPOOutline.Example;
using Newtonsoft.Json;
using Evlemex.OccupyMars.Rover;
using UltimateSurvival;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    [Serializable]
    public class RoverBatteryController : BatteryController
    {
        [SerializeField]
        private RoverPanelController panelController;
        [SerializeField]
        private PELLANOR.VehiclePhysics2.VehicleController vehicleController;
        private bool isInLowEnergyMode;
        private RoverBatteryDataES2_V33 batteryDataES2;

        public bool IsInLowEnergyMode => isInLowEnergyMode;

        public override void RefreshBatteryInfo(bool invokeEvent = true)
        {
            base.RefreshBatteryInfo(invokeEvent);
            panelController.setChargingPanelValue();
            // Fires only when events are requested and the level is exactly 0.
            if (invokeEvent && currentBatteryLevel == 0.0f)
            {
                looseAllEnergy?.Invoke();
            }
        }

        protected override void ShowOnScreen()
        {
            base.ShowOnScreen();
            // This equals currentBatteryLevel / MaxBatteryWorkingTime; with max 200 and current
            // 50, every bar is filled to 0.25.
            for (int index = 0; index < panelController.batteryBars.Length; ++index)
                panelController.batteryBars[index].fillAmount = 1f - (MaxBatteryWorkingTime - currentBatteryLevel) / MaxBatteryWorkingTime;
        }

        /// <summary>
        /// The flag makes repeat calls return early, so the notification is added once until
        /// hideLowEnergyError clears it.
        /// </summary>
        public void showLowEnergyError()
        {
            if (isInLowEnergyMode)
                return;
            panelController.addNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.lowEnergy));
            panelController.enablePowerSafeMode();
            isInLowEnergyMode = true;
        }

        public void hideLowEnergyError()
        {
            if (!isInLowEnergyMode)
                return;
            panelController.removeNotification(new RoverPanelController.ErrorRoverNotification(RoverPanelController.ErrorRoverNotification.RoverErrorMsg.lowEnergy));
            panelController.disablePowerSafeMode();
            isInLowEnergyMode = false;
        }

        /// <summary>
        /// After the base update, the charging panel is shown or hidden to match the value.
        /// </summary>
        protected override void SetProcessCharge(bool value)
        {
            base.SetProcessCharge(value);
            this.panelController.ShowChargingPanel(value);
        }
    }
}
