/*
 * Tells the CO2 scrubber after every board state change whether it may run, passing true only for
 * an installed, unbroken board.
 */
using Evlemex.OccupyMars.States;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class CO2ScrubberBoardController : ChangePanelBoardController
    {
        public CO2Scrubber co2Scrubber;

        protected override void SetBoardState()
        {
            base.SetBoardState();
            co2Scrubber.onBoardChange(isInstalled && !isBroken == true ? true : false);
        }
    }
}
