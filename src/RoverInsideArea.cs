/*
 * Rover interior area with fixed radiation protection, open whenever its door is.
 */
using UnityEngine;

public class RoverInsideArea : InsideArea
{
    public override float RadiationProtection => 65;
    [SerializeField] RoverDoor roverDoor;

    public override bool DoorOpened()
    {
        return roverDoor.Open;
    }
}
