/*
 * Asks the drop table for a simple or a full event loot set, copies its items, and passes the
 * copies to the rewards UI for setup.
 */
using UnityEngine;
using System.Collections.Generic;
using UltimateSurvivalMod;
using UltimateSurvival.BBCode;
using UnityEngine.UI;
using UltimateSurvival;
using TMPro;
using UnityEngine.Assertions;
using Mirror;


public class EventLootRandomizer : MonoBehaviour
{

    [SerializeField] private RewardsSetupUI rewardsSetup;
    [SerializeField] private GameObject CanvasObject;

    DropEventLoot eventLoot;

    [SerializeField] List<SavableItem> items;
    [SerializeField] List<ItemData> itemsData;

    public void GenerateLoot(bool isSimple)
    {
        eventLoot = GameControllerSecond.Instance.MMDropTable.GetEventLoot(isSimple);
        items = eventLoot.items;
        itemsData = eventLoot.itemsData;

        List<SavableItem> savableItems = new List<SavableItem>();

        // Each new SavableItem is built from itemsData[i] and the stack size of items[i], so
        // itemsData needs an entry for every index of items.
        for (int i = 0; i < items.Count; i++)
        {
            // Only items with a GHSpeedBonus property carry their current property values over.
            // All others are rebuilt from just the definition and the stack count.
            if (items[i].HasProperty("GHSpeedBonus"))
            {
                savableItems.Add(new SavableItem(itemsData[i], items[i].CurrentInStack, items[i].CurrentPropertyValues));
            }
            else
            {
                savableItems.Add(new SavableItem(itemsData[i], items[i].CurrentInStack));
            }
        }
        rewardsSetup.Init(savableItems);

    }
}
