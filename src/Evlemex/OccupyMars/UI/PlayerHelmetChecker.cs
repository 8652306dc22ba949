/*
 * Keeps the player helmet model in step with the helmet inventory slot. It tracks lastItemName,
 * the helmet last applied to the model, and currentItemName, the helmet now in the slot; an empty
 * string means none. Slot updates only record these names and whether a helmet was added or
 * removed. The model change is played later, when the pipboy event arrives with any value other
 * than "Show". The public swap, crash, add and remove methods update the slot and set the names
 * and flags themselves, so that the next close does not play the change a second time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using MapMagic;
using DG.Tweening;
using UltimateSurvivalMod;
using Steamworks;
using UltimateSurvival.GUISystem;
using TMPro;

namespace Evlemex.OccupyMars.UI
{
    public class PlayerHelmetChecker : MonoBehaviour
    {
        [SerializeField] ItemContainer helmetItemContainer;
        public ItemContainer HelmetItemContainer { get { return helmetItemContainer; } }

        string lastItemName = "";
        string currentItemName = "";
        /// <summary>
        /// True when the slot's occupancy differs from GameControllerSecond.PlayerHasHelmet,
        /// meaning a put-on or take-off animation is due on the next close.
        /// </summary>
        bool changeHelmetStateAfterClose = false;
        bool ignoreNextHelmetSlotUpdate = false;

        /// <summary>
        /// A pipboy event with this value is ignored; every other value counts as a panel close.
        /// </summary>
        string showPipboyMessage = "Show";

        private void Awake()
        {
            GameControllerSecond.helmetGUI.PlayerHelmetChacker = this;
        }

        void Start()
        {
            var gameEvents = MonoSingleton<GameEvents>.Instance;
            gameEvents.OnPipboyRaised += OnPanelClose;
            // Subscribing to the data load lets the saved helmet be read into both names, so it is
            // not treated as a change.
            DataManager.OnLoadDataAfter2xBuildings += SetItemToCheck;


            // Only holder 0 of the container is watched.
            helmetItemContainer.ItemHolders[0].Updated.AddListener(OnHelmetSlotChange);
        }

        private void OnDestroy()
        {
            var gameEvents = MonoSingleton<GameEvents>.Instance;
            gameEvents.OnPipboyRaised -= OnPanelClose;
            DataManager.OnLoadDataAfter2xBuildings -= SetItemToCheck;

            helmetItemContainer.ItemHolders[0].Updated.RemoveListener(OnHelmetSlotChange);
        }

        public void SetHelmetUpdateIgnoreFlag(bool value)
        {
            ignoreNextHelmetSlotUpdate = value;
        }

        private void SetItemToCheck()
        {
            // If neither helmet is present, both names keep their previous values. Exceptions are
            // logged and not rethrown.
            try
            {
                if (helmetItemContainer.HasItem("Broken Space Helmet"))
                {
                    lastItemName = "Broken Space Helmet";
                    currentItemName = "Broken Space Helmet";
                }
                else if (helmetItemContainer.HasItem("Basic Space Helmet"))
                {
                    lastItemName = "Basic Space Helmet";
                    currentItemName = "Basic Space Helmet";
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Change the player helmet model at the right (or opposite) moment, to hide/show the eliment management.
        /// </summary>
        private void OnHelmetSlotChange(ItemHolder itemHolder)
        {
            // The flag suppresses exactly one update and then clears itself.
            if (ignoreNextHelmetSlotUpdate)
            {
                ignoreNextHelmetSlotUpdate = false;
                return;
            }

            // Recomputed on every update, so taking the helmet off and putting it back before
            // closing sets this back to false. Example: PlayerHasHelmet true with an empty slot
            // gives true.
            changeHelmetStateAfterClose = (MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet != helmetItemContainer.ItemHolders[0].HasItem);

            // When both helmets are present, the broken one wins.
            if (helmetItemContainer.HasItem("Broken Space Helmet"))
            {
                currentItemName = "Broken Space Helmet";
            }
            else if (helmetItemContainer.HasItem("Basic Space Helmet"))
            {
                currentItemName = "Basic Space Helmet";
            }
            else
            {
                currentItemName = "";
            }
        }


        /// <summary>
        /// Reacts to a panel being closed.
        /// </summary>
        private void OnPanelClose(string pipboy)
        {
            if (pipboy == showPipboyMessage)
                return;

            // This block copies currentItemName into lastItemName, so the name-swap block below
            // cannot also run on the same close.
            if (changeHelmetStateAfterClose)
            {
                lastItemName = currentItemName;
                changeHelmetStateAfterClose = false;
                PlayerAnimatorController.Instance.ChangeHelmetOverTime(MonoSingleton<PlayerTouchscreen>.Instance.MovingTime, false);
            }

            // This runs only for a swap between two helmets, such as Basic to Broken. Removing or
            // adding a helmet leaves one name empty, so it does not apply.
            if (currentItemName != "" && lastItemName != "" && currentItemName != lastItemName)
            {
                if (MonoSingleton<InventoryController>.Instance.HelmetItemContainer.HelmetDuringRepair)
                {
                    // During a repair, if the player is outside an area or the current area's door
                    // is open, the names are synced and no animation plays.
                    if (!MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() || MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.DoorOpened())
                    {
                        MonoSingleton<InventoryController>.Instance.HelmetItemContainer.HelmetDuringRepair = false;
                        lastItemName = currentItemName;
                        return;
                    }
                }
                MonoSingleton<InventoryController>.Instance.HelmetItemContainer.HelmetDuringRepair = false;
                lastItemName = currentItemName;
                PlayerAnimatorController.Instance.ChangeHelmetOverTime(MonoSingleton<PlayerTouchscreen>.Instance.MovingTime, true);
            }
        }

        /// <summary>
        /// Crash or repair the player helmet power & cracks
        /// </summary>
        public void AdjustHelmetCracks()
        {
            // If neither helmet is in the slot, nothing changes.
            if (helmetItemContainer.HasItem("Broken Space Helmet"))
            {
                GameControllerSecond.damageGUI.crashHelmet(false);
            }
            else if (helmetItemContainer.HasItem("Basic Space Helmet"))
            {
                GameControllerSecond.damageGUI.repairHelmet();
            }
        }

        /// <summary>
        /// Change Helmet Model to broken helmet
        /// </summary>
        public void CrashHelmetInInventory()
        {
            Slot helmetSlot = helmetItemContainer.DragElements[0];
            ItemData newItemData = null;
            SavableItem newItem = null;

            // Only a Basic Space Helmet is replaced; any other slot content is left as it is.
            if (helmetItemContainer.HasItem("Basic Space Helmet"))
            {
                MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Broken Space Helmet", out newItemData);
                newItem = new SavableItem(newItemData, 1);
                helmetSlot.ItemHolder.SetItem(newItem);

                // Setting lastItemName keeps the close handler's name comparison from treating
                // this swap as a change.
                lastItemName = "Broken Space Helmet";
            }
        }

        /// <summary>
        /// Change the player helmet slot to standart or repair it
        /// </summary>
        public void ChangeHelmetInventory()
        {
            Slot helmetSlot = helmetItemContainer.DragElements[0];
            ItemData newItemData = null;
            SavableItem newItem = null;


            // Both branches put a new Basic Space Helmet in the slot. When the slot held an item,
            // that item goes back to the main inventory first, then to the hotbar.
            if (helmetSlot.CurrentItem)
            {
                var oldHelmetItem = helmetSlot.CurrentItem;

                MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Basic Space Helmet", out newItemData);
                newItem = new SavableItem(newItemData, 1);
                helmetSlot.ItemHolder.SetItem(newItem);
                if (!MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(oldHelmetItem))
                {
                    MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(oldHelmetItem);
                }
                GameControllerSecond.damageGUI.repairHelmet();
                MonoSingleton<Notification.NotificationController>.Instance.PushConsoleMessage(string.Format(Language.Get(KeyTranslation.Helmet), Language.Get(KeyTranslation.Active)));
            }
            else
            {
                MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Basic Space Helmet", out newItemData);
                newItem = new SavableItem(newItemData, 1);
                helmetSlot.ItemHolder.SetItem(newItem);
                GameControllerSecond.damageGUI.repairHelmet();
                MonoSingleton<Notification.NotificationController>.Instance.PushConsoleMessage(string.Format(Language.Get(KeyTranslation.Helmet), Language.Get(KeyTranslation.Active)));
            }

            lastItemName = "Basic Space Helmet";
            // Clearing the flag stops the next close from playing a put-on or take-off animation
            // for this swap.
            changeHelmetStateAfterClose = false;
        }

        public bool RemoveHelmetFromSlot()
        {
            Slot helmetSlot = helmetItemContainer.DragElements[0];

            // The call returns false if the slot is empty or neither the main inventory nor the
            // hotbar accepts the item. The slot is emptied only after the item has been placed.
            if (helmetSlot.CurrentItem)
            {
                var oldHelmetItem = helmetSlot.CurrentItem;
                if (!MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(oldHelmetItem))
                {
                    if (!MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(oldHelmetItem))
                    {
                        return false;
                    }
                }

                // Both names stay at the removed helmet, so the close handler sees no swap.
                lastItemName = oldHelmetItem.Name;
                currentItemName = oldHelmetItem.Name;
                helmetSlot.ItemHolder.SetItem(null);
                changeHelmetStateAfterClose = false;

                return true;
            }

            return false;
        }

        public bool AddHelmetToSlot()
        {
            Slot helmetSlot = helmetItemContainer.DragElements[0];
            ItemData newItemData = null;
            SavableItem newItem = null;
            bool isWorking = true;

            // The call works only on an empty slot. It prefers a Basic Space Helmet and falls back
            // to a Broken one. Example: no Basic anywhere and a Broken in the hotbar leaves
            // isWorking false, puts a Broken in the slot, and AdjustHelmetCracks calls
            // crashHelmet(false).
            if (!helmetSlot.CurrentItem)
            {
                if (!TryRemoveHelmet("Basic Space Helmet"))
                {
                    isWorking = false;
                    if (!TryRemoveHelmet("Broken Space Helmet"))
                    {
                        return false;
                    }
                }

                if (isWorking)
                {
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Basic Space Helmet", out newItemData);
                }
                else
                {
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Broken Space Helmet", out newItemData);
                }

                lastItemName = newItemData.Name;
                currentItemName = newItemData.Name;
                // The slot gets a new item built from the database entry, not the instance that
                // was removed.
                newItem = new SavableItem(newItemData, 1);
                helmetSlot.ItemHolder.SetItem(newItem);
                AdjustHelmetCracks();
                changeHelmetStateAfterClose = false;

                return true;
            }

            return false;
        }

        /// <summary>
        /// The main inventory is searched first, then the hotbar. The call returns true on the
        /// first successful removal, so at most one helmet is removed.
        /// </summary>
        private bool TryRemoveHelmet(string helmetName)
        {
            SavableItem helmetItem = null;

            helmetItem = MonoSingleton<InventoryController>.Instance.mainInventory.GetItem(helmetName);
            if (helmetItem != null)
            {
                if (MonoSingleton<InventoryController>.Instance.mainInventory.TryRemoveItem(helmetItem))
                {
                    return true;
                }
            }

            helmetItem = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItem(helmetName);
            if (helmetItem != null)
            {
                if (MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryRemoveItem(helmetItem))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
