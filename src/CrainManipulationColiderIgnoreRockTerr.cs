/*
 * Combines both filters: contacts on the MAPMAGIC layer and with objects carrying RockStats,
 * ItemPickup, RockDestroyer2 or GrabbableObject are dropped, and the rest pass through the base
 * class to the helper.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class CrainManipulationColiderIgnoreRockTerr : CrainManipulationColider
{
    protected override void OnTriggerEnter(Collider other) {
        if(other.gameObject.layer != Values.LayerValue.MAPMAGIC &&!other.GetComponent<RockStats>() && !other.GetComponent<UltimateSurvival.ItemPickup>() && !other.GetComponent<RockDestroyer2>() && !other.GetComponent<GrabbableObject>()) {
            base.OnTriggerEnter(other);
        }
    }
    /// <summary>
    /// Uses the same test as on enter, so every reported exit matches a reported enter.
    /// </summary>
    protected override void OnTriggerExit(Collider other) {
        if(other.gameObject.layer != Values.LayerValue.MAPMAGIC &&!other.GetComponent<RockStats>() && !other.GetComponent<UltimateSurvival.ItemPickup>() && !other.GetComponent<RockDestroyer2>() && !other.GetComponent<GrabbableObject>()) {
            base.OnTriggerExit(other);
        }
    }
}
