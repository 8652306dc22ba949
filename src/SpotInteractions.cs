using UnityEngine;

/// <summary>
/// Lets the player pet Spotty: while the player stands within its trigger (and this component is
/// enabled) IsCanPet is true.
/// </summary>
public class SpotInteractions : MonoBehaviour
{
    private int playerColliders;

    public bool IsCanPet => enabled && playerColliders > 0;

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<CharacterController>())
        {
            playerColliders++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<CharacterController>() && playerColliders > 0)
        {
            playerColliders--;
        }
    }
}
