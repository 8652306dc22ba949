/*
 * Trigger listener that sets IsPlayerEntered to true the first time an object tagged Player on the
 * PlayerLayer layer enters. Nothing after Start resets it.
 */
using UnityEngine;

public class PlayerEntryCheck : MonoBehaviour
{
    bool isPlayerEntered;
    public bool IsPlayerEntered { get => isPlayerEntered; }

    void Start()
    {
        isPlayerEntered = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && !isPlayerEntered && other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
        {
            isPlayerEntered = true;
        }
    }
}
