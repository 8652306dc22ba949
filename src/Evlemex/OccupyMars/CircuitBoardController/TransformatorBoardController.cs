using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class TransformatorBoardController : ElecSubsSwitchBoardController
    {
        [SerializeField] protected PowerContainer powerContainer = null;

        /// <summary>
        /// When the board stops working, the current power distribution is stored (if nothing is stored yet) and every channel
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
                        powerContainer.distributionChanged(i, realValueDistribution[i]);
                    }
                    realValueDistribution.Clear();
                }
                else
                {
                    if (realValueDistribution.Count == 0)
                        realValueDistribution.AddRange(powerContainer.valueDistribution);
                    for (int i = 0; i < realValueDistribution.Count; i++)
                    {
                        powerContainer.distributionChanged(i, 0);

                    }
                }
            }
            else
            {
                if (realValueDistribution.Count == 0)
                    realValueDistribution.AddRange(powerContainer.valueDistribution);
                for (int i = 0; i < realValueDistribution.Count; i++)
                {
                    powerContainer.distributionChanged(i, 0);

                }
            }
        }
    }
}
