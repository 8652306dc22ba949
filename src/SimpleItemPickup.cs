/*
 * A pickup that moves its item straight into the inventory on interact. When aimed at outside a
 * vehicle, it shows the item's name, with the translated "Small" and "Rock" around resource names
 * and a count for stacks above 1. A successful add fires the pick events, plays a sound, posts a
 * console notification, removes the save entry and runs DoAfterPickUp. It then either destroys the
 * pickup or keeps and re-saves whatever did not fit. A failed add shows a full-inventory message
 * at most once every 2 seconds.
 */
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class SimpleItemPickup : ItemPickup
{
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        // Inside a vehicle neither the base prompt nor the message is shown.
        if(GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        base.OnRaycastStart(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        if (ItemToAdd.ItemData.Category == "Resource")
        {
            GameController.Crossair.listOfMessages[0].SetText(
            Language.Get(KeyTranslation.Small) + " " + ItemToAdd.TranslationName + " " + Language.Get(KeyTranslation.Rock) + ((ItemToAdd.CurrentInStack > 1) ?
            " x " + ItemToAdd.CurrentInStack.ToString() : ""));
        }
        else
        {
            GameController.Crossair.listOfMessages[0].SetText(
            ItemToAdd.TranslationName + ((ItemToAdd.CurrentInStack > 1) ?
            " x " + ItemToAdd.CurrentInStack.ToString() : ""));
        }
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        base.OnRaycastUpdate(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        // The prompt is hidden and its text emptied when the player looks away.
        GameController.Crossair.listOfMessages[0].SetText("");
    }


    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        //if is grabbable to inventory etc
        if (m_PickupMethod == PickupMethodType.None || !ItemToAdd) return;


        //take to inventory

        DetachParent();
        // Detaching before saving the parent state, and before any destroy, keeps the pickup from
        // being destroyed along with its former parent.
        ItemParentSaverOnInteract();

        // The interface click plays before the add attempt, so it is heard even when the inventory
        // is full.
        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5, false);
        if (AddToInventory(out int amountAdded))
        {
            GameEvents.Instance.CallOnItemPick(m_DefaultItem);
            GameEvents.Instance.CallOnCPickup(m_DefaultItem, (ulong)amountAdded);
  
            // A configured destroy sound replaces the default pickup sound.
            if (m_OnDestroySound) GameController.Audio.Play2D(m_OnDestroySound, m_OnDestroyVolume);
            else PlaySound();

            NotificationController.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(this.ItemToAdd.ItemData, amountAdded));

            if (useItemPickupSave) PickableItemsManager.Remove(this);

            DoAfterPickUp.Invoke();


            // With 10 in the stack and 6 added, 4 stay on the ground and are saved again; the
            // return keeps the object alive.
            if (amountAdded < ItemToAdd.CurrentInStack)
            {
                ShowFullInventoryMessage();
                ItemToAdd.CurrentInStack -= amountAdded;
                initSave();
                    return;
            }


            // The whole stack was taken, so the designated object or this object is destroyed.
            Destroy(destroingObjAfterPickUp ? destroingObjAfterPickUp : gameObject);
            return;
        }

        // This line is reached only when nothing was added, and the 2-second throttle stops the
        // message from repeating on each press.
        if (NotificationController.Instance.LastFullInventoryMessageTime + 2f < Time.time)
            ShowFullInventoryMessage();
    }

    public override void OnInteractHold(PlayerEventHandler player)
    {
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        ItemParentSaverOnInteract();
    }
}
