/*
 * One of a paired set of triggers: when a Player-tagged collider enters, this point becomes the
 * last entered and its partner is cleared.
 */
using UnityEngine;

public class AirlockInOutRoomPoint : MonoBehaviour
{
    public AirlockInOutRoomPoint secondPoint;
    public bool lastEnter;
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            secondPoint.lastEnter = false;
            lastEnter = true;

        }
    }
}
