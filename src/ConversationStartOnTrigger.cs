/*
 * Starts a conversation through the assigned Monitor2 when a collider tagged Player enters this
 * object's trigger.
 */
using UnityEngine;

public class ConversationStartOnTrigger : MonoBehaviour
{
    [SerializeField] private Monitor2 dialogueControllerMonitor;

    UltimateSurvival.PlayerEventHandler playerEventHandler;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // The handler comes from GameController.LocalPlayer, not from the collider that
            // entered.
            dialogueControllerMonitor.OnInteract(UltimateSurvival.GameController.LocalPlayer.GetComponent<UltimateSurvival.PlayerEventHandler>());
        }
    }
}
