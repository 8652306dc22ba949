/*
 * Tells the quest singleton the first time a Player-tagged collider enters, then disables its own
 * collider so the trigger fires only once.
 */
using UltimateSurvival;
using UnityEngine;

public class GoToTheRocketTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.RocketTriggerEntered();
            GetComponent<Collider>().enabled = false;
        }
	}
}
