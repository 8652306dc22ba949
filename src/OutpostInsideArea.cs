/*
 * Inside area for outposts: temperature follows the unistorm value, radiation protection drops to
 * 0 when radiationUseBlocked is set, the door always reads open and weather effects don't apply.
 */
using UnityEngine;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.Core;

public class OutpostInsideArea : InsideArea
{
    [SerializeField]
    protected bool radiationUseBlocked;
    public override float Temperature => UltimateSurvivalMod.GameControllerSecond.unistorm.Temperature;
    public override float RadiationProtection => radiationUseBlocked ? 0 : base.RadiationProtection;

    public override bool DoorOpened()
    {
        return true;
    }
    public override bool SusceptibleToWeatherEffects()
    {
        return false;
    }
}
