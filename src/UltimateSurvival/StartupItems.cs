/*
 * Gives the player the starting items once, when the scene starts. Start is a coroutine that waits
 * one frame, then spreads each entry over the hotbar and inventory containers in the order
 * ItemContainers returns them, filling each container before moving to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>The items a new game starts with; Start puts them into the inventory (hotbar first) one frame after the scene starts.</summary>
    public class StartupItems : MonoBehaviour
    {
        [Serializable]
        public class StartupItem
        {
            public string Name;
            public int Amount = 1;
        }

        [SerializeField] private List<StartupItem> m_Items = new List<StartupItem>();

        public IEnumerator Start()
        {
            // Waiting one frame means InventoryController.Instance and its containers are read
            // only after the Start of every object present at scene load has run.
            yield return null;
            var inventory = InventoryController.Instance;
            if (inventory == null)
                yield break;
            var containers = inventory.ItemContainers(InventoryController.PlayerInventoryType.Hotbar | InventoryController.PlayerInventoryType.Inventory);
            foreach (var item in m_Items)
            {
                int left = item.Amount;
                foreach (var container in containers)
                {
                    if (left <= 0)
                        break;
                    container.TryAddItem(item.Name, left, out int added);
                    // Example: for 10 arrows where the hotbar takes 4, the remaining 6 go to the
                    // inventory; whatever no container takes is not given.
                    left -= added;
                }
            }
        }
    }
}
