/*
 * Ends a jetpack flight when the jetpack's colliders touch solid geometry, and drops the item.
 * Awake makes them ignore the local player's own collider. Above speed 7 the dropped jetpack is
 * swapped for drag-builder parts, with a fraction that shrinks as speed rises; at lower speed it
 * is dropped whole. In both cases the dropped body's speed is damped for several physics steps.
 * The equipped item is then cleared even when the player was not flying.
 */
using Evlemex.OccupyMars.DragBuilder;
using System.Collections;
using UltimateSurvival; 
using UltimateSurvivalMod;
using UnityEngine;

/// <summary>
/// The script is attached to jetpack collider. 
/// Jetpack throw the player out and damage so strongly if he had breake while soaring.
/// Damage depends on speed.
/// </summary>
public class JetpackCollider : MonoBehaviour
{
    /// <summary>
    /// Stops the jetpack from colliding with the player who wears it.
    /// </summary>
    private void Awake()
    {
        Collider col  = GameController.LocalPlayer.GetComponent<Collider>();
        
        foreach(Collider thisCol in this.GetComponents<Collider>())
        {
            Physics.IgnoreCollision(thisCol, col);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Other triggers are ignored, so only solid colliders end the flight.
        if (other.isTrigger)
            return;

        if (GameController.LocalPlayer.Fly.Active)
        {
            GameController.LocalPlayer.Fly.TryStop();
            // Speed is read right after TryStop.
            float curSpeed = GameController.LocalPlayer.Velocity.Get().magnitude;
            SavableItem toDrop = GameController.LocalPlayer.EquippedItem.Get();
            if (curSpeed > 7)
            {
                if (toDrop != null)
                {
                    // The item is first dropped as a pickup, then that pickup is swapped for a
                    // DragBuilder. The pickup is removed from the manager and destroyed.
                    GameObject itemPickup = InventoryController.Instance.Try_DropItemGameObj(toDrop, null, 1f, false);
                    ItemPickup fakePickup = itemPickup.GetComponentInChildren<UltimateSurvival.ItemPickup>(true);
                    DragBuilder beacon = fakePickup.swapToDragBuilder();
                    fakePickup.useItemPickupSave = false;
                    PickableItemsManager.Remove(fakePickup);
                    Destroy(itemPickup);
                    // The fraction is 1 - (speed - 7) / 13, clamped to between 0 and 1. Speed 7
                    // gives 1, 13.5 gives 0.5, and 20 or more gives 0.
                    beacon.createPart(Mathf.Clamp(1f - (curSpeed - 7) / 13, 0f, 1f), null);
                    // The coroutine runs on GameController.Instance, so it keeps going after this
                    // object is deactivated by the unequip below.
                    GameController.Instance.StartCoroutine(velocityControl(beacon.GetComponent<Rigidbody>()));
                    GameControllerSecond.hotbar.m_HotbarContainer.TryRemoveItem(toDrop);
                }
            }
            else
            {
                if (toDrop != null)
                {
                    GameObject itemPickup = InventoryController.Instance.Try_DropItemGameObj(toDrop, null, 1f, false);
                    GameController.Instance.StartCoroutine(velocityControl(itemPickup.GetComponentInChildren<Rigidbody>(true)));
                    GameControllerSecond.hotbar.m_HotbarContainer.TryRemoveItem(toDrop);
                }
            }
        }

        // Runs on every solid contact, whether or not the player was flying.
        GameController.LocalPlayer.ChangeEquippedItem.Try(null, true);
    }

    /// <summary>
    /// Runs 11 fixed steps, with counter going from 0 to 10, and halves any velocity above 6. For
    /// example, 20 becomes 10, then 5, and is then left alone.
    /// </summary>
    IEnumerator velocityControl(Rigidbody rigid)
    {
        int counter = 0;
        while(counter <= 10)
        {
            if (rigid.velocity.magnitude > 6f)
            {
                rigid.velocity = new Vector3(rigid.velocity.x / 2f, rigid.velocity.y / 2f, rigid.velocity.z / 2f);
            }
            yield return new WaitForFixedUpdate();
            counter++;
        }
    }
}
