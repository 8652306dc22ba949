/*
 * Kills the local player by sending its Death message whenever a Player-tagged object collides
 * with this object.
 */
using UltimateSurvival;
using UnityEngine;

public class PrologBarrier : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            GameController.LocalPlayer.Death.Send();
        }
    }
}
