/*
 * A serialisable ES2 snapshot of a power device: the base carries the day and night rates, and
 * this adds the disabled flag.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class SinglePowerDeviceES2 : BaseSingleDeviceES2
    {
        public bool isDisabled;
        public SinglePowerDeviceES2()
        {

        }
        public SinglePowerDeviceES2(SinglePowerDevice device) : base(device.valuePerHour, device.valuePerHourNight)
        {
            isDisabled = device.isDisabled;
        }
    }
}
