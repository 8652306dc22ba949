/*
 * Lets the player pick up a rock and receive a random item from ItemsToAdd. On interaction the
 * item is looked up in the inventory database, and a stack of one or two is tried in the main
 * inventory, then the hotbar. On success it reports resource changes, posts a notification and
 * destroys this object; on failure it plays a full-inventory alert at most once every two seconds.
 * The raycast handlers show a pick-up prompt in the first crosshair message while nothing is being
 * dragged.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Utils.Keys;

public class RocksPickup : InteractableObject
{
    [SerializeField]
    public List<string> ItemsToAdd;

    public override void OnInteract( PlayerEventHandler player)
    {
        

        PickUp();

        


        // Destroy only takes effect at the end of the frame, so the base handler still runs after
        // a successful pickup.
        base.OnInteract(player);
    }

    void PickUp()
    {

        
        // ItemsToAdd must hold at least one name. An integer Random.Range excludes its upper
        // bound, so every index in the list can be chosen and the stack size below is 1 or 2.
        string ItemName = ItemsToAdd[Random.Range(0, ItemsToAdd.Count)];
        InventoryController controller = MonoSingleton<InventoryController>.Instance;
        ItemContainer mainContainer = controller.mainInventory;
        ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;

        ItemData item;

        // If the database is missing or has no item of that name, nothing is added and the rock
        // stays.
        if (database && database.FindItemByName(ItemName, out item))
        {
            SavableItem savableItem = new SavableItem(item, Random.Range(1,3), null);
            bool itemAdded = mainContainer.TryAddItem(savableItem);

            if (!itemAdded) {
                itemAdded = controller.hotbar.m_HotbarContainer.TryAddItem(savableItem);
            }

            if (itemAdded)
            {
                if (savableItem.ItemData.Category == "Resource")
                {
                    MonoSingleton<GameEvents>.Instance.CallOnResourceChange(savableItem.Name.GetRockResourceByItemName(), savableItem.CurrentInStack, false);
                }


                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(savableItem.ItemData, savableItem.CurrentInStack), Values.NotificationValue.LOW_PRIORITY);

                Destroy(base.gameObject);
                return;
            }
            else
            {
                // The last-message time lives on the shared NotificationController, so other
                // full-inventory alerts count toward the same two-second gap.
                if (MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2.0f < Time.time)
                {
                    MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                    MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38], 0.0f);
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red);
                }
            }

            
        }
        
    }


    public override void OnRaycastStart( PlayerEventHandler player, bool allowInteraction )
    {
        if (GameController.LocalPlayer.DragObject.Active ||
            GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        // The base call always receives true, while the prompt's appearance still follows the real
        // allowInteraction value.
        base.OnRaycastStart(player, true);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.PickUp));
    }

    public override void OnRaycastUpdate( PlayerEventHandler player, bool allowInteraction )
    {
        if (GameController.LocalPlayer.DragObject.Active ||
            GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        base.OnRaycastUpdate(player, true);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.PickUp));
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }

}
