/*
 * Trigger component that latches true the first time a collider tagged Player on the
 * WheelsColiderIgnore layer enters, calling UnlockRoverTool with 2 on that same entry; nothing
 * clears the flag after Start.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

public class RoverEntryCheck : MonoBehaviour {
    private bool isPlayerEntered;
    public bool IsPlayerEntered { get => isPlayerEntered; }

    private void Start() {
        isPlayerEntered = false;
    }

    private void OnTriggerEnter(Collider other) {            
        if (other.CompareTag("Player") && !isPlayerEntered && other.gameObject.layer == LayerMask.NameToLayer("WheelsColiderIgnore")) {
            isPlayerEntered = true;
            BlockToolUpgrade.instance.UnlockRoverTool(2);
        }
    }
}
