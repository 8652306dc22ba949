/*
 * Dialogue event that adds items to or removes items from the player's main inventory by item
 * name, as chosen by the serialized event type. Adding resolves the name through the inventory's
 * item database and, on success, pushes a low-priority grouped notification; removing looks the
 * item up in the inventory itself.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using UltimateSurvival;
    using UltimateSurvival.GUISystem;
    using UnityEngine;
    using Evlemex.OccupyMars.Utils.Keys;

    public class InventoryEvent : BaseDialogueEvent {
        enum EventType {
            ADD_ITEM,
            REMOVE_ITEM
        }

        [SerializeField]
        protected string itemName;

        /// <summary>
        /// Number of items added or removed on each run; defaults to 1.
        /// </summary>
        [SerializeField]
        public int itemAmount = 1;

        /// <summary>
        /// Passed to TryAddItem only; removal ignores it.
        /// </summary>
        [SerializeField]
        private bool questItem;

        [SerializeField]
        private EventType eventType;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            switch (eventType) {
                case EventType.ADD_ITEM:
                    AddItem();
                    break;
                case EventType.REMOVE_ITEM:
                    RemoveItem();
                    break;
                // Not reached for the two defined values; any other serialized value does nothing.
                default:
                    break;
            }
        }

        private void AddItem() {
            ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
            ItemContainer container = MonoSingleton<InventoryController>.Instance.mainInventory;

            // The item is added only when the database exists and knows the name, and announced only when the add succeeds.
            // Otherwise the event does nothing.
            if (database && database.FindItemByName(itemName, out var itemData)) {
                if (!container.TryAddItem(itemData, itemAmount, questItem)) {
                    return;
                }
                // The notification reports the requested amount and is built only after TryAddItem
                // has succeeded.
                UI.Notification.GroupMessageItemData groupMessageItemData = new UI.Notification.GroupMessageItemData(itemData, itemAmount);
                MonoSingleton<UI.Notification.NotificationController>.Instance
                    .PushConsoleMessage(groupMessageItemData, Values.NotificationValue.LOW_PRIORITY, false);
            }
        }

        /// <summary>
        /// Finds the item by name in the main inventory and passes it with the amount to
        /// TryRemoveItem; the result is not checked, so a failed removal gives no message.
        /// </summary>
        private void RemoveItem() {
            var mainInventory = MonoSingleton<InventoryController>.Instance.mainInventory;
            var item = MonoSingleton<InventoryController>.Instance.mainInventory.GetItem(this.itemName);
            mainInventory.TryRemoveItem(item, this.itemAmount);
        }
    }
}
