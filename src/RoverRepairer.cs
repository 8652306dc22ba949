/*
 * When the repaired object reaches maximum HP, it hands itself to rovEnabler.repair.
 */
using UnityEngine;
using UltimateSurvival;

public class RoverRepairer : ObjectRepairer
{
    public BaseVehicleEnabler rovEnabler;

    public override void doSomethingOnMaxHP()
    {
        rovEnabler.repair(this);
    }
}
