/*
 * Inside area for a capsule whose open state follows the capsule door; on start it restores the
 * oxygen store from its last stored value.
 */
using UltimateSurvival;
using UnityEngine;

public class CapsuleInsideArea : InsideArea
{

    [SerializeField] UltimateSurvival.Building.Door capsuleDoor;
    void Start()
    {
        OxygenDevice.setActualStore(OxygenDevice.lastStoredValue);
    }

    public override bool DoorOpened()
    {
        return capsuleDoor.Open;
    }
}
