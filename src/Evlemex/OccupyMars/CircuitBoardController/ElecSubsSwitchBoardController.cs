/*
 * Base for boards that switch a distribution: the list holds per-channel values saved while the
 * board is not working, so they can be restored on repair.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class ElecSubsSwitchBoardController : ChangePanelBoardController
    {
        public List<float> RealValueDistribution
        {
            get { return realValueDistribution; }
            set { realValueDistribution = value; }
        }
        protected List<float> realValueDistribution = new List<float>();
    }
}
