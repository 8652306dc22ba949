/*
 * Declares an InteractableObject field and a trigger-enter handler with no body.
 */
using MapMagic;
using UltimateSurvival;
using UnityEngine;

public class ItemTeleporter : MonoBehaviour
{
    private InteractableObject obj;

    private void OnTriggerEnter(Collider other)
    {
    }
}
