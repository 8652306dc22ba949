/*
 * After the base update, mirrors isInstalled into inInstall, passes both flags to the screen
 * controller, and enables the rover only for an installed, unbroken board.
 */
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class RoverBoardController : BoardController
    {
        [SerializeField] private RoverPanelController screenController;
        public bool inInstall;
        [SerializeField] private RoverEnabler roverEnabler;

        protected override void SetBoardState()
        {
            base.SetBoardState();
            inInstall = isInstalled;

            screenController.OnBoardInitialized(isInstalled, isBroken);
            roverEnabler.OnBoardInitialized(isInstalled && !isBroken);
        }

    }
}
