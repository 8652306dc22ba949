/*
 * Trigger component whose flag becomes true once any collider on the pickup layer enters it; this
 * class never clears it again.
 */
using UnityEngine;
using UltimateSurvival;
using Species;
using Evlemex.OccupyMars.Utils.Keys;

public class ShredderEntryCheck : MonoBehaviour {
    private bool isItemDestroyed;
    public bool IsItemDestroyed { get => isItemDestroyed; }

    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.layer == Values.LayerValue.PICKUP) {
            isItemDestroyed = true;
        }
    }
}
