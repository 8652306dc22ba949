/*
 * Sets the shredder's RoverInsideSnapTrigger flag while a Player-tagged collider is inside this
 * trigger. Colliders that carry a CharacterController are ignored, so only the rover's colliders
 * count.
 */
using UnityEngine;

public class BigShredderRoverSnapTrigger : MonoBehaviour
{
	[SerializeField]
	private ShredderBase shredderBase;

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player") && !other.GetComponent<CharacterController>())
		{
			Debug.Log("Rover inside snap trigger");
			shredderBase.RoverInsideSnapTrigger = true;
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player") && !other.GetComponent<CharacterController>())
		{
			Debug.Log("Rover outside snap trigger");
			shredderBase.RoverInsideSnapTrigger = false;
		}
	}
}
