/*
 * Adapts the shared vehicle-boarding state to the rover. It supplies the rover to board, the
 * jump-in animation, and the InRover state to switch to once Spotty is inside.
 */
using UltimateSurvival;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty goes to rubik rover
    /// Is changed when Spotty receives order to go to rubik rover
    /// </summary>
    public class GoRoverState : GoVehicleStateAbstract
    {
        public GoRoverState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyGoRoverState);
            // isCanRecharge is false, so the base update unplugs Spotty before it heads to the
            // rover.
            this.isCanRecharge = false;
        }

        protected override void PlayGetInAnimation()
        {
            spottyAI.PlayAnimation(1, "Spotty|JumpRoverVertical", false);
            base.PlayGetInAnimation();
        }

        /// <summary>
        /// Hands the vehicle to InRover before returning that state's type, so the next state knows
        /// which rover it rides.
        /// </summary>
        protected override System.Type InVehicle(IVehicleEnablerSpottySupport vehicle)
        {
            spottyAI.InRover.Rover = vehicle;
            return spottyAI.InRover.GetType();
        }

        /// <summary>
        /// Reads the rover from the CrainManipulation singleton and records its door only when no
        /// robot is inside. The enabler is returned even when it is occupied or null, and the base
        /// class decides what to do with that.
        /// </summary>
        protected override IVehicleEnablerSpottySupport GetRover()
        {
            RoverEnabler roverEnabler = MonoSingleton<CrainManipulation>.Instance._roverEnabler;
          
            if (roverEnabler != null)
            {
                if (!roverEnabler.IsRobotIn)
                {
                    roverDoor = roverEnabler.roverDoor;
                }
            }

            return roverEnabler;
        }

        /// <summary>
        /// Runs InRover's exit logic with this state's rover when boarding is abandoned.
        /// </summary>
        protected override void VehicleOnStateExit()
        {
            spottyAI.InRover.Rover = rover;
            spottyAI.InRover.OnStateExit();
        }
    }
}
