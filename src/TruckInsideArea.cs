/*
 * Reports the truck's interior as open when at least one of its listed vehicle doors is open; an
 * empty door list counts as closed.
 */
using Evlemex.OccupyMars;
using Pyramid.SignalSystem;
using System.Collections.Generic;
using UnityEngine;

public class TruckInsideArea : InsideArea
{
    [SerializeField]
    private List<VehicleDoor> doors;

    public override bool DoorOpened()
    {
        foreach (var door in doors)
        {
            if (door.Open)
            {
                return true;
            }
        }
        return false;
    }
}
