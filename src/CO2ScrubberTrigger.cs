/*
 * Tracks whether the player stands inside a CO2 scrubber's trigger volume. Entering turns the
 * scrubber's outlines on and registers this trigger in GameControllerSecond's
 * actualCO2ScrubberTriggers list; leaving turns them off and unregisters it.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;
public class CO2ScrubberTrigger : MonoBehaviour
{
    public Door door;
    public CO2Scrubber cO2Scrubber;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
        {
            cO2Scrubber.toogleOutlines(true);
            // The Contains check keeps the list free of duplicates if enter fires again before
            // exit.
            if (!MonoSingleton<GameControllerSecond>.Instance.actualCO2ScrubberTriggers.Contains(this))
                MonoSingleton<GameControllerSecond>.Instance.actualCO2ScrubberTriggers.Add(this);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
        {
            cO2Scrubber.toogleOutlines(false);
            MonoSingleton<GameControllerSecond>.Instance.actualCO2ScrubberTriggers.Remove(this);
        }
    }

    private void OnDestroy()
    {
        // Removal is skipped when the singleton instance evaluates false.
        if (MonoSingleton<GameControllerSecond>.Instance)
            MonoSingleton<GameControllerSecond>.Instance.actualCO2ScrubberTriggers.Remove(this);
    }
}
