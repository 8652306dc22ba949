/*
 * A pickup that shows the item's name when aimed at and, on interact, moves the item into the
 * player's hands after the pickup animation starts. The prompt is skipped inside a vehicle, while
 * a drag part is held or while a buildable is selected. OnInteract cancels any earlier pending
 * pickup and chains two ExecuteAfter stages under one shared token, leading to TakeToHands. For
 * Tool items, TakeToHands first tries the hotbar and selects the slot that holds the item. If the
 * item is not in a hotbar slot, it tries to swap the tool into hotbar slot 5. Non-tools and failed
 * swaps fall back to AddToInventory.
 */
using System;
using System.Threading;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;

public class ItemPickupTool : ItemPickup
{
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if(GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        // The prompt is hidden while a builder part is being dragged or a buildable is selected.
        if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null) return;
        
        base.OnRaycastStart(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        // For a Resource stack of 3 the text reads as the translated "Small", the name, the
        // translated "Rock" and " x 3"; the count suffix appears only when the stack is above 1.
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

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        // The prompt is hidden and its text emptied, so no stale name is shown to the next target.
        GameController.Crossair.listOfMessages[0].SetText("");
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.DragableController.CurrentDragBuilderPart != null || GameController.LocalPlayer.SelectedBuildable.Get() != null) return;
        
        base.OnRaycastUpdate(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        //if is grabbable to inventory etc
        if (m_PickupMethod == PickupMethodType.None || !ItemToAdd) return;

        DetachParent();
        ItemParentSaverOnInteract();

        //Take Animation
        if (PlayerAnimatorController.Instance.IsRepicking)
            PlayerAnimatorController.Instance.TriggerRepick();

        // These inherited fields record when and where the interaction started.
        startingTimeInteract = Time.time;
        playerPositionOnStartInteract = GameController.LocalPlayer.transform.position;
        // Any pending pickup from an earlier press is cancelled, and the new source is stored in a
        // static field shared with DragableObject.
        DragableObject.dragCancellationToken?.Cancel();
        DragableObject.dragCancellationToken = new CancellationTokenSource();

        // TakeToHands is passed to ExecuteAfter.HoldObjectState, and that is in turn passed to
        // ExecuteAfter.Condition, gated on IsPickupAnimationActive; both get the same token, so
        // the next OnInteract can cancel either stage.
        Action action = () =>
        {
            ExecuteAfter.HoldObjectState(() =>
            {
                TakeToHands();
            }, DragableObject.dragCancellationToken.Token);
        };

        ExecuteAfter.Condition(() =>
        {
            return PlayerAnimatorController.Instance.IsPickupAnimationActive;
        }, action, DragableObject.dragCancellationToken.Token);
    }

    private void TakeToHands()
    {
        // The vehicle check is repeated because the player's state can change between the press
        // and this deferred call.
        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return;

        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5, false);

        bool added = false;
        int amountAdded = 0;
        if (ItemToAdd.ItemData.Category == "Tool")
        {
            // On success, the returned reference is used to find the hotbar slot that now holds
            // the item, and that slot is then selected.
            var nonStack = GameControllerSecond.hotbar.m_HotbarContainer.TryAddNonStackableItemItemAndGetRefToHim(ItemToAdd);
            bool findInHotbar = false;
            if (nonStack != null)
            {
                // A non-stackable add counts the whole current stack as added.
                amountAdded = ItemToAdd.CurrentInStack;
                for (int i = 0; i < GameControllerSecond.hotbar.m_HotbarContainer.DragElements.Count; i++)
                {
                    if (GameControllerSecond.hotbar.m_HotbarContainer.DragElements[i].CurrentItem == nonStack)
                    {
                        findInHotbar = true;
                        GameControllerSecond.hotbar.TrySelectSlot(i);
                        break;
                    }
                }
                added = true;
            }

            if (!findInHotbar)
            {
                var mainInventory = InventoryController.Instance.mainInventory;
                var hotbar = InventoryController.Instance.hotbar.m_HotbarContainer;


                // The comments below call hotbar slot 5 the equipment slot; its current item is
                // moved to main inventory to make room for the tool.
                var itemInEquipmentSlot = (hotbar.DragElements[5].CurrentItem);

                // The swap happens only when main inventory accepts the displaced item; otherwise
                // the full-inventory message shows and added stays false, so AddToInventory is
                // tried next.
                if (mainInventory.TryAddItem(itemInEquipmentSlot))
                {
                    findInHotbar = true;
                    //rempve item in equipement slot (item that we throw)
                    hotbar.TryRemoveItem(itemInEquipmentSlot);
                    //add item to equipement slot
                    hotbar.TryAddItem(ItemToAdd);
                    //equipment selectslot
                    Action action = () => GameControllerSecond.hotbar.TrySelectSlot(5);
                    ExecuteAfter.HoldObjectState(action);
                    added = true;
                    // The swap places one item, so amountAdded is 1.
                    amountAdded = 1;
                }
                else
                {
                    ShowFullInventoryMessage();
                }
            }

        }

        // This fallback also covers every non-Tool item.
        if (!added)
        {
            added = AddToInventory(out amountAdded);
        }

        if (added)
        {
            GameEvents.Instance.CallOnItemPick(m_DefaultItem);
            GameEvents.Instance.CallOnCPickup(m_DefaultItem, (ulong)amountAdded);

            if (m_OnDestroySound) GameController.Audio.Play2D(m_OnDestroySound, m_OnDestroyVolume);
            else PlaySound();

            SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[58], 2.0f);

            NotificationController.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(this.ItemToAdd.ItemData, amountAdded));

            if (useItemPickupSave) PickableItemsManager.Remove(this);

            DoAfterPickUp.Invoke();

            // If only part of the stack fit, for example 6 of 10, the stack drops to 4 and is
            // saved again; otherwise the pickup is destroyed.
            if (amountAdded < ItemToAdd.CurrentInStack)
            {
                ShowFullInventoryMessage();
                ItemToAdd.CurrentInStack -= amountAdded;
                initSave();
            }
            else
                Destroy(destroingObjAfterPickUp ? destroingObjAfterPickUp : gameObject);
        }
        else
        {
            // The message is throttled, so it shows at most once every 2 seconds of game time.
            if (NotificationController.Instance.LastFullInventoryMessageTime + 2f < Time.time)
                ShowFullInventoryMessage();
        }

        // This runs whether or not the item was added: dragging is stopped and the drag type is
        // reset.
        GameController.LocalPlayer.DragObject.RemoveStopTryerAll();
        GameController.LocalPlayer.DragObject.ForceStop();
        Action equipementAnimation = () => PlayerAnimatorController.Instance.SetDragType(-1);
        ExecuteAfter.HoldObjectState(equipementAnimation);

    }


    public override void OnInteractHold(PlayerEventHandler player)
    {
    }

    public override void OnInteractEnd(PlayerEventHandler player)
    {
        ItemParentSaverOnInteract();
    }
}
