/*
 * Drops contacts with any object carrying RockStats, ItemPickup, RockDestroyer2 or
 * GrabbableObject, so only other colliders reach the base filter and the helper.
 */
using UnityEngine;

public class CrainManipulationColiderIgnoreRock : CrainManipulationColider
{
    protected override void OnTriggerEnter(Collider other) {
        if(!other.GetComponent<RockStats>() && !other.GetComponent<UltimateSurvival.ItemPickup>() && !other.GetComponent<RockDestroyer2>() && !other.GetComponent<GrabbableObject>()) {
            base.OnTriggerEnter(other);
        }
    }
    protected override void OnTriggerExit(Collider other) {
        // Exit repeats the enter test exactly; if the two differed, a direction flag could stay
        // set after the contact ends.
        if(!other.GetComponent<RockStats>() && !other.GetComponent<UltimateSurvival.ItemPickup>() && !other.GetComponent<RockDestroyer2>() && !other.GetComponent<GrabbableObject>()) {
            base.OnTriggerExit(other);
        }
    }
}
