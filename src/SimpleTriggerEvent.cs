using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A scripted event of the destroyed base: the first time the player walks into its trigger it runs its
/// events and remembers that it did (eventsTriggered), until a checkpoint respawn resets it.
/// </summary>
public class SimpleTriggerEvent : MonoBehaviour
{
    public bool eventsTriggered;
    [SerializeField] private UnityEvent onTriggered = new UnityEvent();

    private void OnTriggerEnter(Collider other)
    {
        if (eventsTriggered || !other.CompareTag("Player"))
            return;
        eventsTriggered = true;
        onTriggered.Invoke();
    }
}
