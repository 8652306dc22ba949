using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// Shows the circuit boards held in a box item. LoadItems fills the panel's container from the
    /// box's "Box" property and SaveItems writes the container back into it, so code that searches
    /// boxes loads one, works on Container and saves it. Entries are "itemId:count" joined by ';';
    /// items with a durability add it as a third part, "itemId:count:durability".
    /// </summary>
    public class CircuitBoardsContainerPanel : MonoBehaviour
    {
        private const string BOX_PROPERTY = "Box";
        private const string DURABILITY_PROPERTY = "Durability";

        [SerializeField] private ItemContainer container;
        [SerializeField] private RectTransform panel;
        [Tooltip("Offset from the box's slot at which the panel opens.")]
        [SerializeField] private Vector3 offsetFromSlot;

        public ItemContainer Container => container;

        /// <summary>
        /// The slot whose box is loaded now; null while no box is loaded.
        /// </summary>
        public Slot BoardBoxSlot { get; private set; }

        public bool IsOpen { get; private set; }

        private SavableItem loadedBox;

        private GameObject PanelObject => panel != null ? panel.gameObject : gameObject;

        private void Start()
        {
            container.Setup();
        }

        public void Open(RectTransform slotTransform, Slot boxSlot)
        {
            LoadItems(boxSlot);
            IsOpen = true;
            PanelObject.SetActive(true);
            if (panel != null && slotTransform != null)
                panel.position = slotTransform.position + offsetFromSlot;
        }

        /// <summary>
        /// Writes the shown boards back into their box and hides the panel.
        /// </summary>
        public void Close()
        {
            if (BoardBoxSlot != null)
                SaveItems();
            BoardBoxSlot = null;
            IsOpen = false;
            PanelObject.SetActive(false);
        }

        public void LoadItems(Slot boxSlot)
        {
            BoardBoxSlot = boxSlot;
            container.RemoveAllItems();

            SavableItem box = loadedBox = boxSlot != null ? boxSlot.CurrentItem : null;
            if (box == null || !box.FindPropertyValue(BOX_PROPERTY, out ItemProperty.Value value) || string.IsNullOrEmpty(value.String))
                return;

            ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
            foreach (string entry in value.String.Split(';'))
            {
                string[] parts = entry.Split(':');
                if (parts.Length < 2
                    || !int.TryParse(parts[0], out int id)
                    || !int.TryParse(parts[1], out int count)
                    || count <= 0
                    || !database.FindItemById(id, out ItemData itemData))
                    continue;

                SavableItem item = new SavableItem(itemData, count);
                if (parts.Length > 2
                    && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float durability)
                    && item.HasProperty(DURABILITY_PROPERTY))
                {
                    ItemProperty.Value durabilityValue = item.GetPropertyValue(DURABILITY_PROPERTY);
                    ItemProperty.Float durabilityFloat = durabilityValue.Float;
                    durabilityFloat.Current = durability;
                    durabilityValue.SetValue(ItemProperty.Type.Float, durabilityFloat);
                }
                container.TryAddItem(item);
            }
        }

        /// <summary>
        /// Writes the container's items into the loaded box; does nothing while no box is loaded.
        /// </summary>
        public void SaveItems()
        {
            SavableItem box = BoardBoxSlot != null ? loadedBox : null;
            if (box == null || !box.FindPropertyValue(BOX_PROPERTY, out ItemProperty.Value value))
                return;

            StringBuilder contents = new StringBuilder();
            List<ItemHolder> holders = container.ItemHolders;
            if (holders != null)
            {
                foreach (ItemHolder holder in holders)
                {
                    if (holder == null || !holder.HasItem)
                        continue;
                    SavableItem item = holder.CurrentItem;
                    if (contents.Length > 0)
                        contents.Append(';');
                    contents.Append(item.Id).Append(':').Append(item.CurrentInStack);
                    if (item.HasProperty(DURABILITY_PROPERTY))
                        contents.Append(':').Append(item.GetPropertyValue(DURABILITY_PROPERTY).Float.Current.ToString(CultureInfo.InvariantCulture));
                }
            }
            value.SetValue(ItemProperty.Type.String, contents.ToString());
        }
    }
}
