using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class PumpStationBoardController : ElecSubsSwitchBoardController
    {
        [SerializeField] protected WaterContainer WaterContainer = null;

        /// <summary>
        /// When the board stops working, the current water distribution is stored (if nothing is stored yet) and every channel
        /// is set to 0. On a working install the stored values are reapplied and the store is
        /// cleared. With nothing stored, no channel changes.
        /// </summary>
        protected override void SetBoardState()
        {
            base.SetBoardState();
            if (!isBroken)
            {
                if (isInstalled)
                {
                    for (int i = 0; i < realValueDistribution.Count; i++)
                    {
                        WaterContainer.distributionChanged(i, realValueDistribution[i]);
                    }
                    realValueDistribution.Clear();
                }
                else
                {
                    if (realValueDistribution.Count == 0)
                    {
                        realValueDistribution.AddRange(WaterContainer.valueDistribution);
                    }
                    for (int i = 0; i < realValueDistribution.Count; i++)
                    {
                        WaterContainer.distributionChanged(i, 0);
                    }
                }
            }
            else
            {
                if (realValueDistribution.Count == 0)
                {
                    realValueDistribution.AddRange(WaterContainer.valueDistribution);
                }
                for (int i = 0; i < realValueDistribution.Count; i++)
                {
                    WaterContainer.distributionChanged(i, 0);
                }
            }
        }
    }
}
