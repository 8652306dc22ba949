using UnityEngine;

/// <summary>
/// Shows the tutorial end screen when a collider with the configured tag, "Player" by default,
/// enters this trigger.
/// </summary>
public class OnTriggerActivateObject : TutorialEndScreen_ActivateObject
{
    [SerializeField] string activateOnTag = "Player";

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(activateOnTag))
        {
            ActivateTutorialEndScreen();
        }
    }
}
