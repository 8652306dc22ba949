/*
 * A category asset: a translated display name plus a list of item IDs. GetItemsFromCategory turns
 * those IDs into ItemData through the InventoryController singleton's database.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace TaskPanel
{
    [CreateAssetMenu(fileName = "CategoryItems", menuName = "RobotTaskPanel/CategoryItems", order = 10)]
    public class CategoryItems : ScriptableObject
    {
        [SerializeField]
        private KeyTranslation displayCategoryName = default;
        [SerializeField]
        private List<int> itemsID = default;

        public string DisplayCategoryName 
        {
            get 
            {
                // Looked up through Language.Get on every read, so it follows the current
                // language.
                return Language.Get(displayCategoryName);
            }
        }
        public List<int> ItemsID
        {
            get
            {
                return itemsID;
            }
        }

        public List<ItemData> GetItemsFromCategory()
        {
            List<ItemData> itemsTmp = new List<ItemData>();
            foreach(int item in itemsID)
            {
                // IDs for which itemOut comes back null are skipped, so the result can be shorter
                // than ItemsID, and a repeated ID gives a repeated entry.
                MonoSingleton<InventoryController>.Instance.Database.FindItemById(item, out ItemData itemOut);
                if (itemOut != null)
                    itemsTmp.Add(itemOut);
            }
            return itemsTmp;
        }
    }
}
