using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fires its events the first time the player walks into the trigger. eventsTriggered records that
/// it fired; clearing it arms the trigger again.
/// </summary>
public class SimpleTriggerEvent : MonoBehaviour
{
    public bool eventsTriggered;

    [SerializeField]
    private UnityEvent events = new UnityEvent();

    private void OnTriggerEnter(Collider other)
    {
        if (eventsTriggered || !other.gameObject.CompareTag("Player") || !other.gameObject.GetComponent<CCDrivenController>())
            return;

        eventsTriggered = true;
        events.Invoke();
    }
}
