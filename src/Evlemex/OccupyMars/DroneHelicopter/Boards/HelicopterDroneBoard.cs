/*
 * Hands this board to the drone only while it is installed and not broken, and null otherwise.
 * This happens at Awake and again whenever the base class re-evaluates board state.
 */
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.DroneHelicopter.Boards;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Boards
{
    public class HelicopterDroneBoard : BoardController, IBoard
    {
        [Header("Additional")]
        [SerializeField]
        private HelicopterDrone drone;

        public float Condition
        {
            get => structureHPPercent;
        }
        
        public bool Usable
        {
            get => isInstalled && !isBroken;
        }

        protected virtual void Awake()
        {
            if (drone != null)
            {
                drone.OnBoardConnect(Usable ? this : null);
            }
        }

        protected override void SetBoardState()
        {
            // Usable is read after the base update, so the drone receives whatever state that
            // update leaves.
            base.SetBoardState();

            drone.OnBoardConnect(Usable ? this : null);
        }
    }
}
