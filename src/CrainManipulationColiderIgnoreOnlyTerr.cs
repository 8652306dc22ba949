/*
 * Drops contacts with objects on the MAPMAGIC layer or carrying an ItemPickup before the base
 * filter runs. Enter and exit use the same test, so the helper's flags stay paired.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class CrainManipulationColiderIgnoreOnlyTerr : CrainManipulationColider
{
    protected override void OnTriggerEnter(Collider other) {
        if(other.gameObject.layer != Values.LayerValue.MAPMAGIC && !other.GetComponent<UltimateSurvival.ItemPickup>()) {
            base.OnTriggerEnter(other);
        }
    }
    protected override void OnTriggerExit(Collider other) {
        if(other.gameObject.layer != Values.LayerValue.MAPMAGIC && !other.GetComponent<UltimateSurvival.ItemPickup>()) {
            base.OnTriggerExit(other);
        }
    }
}
