/*
 * Destroys any item pickup whose collider, or a parent of that collider, enters this trigger,
 * after first stopping the local player's drag.
 */
using UnityEngine;
using UltimateSurvival;

public class TrashBin : MonoBehaviour
{
    private ItemPickup dropedItem = null;

    private void OnTriggerEnter(Collider other)
    {
        if(dropedItem = other.transform.GetComponentInParent<ItemPickup>())
        {
            GameController.LocalPlayer.DragObject.TryStop();
            Destroy(dropedItem.gameObject);
        }
    }
}
