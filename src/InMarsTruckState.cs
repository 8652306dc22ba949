using UltimateSurvival;
using UnityEngine;

/// <summary>
/// If the enable/disable needs to be done earlier, an event can be added when the 
/// animation is upcoming or when spotty moves inside the rover.
/// For example, there is no WalkType script enabler in the rover, so it does not enable while spotty is inside. In other rovers, one should expect other errors.
/// One solution is to add an event to the animation and attach an invoke to execute exactly when spotty moves inside the rover.
/// Or add an exact tag and name to a rover, which will disable all necessary scripts. (Will the exact tags be added to all objects?)
/// </summary>
public class InMarsTruckState : InVehicleStateAbstract
{
    public InMarsTruckState(SpottyAI spottyAI) : base(spottyAI)
    {
        stateDisplayName = Language.Get(KeyTranslation.SpottyGoOutRoverState);
        taskDisplayName = Language.Get(KeyTranslation.SpottyGoOutRoverTaskDisc);
        // in rover, the robot is in safety position
        isCanRecharge = true;
    }

    protected override System.Type OutOfVehicle()
    {
        // if the goAway vehicle state, has not jumped, go to other state after
        if (!spottyAI.GoMarsTruck.IsInRover)
        {
            return StateAfterOutOfRover();
        }

        // null keeps this state while spotty is still marked as in the rover.
        return null;
    }

    protected override void PlayGetOutAnimation()
    {
        spottyAI.PlayAnimation(0.0f, "Spotty|GetOutFromMarsTruck", true, true);
    }

    /// <summary>
    /// Wait some seconds and then get out from rover.  
    /// Use coroutine for working correctly when pause applying.
    /// </summary>
    /// <param name="delay">Delay in seconds</param>
    /// <returns></returns>
    protected override System.Collections.IEnumerator TryGetOutFromRover(float delay)
    {
        yield return new WaitForSeconds(delay);

        // wait for update for enter animation
        while (spottyAI.Animator.GetCurrentAnimatorStateInfo(0).IsName("Spotty|JumpIntoMarsTruck"))
        {
            // Polls layer 0 every frame until the jump-in animation has finished.
            yield return null;
        }

        // Gets out only if the state machine has moved to another state. Staying in this state or
        // the go-to-truck state does nothing.
        if (FSM.CurrentState != this && FSM.CurrentState != spottyAI.GoMarsTruck)
        {
            // it is crutch, but there are not better solutions
            GetOutFromVehicle();
            yield break;
        }
    }

    protected override void GetOutFromVehicle()
    {
        Debug.LogError($"=== Spotty task text is not displayed. Spotty button name is not changed.");
        // open door to get in
        if (!rover.RoverDoor.Open)
        {
            // The door is forced open as the local player before the exit animation plays.
            rover.RoverDoor.forceUse(GameController.LocalPlayer, false);
        }

        PlayGetOutAnimation();
    }
}
