/*
 * Carries out a fetch order for Spotty. SetShredder picks a shredder that can supply the requested
 * item and amount, and caches its monitor and its one or two inventories. LogicUpdate walks Spotty
 * to that monitor each frame. BringItem then takes the items from the shredder's own inventory,
 * from its printer output, or through a print that WaitForCraftAndGetItems waits on. The
 * isItemPrinting and isItemReceived flags are set by those methods and read by LogicUpdate to
 * decide whether to wait, pick another shredder or report the delivery.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;

namespace FSM.Spotty
{
    /// <summary>
    /// State in which Spotty brings some item
    /// Is changed when Spotty receives order to bring some item
    /// </summary>
    public class BringItemState : SpottyState
    {
        /// <summary>
        /// The item and amount of the current order, set through the properties below before or
        /// while the state runs.
        /// </summary>
        private ItemData targetItemData;
        private int targetAmount;
        /// <summary>
        /// What actually went into Spotty's inventory, passed to ItemReceived for the completion
        /// message.
        /// </summary>
        private ItemData addedItemData;
        private int addedAmount;
        /// <summary>
        /// Filled by SetShredder and read by every item method; printerInventory stays null for a
        /// shredder that has only one inventory.
        /// </summary>
        private ShredderBase shredder;
        private Monitor2 monitor;
        private ItemContainer shredderInventory;
        private ItemContainer printerInventory;
        private ItemContainer spottyInventory;
        /// <summary>
        /// True while a print coroutine runs; it blocks new BringItem calls and blocks picking
        /// another shredder.
        /// </summary>
        private bool isItemPrinting = false;
        /// <summary>
        /// Set once items reach Spotty's inventory; LogicUpdate then reports the delivery after the
        /// animation ends.
        /// </summary>
        private bool isItemReceived = false;

        /// <summary>
        /// A different item refreshes the task panel with the current targetAmount; assigning the
        /// same item leaves the panel alone.
        /// </summary>
        public ItemData TargetItemData
        { 
            get => targetItemData;
            set
            {
                if (value != targetItemData)
                {
                    targetItemData = value; 
                    GameControllerSecond.RobotTaskPanel.SetTargetText(Language.Get(targetItemData.TranslationName), targetAmount, spottyAI.RobotType);
                }
            } 
        }

        /// <summary>
        /// The panel text is built from targetItemData's translation name, so an item must already
        /// be set when the amount changes.
        /// </summary>
        public int TargetAmount 
        {
            get => targetAmount;
            set
            {
                if (value != targetAmount)
                {
                    targetAmount = value;
                    GameControllerSecond.RobotTaskPanel.SetTargetText(Language.Get(targetItemData.TranslationName), targetAmount, spottyAI.RobotType);
                }
            }
        }

        /// <summary>
        /// isCanRecharge is false, so the base LogicUpdate unplugs any connected cable while the
        /// fetch is running.
        /// </summary>
        public BringItemState(SpottyAI spottyAI) : base(spottyAI)
        {
            this.stateDisplayName = Language.Get(KeyTranslation.SpottyBringItemState);
            this.taskDisplayName = Language.Get(KeyTranslation.SpottyBringItemTaskDisc);
            this.isCanRecharge = false;
        }

        public override void OnStateEnter()
        {
            base.OnStateEnter();

            spottyInventory = spottyAI.InventoryPanel.ContainerConteiner;
            // A shredder is searched for only when an item was ordered; if none is found,
            // LogicUpdate retries on every frame.
            if (targetItemData != null)
            {
                spottyAI.STC.SetTarget(SetShredder(), true, true);
                GameControllerSecond.RobotTaskPanel.SetTargetText(Language.Get(targetItemData.TranslationName), targetAmount, spottyAI.RobotType);
            }
            // Clears the previous order's results so that LogicUpdate does not report a delivery
            // as soon as the state starts.
            isItemPrinting = false;
            isItemReceived = false;
            addedItemData = null;
            addedAmount = 0;

            spottyAI.StopDistance = 2.2f;
            powerConsumption = 0.015f;
        }

        public override System.Type LogicUpdate()
        {
            // Retries the shredder search before the base update, so the base reachability check
            // sees the new target on the same frame.
            if (spottyAI.STC.Target == null)
            {
                spottyAI.STC.SetTarget(SetShredder(), true, true);
            }

            // A non-null result comes from the base update, for example from the battery level,
            // and overrides the rest of this frame.
            System.Type result = base.LogicUpdate();
            if (result != null)
                return result;

            if (spottyAI.IsInventoryFull)
            {
                return FullInventory();
            }

            if (spottyAI.STC.Target == null)
            {
                return NoShredderFound();
            }

            // Waits for the running animation to finish before it reports and returns to
            // following.
            if (isItemReceived && !spottyAI.IsAnimationCalled)
            {
                return ItemReceived(addedItemData, addedAmount);
            }

            spottyAI.STC.GoToTarget(spottyAI.STC.Target);

            if (spottyAI.AgentML.IsAtTarget() && spottyAI.IsSpottyAvailable())
            {
                // Spotty stops at the monitor, so it turns to face the monitor rather than the
                // shredder body.
                spottyAI.STC.FaceToTarget(monitor.transform);
                if (!isItemPrinting && !spottyAI.IsAnimationCalled)
                {
                    BringItem(targetItemData, targetAmount);
                }
            }

            // While nothing is printing or received, it switches to another shredder if this one
            // lacks power or stock, or if the base update found the path unreachable.
            if (!isItemReceived && !isItemPrinting)
            {
                if (!shredder.HasEnoughPower() || !spottyAI.STC.HasEnoughItemsToBring(shredder, targetItemData, targetAmount) || !isPathReachable)
                {
                    spottyAI.STC.SetTarget(SetShredder(), true);
                }
            }

            return null;
        }
       
        public override void OnStateExit()
        {
            GameControllerSecond.RobotTaskPanel.ClearTargetText(spottyAI.RobotType);
            base.OnStateExit();
        }


        /// <summary>
        /// Also sets IsInventoryFull from whether the ordered amount fits. Returns the monitor as
        /// the navigation target, or null when no shredder qualifies, which LogicUpdate reports
        /// through NoShredderFound.
        /// </summary>
        private GameObject SetShredder()
        {
            spottyAI.IsInventoryFull = !spottyAI.IsItemCanBeAdded(targetItemData, targetAmount);
            shredder = spottyAI.STC.FindShredder(targetItemData, targetAmount, out Vector3 itemPickupPosition);

            if (shredder != null)
            {
                monitor = shredder.GetComponentInChildren<Monitor2>();
                List<ItemContainer> shredderInventories = spottyAI.STC.GetShredderInventories(shredder);

                // Index 0 is the shredder's own inventory; index 1, when present, is the printer
                // output.
                shredderInventory = shredderInventories[0];
                printerInventory = shredderInventories.Count > 1 ? shredderInventories[1] : null;

                return monitor.gameObject;
            }

            return null;
        }

        /// <summary>
        /// Sources are tried in order. A SmallShredder only gives from its own stock. Other
        /// shredders give from the printer output first; if that is short, they print in view of
        /// the player or convert ingredients at once when out of view.
        /// </summary>
        private void BringItem(ItemData itemData, int amount)
        {
            if (shredder is SmallShredder && spottyAI.STC.HasItems(shredderInventory, itemData, amount))
            {
                GetTargetItem(shredderInventory, itemData, amount);
                if (isItemReceived)
                {
                    return;
                }
            }

            // A SmallShredder never prints; if it is short, the call ends and the next frame tries
            // again.
            if (shredder is SmallShredder)
            {
                return;
            }

            if (spottyAI.STC.HasItems(printerInventory, itemData, amount))
            {
                GetTargetItem(printerInventory, itemData, amount);
                if (isItemReceived)
                {
                    return;
                }
            }

            // A visible print plays the clicking animation and queues a real craft. Out of view,
            // GetTargetItem with isPrint consumes the ingredients from the shredder and adds the
            // finished items at once.
            if (spottyAI.STC.InPlayerViewRadius)
            {
                if (!spottyAI.IsAnimationCalled)
                {
                    spottyAI.PlayAnimation(1, "Spotty|3dPrinterClicking", false);
                    PrintItem(itemData, amount);

                    return;
                }
            }
            else
            {
                GetTargetItem(shredderInventory, itemData, amount, true);
            }
        }

        private void PrintItem(ItemData itemData, int amount)
        {
            // Only reached for shredders that are not SmallShredder; the recipe queue is read from
            // the BigShredder printer panel.
            BigShredder bigPrinter = shredder as BigShredder;
            CraftData recipe = new CraftData();
            recipe.Result = itemData;
            recipe.Amount = amount;
            CraftingQueueCustomDevice craftingQueue = bigPrinter.shredderPrinterPanel.craftingList.caftingQueue;
            
            // The coroutine starts only when the queue accepts the craft; otherwise isItemPrinting
            // stays false and BringItem runs again on a later frame.
            isItemPrinting = craftingQueue.Try_CraftItem(recipe, false);
  
            if (isItemPrinting)
            {
                spottyAI.StartCoroutine(WaitForCraftAndGetItems(itemData, amount));
            }
        }

        /// <summary>
        /// Takes each ingredient times amount from the shredder up front, so 3 items needing 2 of
        /// an ingredient remove 6. It then polls the printer output once per frame.
        /// </summary>
        private IEnumerator WaitForCraftAndGetItems(ItemData itemData, int amount)
        {
            foreach (RequiredItem requiredItem in itemData.Recipe.RequiredItems)
            {
                shredderInventory.RemoveItems(requiredItem.Name, requiredItem.Amount * amount);
            }

            bool isItemPrinted = false;
            int itemCountBeforeRefresh = 0;
            while (!isItemPrinted)
            {
                // Keeps waiting until at least one of the item shows up in the printer output.
                if (!printerInventory.GetItem(itemData.Name))
                {
                    isItemPrinted = false;
                    yield return null;
                }
                else
                {
                    yield return null;

                    // Ends once the count is at least amount more than the count seen on the
                    // previous check, which starts at 0. For example, amount 2 and a first reading
                    // of 2 gives 0+2<=2, so the wait ends.
                    int itemCount = printerInventory.GetItemCount(itemData.Id);
                    if (itemCountBeforeRefresh + amount <= itemCount)
                    {
                        isItemPrinted = true;
                        break;
                    }
                    itemCountBeforeRefresh = itemCount;
                }
            }

            // If the state changed during the wait, the printed items stay in the printer and none
            // of this state's fields are touched.
            if (spottyAI.FSM.CurrentState != this)
                yield break;

            // If the transfer fails, the items stay in the printer and IsInventoryFull is set,
            // which LogicUpdate turns into FullInventory.
            bool isItemAdded = spottyInventory.TryAddItem(itemData, amount);
            if (isItemAdded)
            {
                printerInventory.RemoveItems(itemData.Name, amount);

                addedItemData = itemData;
                addedAmount = amount;
            }

            spottyAI.IsInventoryFull = !isItemAdded;
            isItemReceived = isItemAdded;
            isItemPrinting = false;
        }

        /// <summary>
        /// A null source, such as a missing printer, does nothing and leaves isItemReceived as it
        /// was.
        /// </summary>
        private void GetTargetItem(ItemContainer fromInventory, ItemData itemData, int amount, bool isPrint = false)
        {
            if (fromInventory == null)
            {
                return;
            }

            bool isItemAdded = spottyInventory.TryAddItem(itemData, amount);

            if (isItemAdded)
            {
                // In the unseen print path, the recipe ingredients times amount are consumed
                // instead of finished items.
                if (isPrint)
                {
                    foreach (RequiredItem requiredItem in itemData.Recipe.RequiredItems)
                    {
                        fromInventory.RemoveItems(requiredItem.Name, requiredItem.Amount * amount);
                    }
                }
                else
                {
                    fromInventory.RemoveItems(itemData.Name, amount);
                }

                addedItemData = itemData;
                addedAmount = amount;

                // The animation plays only when the player could see it; IsAnimationCalled keeps
                // it from being restarted.
                if (spottyAI.STC.InPlayerViewRadius && !spottyAI.IsAnimationCalled)
                {
                    spottyAI.PlayAnimation(1, "Spotty|3dPrinterClicking", false);
                }
            }

            spottyAI.IsInventoryFull = !isItemAdded;
            isItemReceived = isItemAdded;
        }
    }
}
