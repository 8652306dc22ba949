/*
 * Adds each configured item, looked up by name, to the player's main inventory as one full stack,
 * and removes itself in headless batch mode.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class ItemsGiver : MonoBehaviour
    {
        [SerializeField]
        private List<string> itemNames;

        private void Awake()
        {
            if (Application.isBatchMode)
            {
                Destroy(gameObject);
            }
        }

        public void GiveItems()
        {
            foreach (var itemName in itemNames)
            {
                // An unknown name is logged and skipped, so one bad entry doesn't stop the
                // remaining items.
                if (!InventoryController.Instance.Database.FindItemByName(itemName, out var itemData))
                {
                    Debug.LogError(itemName + " not found");
                    continue;
                }
                // Each found item is added as itemData.StackSize units, one full stack.
                InventoryController.Instance.mainInventory.TryAddItem(itemData, itemData.StackSize);

            }
        }
    }
}
