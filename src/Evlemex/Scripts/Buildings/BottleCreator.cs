/*
 * Fills a player's bottle at a CO2 scrubber. It picks the least durable matching bottle from the
 * main inventory or hotbar, removes it, has the scrubber create a new item of the same type and
 * starts the caller's progress coroutine. Oxygen bottles also draw on the scrubber's oxygen
 * device, in an amount that falls as the chosen bottle's fill ratio rises. Every failure is
 * reported by starting the caller's message coroutine with a translation key. Because the class is
 * not a MonoBehaviour, its coroutines run on GameControllerSecond.Instance.
 */
using System;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;

namespace Evlemex.Scripts.Buildings
{
    public class BottleCreator : IBottleCreator
    {
        private readonly CO2Scrubber scrubber;

        /// <summary>
        /// Starts as the constructor value, but is overwritten with the chosen bottle's durability
        /// ratio each time a bottle is chosen.
        /// </summary>
        private float PercentageValueToFill { get; set; }

        public BottleCreator(CO2Scrubber scrubber, float percentageValueToFill)
        {
            this.scrubber = scrubber;
            PercentageValueToFill = percentageValueToFill;
        }

        public void CreateBottle(string bottleName, Func<KeyTranslation, System.Collections.IEnumerator> notOxygenEnumerator, Func<System.Collections.IEnumerator> progressEnumerator)
        {
            // Names are compared exactly, and any other name does nothing.
            if (bottleName == "Carbon dioxide Bottle")
                CreateCO2Bottle(notOxygenEnumerator, progressEnumerator);
            else if (bottleName == "Oxygen Bottle")
                CreateOxygenBottle(notOxygenEnumerator, progressEnumerator);
        }

        public void RemoveEmptyBottle(ItemContainer inventory, SavableItem newSavableItem)
        {
            inventory.TryRemoveItem(newSavableItem, 1);
        }

        private void CreateOxygenBottle(Func<KeyTranslation, System.Collections.IEnumerator> notOxygenEnumerator, Func<System.Collections.IEnumerator> progressEnumerator)
        {
            if (!TryToCreateItem("Oxygen Bottle", out SavableItem itemToAdd,out SavableItem itemToRemove, out ItemContainer inventory, notOxygenEnumerator))
                return;
            // Must follow TryToCreateItem, which sets PercentageValueToFill. A bottle at
            // durability 25 of default 100 gives 0.25, so 2 - 0.5 = 1.5 is needed, while an empty
            // bottle needs 2.
            float amountOfWater = 2f - 2f*PercentageValueToFill;
            if (scrubber.parentPiece.oxygenDevice.getActualStore() >= amountOfWater)
            {
                // Nothing is removed or consumed unless the device holds at least that amount;
                // otherwise the not-enough-oxygen message is shown.
                RemoveEmptyBottle(inventory, itemToRemove);
                scrubber.createBottle(itemToAdd);
                scrubber.ConsumeWater(amountOfWater);
                GameControllerSecond.Instance.StartCoroutine(progressEnumerator.Invoke()); 
            }
            else
                GameControllerSecond.Instance.StartCoroutine(notOxygenEnumerator.Invoke(KeyTranslation.CO2ScrubberNotEnoughOxygen));
        }

        private void CreateCO2Bottle(Func<KeyTranslation, System.Collections.IEnumerator> notOxygenEnumerator, Func<System.Collections.IEnumerator> progressEnumerator)
        {
            if (!TryToCreateItem("Carbon dioxide Bottle", out SavableItem itemToAdd,out SavableItem itemToRemove, out ItemContainer inventory, notOxygenEnumerator))
                return;
            // CO2 bottles need no stock check and are created whenever a bottle is available.
            RemoveEmptyBottle(inventory, itemToRemove);
            scrubber.createBottle(itemToAdd);
            GameControllerSecond.Instance.StartCoroutine(progressEnumerator.Invoke());
        }

        private bool TryToCreateItem(string itemName, out SavableItem itemToAdd, out SavableItem itemToRemove, out ItemContainer inventory, Func<KeyTranslation, System.Collections.IEnumerator> notOxygenEnumerator)
        {
            inventory = null;
            itemToRemove = null;
            itemToAdd = null;
            // No new bottle is made while either created item is still displayed. The
            // take-the-tank message appears only if one of their colliders is enabled.
            if (scrubber.oxygenCreatedItem.gameObject.activeSelf || scrubber.Co2CreatedItem.gameObject.activeSelf)
            {
                if (scrubber.Co2CreatedItemCollider.enabled || scrubber.OxygenCreatedItemCollider.enabled)
                    GameControllerSecond.Instance.StartCoroutine(notOxygenEnumerator.Invoke(KeyTranslation.CO2ScrubberTakeFilledTank));
                return false;
            }
            if (ChooseBottleToFill(itemName, out ItemData item, out itemToRemove, out inventory))
            {
                itemToAdd = new SavableItem(item);
                return true;
            }
            else
            {
                GameControllerSecond.Instance.StartCoroutine(notOxygenEnumerator.Invoke(KeyTranslation.NoBottleToFill));
            }
            return false;
        }

        private bool ChooseBottleToFill(string itemName, out ItemData itemToAdd, out SavableItem itemToRemove, out ItemContainer inventory)
        {
            itemToAdd = null;
            itemToRemove = null;
            inventory = null;
            // Only bottles below durability 100 qualify. The comparison is strict, so on a tie the
            // earlier bottle wins, and the main inventory is searched before the hotbar. For
            // example, a main-inventory bottle at 40 and a hotbar bottle at 40 picks the main one.
            float chowenBottleDurability = 100;
            var itemsFromMainInventory = InventoryController.Instance.mainInventory.GetItems(itemName);
            foreach (SavableItem item in itemsFromMainInventory)
            {
                if (item.GetPropertyValue("Durability").Float.Current < chowenBottleDurability)
                {
                    itemToRemove = item;
                    chowenBottleDurability = item.GetPropertyValue("Durability").Float.Current;
                    inventory = InventoryController.Instance.mainInventory;
                }
            }
            var itemsFromHotbarInventory = InventoryController.Instance.hotbar.m_HotbarContainer.GetItems(itemName);
            foreach (SavableItem item in itemsFromHotbarInventory)
            {
                if (item.GetPropertyValue("Durability").Float.Current < chowenBottleDurability)
                {
                    itemToRemove = item;
                    chowenBottleDurability = item.GetPropertyValue("Durability").Float.Current;
                    inventory = InventoryController.Instance.hotbar.m_HotbarContainer;
                }
            }
            if (itemToRemove == null)
                return false;
            // The fill ratio is relative to the bottle's default durability, and the new item
            // reuses the chosen bottle's ItemData.
            PercentageValueToFill = chowenBottleDurability / itemToRemove.GetPropertyValue("Durability").Float.Default;
            itemToAdd = itemToRemove.ItemData;
            return true;
        }
    }
}
