/*
 * Specialises the go-to-vehicle Spotty state for the Mars truck. It finds the truck enabler
 * lazily, targets its robot door when the robot is not already in, and plays the truck jump-in
 * animation. It hands the vehicle to the InMarsTruck state both when it switches to it and on
 * exit.
 */
using UnityEngine;

public class GoMarsTruckState : GoVehicleStateAbstract
{
    private MarsTruckEnabler _enabler;
    
    /// <summary>
    /// Cached after the first FindObjectOfType; a null result is searched for again on the next
    /// access.
    /// </summary>
    private MarsTruckEnabler Enabler
    {
        get 
        {
            if (_enabler == null)
            {
                _enabler = UnityEngine.Object.FindObjectOfType<MarsTruckEnabler>();
            }
            return _enabler;
        }
    }

    public GoMarsTruckState(SpottyAI spottyAI) : base(spottyAI)
    {
        this.stateDisplayName = Language.Get(KeyTranslation.SpottyGoRoverState);
        isCanRecharge = false;
    }

    protected override void PlayGetInAnimation()
    {
        spottyAI.PlayAnimation(1f, "Spotty|JumpIntoMarsTruck", false, false);
        base.PlayGetInAnimation();
    }

    protected override System.Type InVehicle(IVehicleEnablerSpottySupport vehicle)
    {
        spottyAI.InMarsTruck.Rover = vehicle;
        // Returns the in-truck state's type, so the state machine moves to it.
        return spottyAI.InMarsTruck.GetType();
    }

    protected override IVehicleEnablerSpottySupport GetRover()
    {
        if (!Enabler.IsRobotIn)
        {
            // When the robot is already in, roverDoor keeps whatever door the base state had.
            roverDoor = Enabler.spottyRobotDoor;
        }
        return Enabler;
    }

    protected override void VehicleOnStateExit()
    {
        spottyAI.InMarsTruck.Rover = rover;
        spottyAI.InMarsTruck.OnStateExit();
    }
}
