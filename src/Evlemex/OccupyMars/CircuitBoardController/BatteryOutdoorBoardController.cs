using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class BatteryOutdoorBoardController : ElecSubsSwitchBoardController
    {
        [SerializeField]
        protected BatteryContainer batteryContainer;

        /// <summary>
        /// A working, installed board restores the output saved earlier. A removed or broken board
        /// saves the current output as the single entry, unless one is saved already, and drops the
        /// battery output to zero.
        /// </summary>
        protected override void SetBoardState()
        {
            base.SetBoardState();
            if (this.isBroken == false)
            {
                if (this.isInstalled == true)
                {
                    if (realValueDistribution.Count > 0)
                    {
                        batteryContainer.valuePowerOut = realValueDistribution[0];
                        batteryContainer.panelSwitch.updateInValue();
                        // Clearing after restoring means a later call leaves the output alone.
                        realValueDistribution.Clear();
                    }
                }
                else
                {
                    // Only the first stop saves the output, so a second one does not save the zero.
                    if (realValueDistribution.Count == 0)
                    {
                        realValueDistribution.Add(batteryContainer.valuePowerOut);
                    }
                    batteryContainer.valuePowerOut = 0;
                    batteryContainer.panelSwitch.updateInValue();
                }
            }
            else
            {
                if (realValueDistribution.Count == 0)
                {
                    realValueDistribution.Add(batteryContainer.valuePowerOut);
                }
                batteryContainer.valuePowerOut = 0;
                batteryContainer.panelSwitch.updateInValue();
            }
        }
    }
}
