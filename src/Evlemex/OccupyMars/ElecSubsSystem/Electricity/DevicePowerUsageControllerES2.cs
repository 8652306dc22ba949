/*
 * Save record for a DevicePowerUsageController, holding whether it was activated or waiting for
 * power, plus its day and night usage per hour.
 */
namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class DevicePowerUsageControllerES2
    {
        public bool waitsForEnoughPower;
        public bool isUsingPower;
        public bool isActivated;
        public float dayPowerUsage;
        public float nightPowerUsage;
        public DevicePowerUsageControllerES2() { }
        public DevicePowerUsageControllerES2(DevicePowerUsageController controller, IPoweredDevice device)
        {
            // With state None, both flags stay false, so loading deactivates the device.
            if (controller.CurrentStateName != DevicePowerUsageController.State.None)
            {
                waitsForEnoughPower = controller.CurrentStateName == DevicePowerUsageController.State.NotEnoughPower;
                isActivated = controller.CurrentStateName == DevicePowerUsageController.State.Activated;
            }
            else {
                waitsForEnoughPower = false;
                isActivated = false;
            }
           
            dayPowerUsage = controller.ElectricityUsedPerHourDay;
            nightPowerUsage = controller.ElectricityUsedPerHourNight;
        }
    }
}
