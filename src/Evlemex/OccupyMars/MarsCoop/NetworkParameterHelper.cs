/*
 * Converts a SavableItem to and from a 12-value NetworkParameter. Value 0 holds the slot index, 1
 * the item name or the "empty" marker for no item, 2 the stack count, and 3 onward the item's
 * properties except those of None or Sound type. Decoding looks the name up in the inventory
 * database, builds a new item with that stack count, and copies back each value whose name matches
 * a property of the new item.
 */
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using System.Collections.Generic;
using UltimateSurvival;

namespace Evlemex.OccupyMars.MarsCoop
{
    public static class NetworkParameterHelper
    {
        private const string emptyItemName = "empty";

        public static NetworkParameter GetParameterFromSaveableItem(SavableItem item, int itemIndex = -1)
        {
            // Index -1 gives plain "itemInfo" and index 2 gives "itemInfo2"; the decoder only
            // checks that the name contains "itemInfo".
            string nameParam = itemIndex < 0 ? "itemInfo" : "itemInfo" + itemIndex;
            NetworkParameter networkParameter = new NetworkParameter(nameParam, 12);
            if (item == null)
            {
                networkParameter.Values[0] = new NetworkValue(itemIndex);
                networkParameter.Values[1] = new NetworkValue(emptyItemName);
                return networkParameter;
            }
            networkParameter.Values[0] = new NetworkValue(itemIndex);
            networkParameter.Values[1] = new NetworkValue(item.Name);
            networkParameter.Values[2] = new NetworkValue(item.CurrentInStack);
            int valueIndex = 3;
            foreach (var itemProperty in item.CurrentPropertyValues)
            {
                if (ignoredPropertyTypes.Contains(itemProperty.Type))
                    continue;
                // Three slots are fixed, so at most nine properties fit; any further ones are
                // logged and dropped.
                if (valueIndex >= 12) //12 is max number of values in parameter
                {
                    MarsCoopLog.LogError("NetworkParameter", "Item " + item.Name + " has too many properties");
                    break;
                }
                networkParameter.Values[valueIndex++] = new NetworkValue(itemProperty);
            }

            return networkParameter;
        }

        public static SavableItem GetSaveableItemFromParameter(NetworkParameter parameter, out int itemIndex)
        {
            if (!parameter.ParameterName.Contains("itemInfo"))
            {
                itemIndex = -1;
                MarsCoopLog.LogError("NetworkParameter", "Wrong parameter name: " + parameter.ParameterName);
                return null;
            }
            
            // A missing index decodes as 0. The stack count below uses .Value, which throws when
            // the value is null.
            itemIndex = parameter.Values[0].IntVal.GetValueOrDefault();
            string itemName = parameter.Values[1].StringVal;
            // A null item was encoded with only the index and this marker, so decoding stops
            // before reading the stack count.
            if (itemName == emptyItemName)
                return null;
            int itemStack = parameter.Values[2].IntVal.Value;
            SavableItem savableItem = null;
            ItemData itemData;

            if (!InventoryController.Instance.Database.FindItemByName(itemName, out itemData))
            {
                MarsCoopLog.LogError("NetworkParameter", "Item " + itemName + " not found");
                return null;
            }

            savableItem = new SavableItem(itemData, itemStack);
            
            for (int i = 3; i < parameter.Values.Length; i++)
            {
                // Properties are matched by name, not by position; a value with no matching
                // property on the new item is skipped.
                ItemProperty.Value itemProperty = savableItem.GetPropertyValue(parameter.Values[i].ValueName);
                if (itemProperty != null)
                    NetworkValue.SetItemPropertyValueFromNetworkValue(parameter.Values[i], itemProperty);
            }

            return savableItem;

        }

        /// <summary>
        /// Property types that are left out when encoding.
        /// </summary>
        private static List<ItemProperty.Type> ignoredPropertyTypes = new List<ItemProperty.Type>()
        {
            ItemProperty.Type.None,
            ItemProperty.Type.Sound,
        };
    }
}
