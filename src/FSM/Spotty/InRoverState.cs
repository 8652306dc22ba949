/*
 * Handles Spotty leaving the rover, as a specialisation of the shared in-vehicle state.
 * OutOfVehicle names the next state once GoRover no longer reports Spotty inside.
 * TryGetOutFromRover waits out a delay and any jump-in animation still playing, then calls
 * GetOutFromVehicle when the state machine has moved away from both rover states.
 * GetOutFromVehicle relabels the task, opens the door if needed and plays the get-out animation.
 */
using System.Collections;
using UltimateSurvival;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty gets out of rubik rover
    /// Is changed when Spotty receives order to get out of rubik rover
    /// </summary>
    public class InRoverState : InVehicleStateAbstract
    {
        public InRoverState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyGoOutRoverState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyGoOutRoverTaskDisc);
            this.isCanRecharge = true;
        }

        /// <summary>
        /// Returning null keeps this state active while Spotty is still inside.
        /// </summary>
        protected override System.Type OutOfVehicle()
        {
            if (!spottyAI.GoRover.IsInRover)
            {
                return StateAfterOutOfRover();
            }

            return null;
        }

        protected override void PlayGetOutAnimation()
        {
            Debug.LogError($"=== {GetType()}.PlayGetOutAnimation()");
            spottyAI.PlayAnimation(0, "Spotty|GetOutFromRover", true, true);
        }

        /// <summary>
        /// Waits delay seconds, then waits each frame while layer 0 is still in the jump-in
        /// animation, so the get-out never cuts a jump short.
        /// </summary>
        protected override IEnumerator TryGetOutFromRover(float delay)
        {
            Debug.LogError($"=== {GetType()}.TryGetOutFromRover()");
            yield return new WaitForSeconds(delay);
            while (spottyAI.Animator.GetCurrentAnimatorStateInfo(0).IsName("Spotty|JumpRoverVertical")) yield return null;
            if (FSM.CurrentState != this && FSM.CurrentState != spottyAI.GoRover)
            {
                GetOutFromVehicle();
                yield break;
            }
        }

        /// <summary>
        /// The task text and button go back to GoRover's task name, so the panel offers boarding
        /// again.
        /// </summary>
        protected override void GetOutFromVehicle()
        {
            Debug.LogError($"=== {GetType()}.GetOutFromVehicle()");
            if (taskText != null)
            {
                taskText.text = spottyAI.GoRover.TaskDisplayName;
                (spottyAI.RobotType as RobotTask.SpottyType).SetButtonName(this, spottyAI.GoRover.TaskDisplayName);
            }

            // The door is forced open as the local player only when it is closed, so Spotty has a
            // way out.
            if (!rover.RoverDoor.Open)
            {
                rover.RoverDoor.forceUse(GameController.LocalPlayer, false);
            }

            PlayGetOutAnimation();
        }
    }
}
