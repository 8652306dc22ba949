/*
 * Refreshes the elevator's enabler UI after interaction and after every board state change, so it
 * can update twice in one interaction.
 */
using Evlemex.OccupyMars;
using UnityEngine;
using UltimateSurvival;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class ElevatorBoardController : BoardController
    {
        public ElevatorEnablerUI elevatorEnablerUI;

        public override void OnInteract(PlayerEventHandler player)
        {
            base.OnInteract(player);
            elevatorEnablerUI.UpdateUI();
        }

        protected override void SetBoardState()
        {
            base.SetBoardState();
            elevatorEnablerUI.UpdateUI();
        }
    }
}
