using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using UltimateSurvivalMod;
using UnityEngine;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// The row of quick slots. Selecting a slot equips its item, selecting it again (or cancelling) puts the item away,
    /// and a change in the selected slot re-equips what is now in it.
    /// </summary>
    public class Hotbar : MonoBehaviour
    {
        /// <summary>Sent with the index of every slot the player tries to select.</summary>
        public static Message<int> OnTryHotbarSelect = new Message<int>();

        private static bool s_CancelEventDisabled;

        public ItemContainer m_HotbarContainer;
        public List<Slot> m_HotbarSlots = new List<Slot>();

        [SerializeField] private int m_SlotCount = 6;

        private int m_SelectedIndex = -1;

        /// <summary>While disabled, cancelling does not put the equipped item away (a tool uses the cancel input itself).</summary>
        public static void DisableCancelEvent(bool disable)
        {
            s_CancelEventDisabled = disable;
        }

        /// <summary>Gives the container its holders and listens to its slots.</summary>
        public void Init()
        {
            if (m_HotbarContainer == null)
                return;
            m_HotbarContainer.Setup(InventoryController.Instance.GetListHolders(m_SlotCount));
            m_HotbarSlots = m_HotbarContainer.DragElements;
            foreach (var slot in m_HotbarSlots)
                if (slot.ItemHolder)
                    slot.ItemHolder.Updated.AddListener(On_HolderUpdated);
            PlayerInputHandler.OnCancel += On_Cancel;
        }

        private void OnDestroy()
        {
            PlayerInputHandler.OnCancel -= On_Cancel;
        }

        public Slot GetSelectedSlot()
        {
            return m_SelectedIndex >= 0 && m_SelectedIndex < m_HotbarSlots.Count ? m_HotbarSlots[m_SelectedIndex] : null;
        }

        /// <summary>Index of the selected slot, -1 when none is.</summary>
        public int getIndexOfSelected()
        {
            return GetSelectedSlot() != null ? m_SelectedIndex : -1;
        }

        /// <summary>
        /// Selects the slot and equips its item; the selected slot again deselects it and puts the item away (equips it again when it was put away meanwhile).
        /// False when there is no such slot or the player may not change the item now.
        /// </summary>
        public bool TrySelectSlot(int index)
        {
            OnTryHotbarSelect.Send(index);
            if (index < 0 || index >= m_HotbarSlots.Count)
                return false;

            var player = GameController.LocalPlayer;
            // A carried drag-builder part is let go first (its end-drag puts it back in the hotbar); nothing is selected if it stays.
            if (player != null && player.SelectedDragableObject.Get() is DragBuilderPart && !player.DragObject.TryStop())
                return false;
            if (index == m_SelectedIndex && (player == null || player.EquippedItem.Get() != null))
            {
                // Deselected first: an item written to as it is put away (a jetpack's levels) updates its slot, and
                // On_HolderUpdated would draw it again.
                m_SelectedIndex = -1;
                if (player != null && !player.ChangeEquippedItem.Try(null, false))
                {
                    m_SelectedIndex = index;
                    return false;
                }
                return true;
            }

            var slot = m_HotbarSlots[index];
            // A drag-builder part is not drawn: it leaves the slot (left unselected) and is carried in the hands, its end-drag putting it back.
            var part = slot.HasItem && slot.CurrentItem.ItemData.WorldObject != null ? slot.CurrentItem.ItemData.WorldObject.GetComponent<DragBuilderPart>() : null;
            int previous = m_SelectedIndex;
            if (part != null && player != null)
            {
                // Deselected first (as above), the drawn item is put away; refused, the part stays in its slot.
                m_SelectedIndex = -1;
                if (player.EquippedItem.Get() != null && !player.ChangeEquippedItem.Try(null, false))
                {
                    m_SelectedIndex = previous;
                    return false;
                }
                var item = slot.CurrentItem;
                m_HotbarContainer.TryRemoveItem(item);
                part = Instantiate(part);
                part.ItemToAdd = item;
                part.SetObjectSize();
                player.DragObject.RemoveStopTryerAll();
                player.DragObject.AddStopTryer(() => { part.EndDragFunctionWrap(); return true; });
                part.TakeObjectFromHotbar();
                // Saved as a part in the world while carried (as one taken from the ground); its end-drag removes the record.
                part.initSave();
                return true;
            }
            m_SelectedIndex = index;
            if (player != null && !player.ChangeEquippedItem.Try(slot.HasItem ? slot.CurrentItem : null, false))
            {
                m_SelectedIndex = previous;
                return false;
            }
            return true;
        }

        /// <summary>Deselects and puts the item away at once.</summary>
        public void resetSelectedSlot()
        {
            m_SelectedIndex = -1;
            var player = GameController.LocalPlayer;
            if (player != null && player.EquippedItem.Get() != null)
                player.ChangeEquippedItem.Try(null, true);
        }

        /// <summary>Reads the hotbar keys of this frame: a number key selects that slot, next/previous step through them.</summary>
        public void TryPickItemFromHotbar()
        {
            var input = GameControllerSecond.RewiredInput.inputVarPlayerMovement;
            bool[] keys = { input.hotbar1Down, input.hotbar2Down, input.hotbar3Down, input.hotbar4Down, input.hotbar5Down, input.hotbar6Down };
            for (int i = 0; i < keys.Length; i++)
                if (keys[i])
                {
                    TrySelectSlot(i);
                    return;
                }

            int count = m_HotbarSlots.Count;
            if (count == 0)
                return;
            if (input.hotbarNext)
                TrySelectSlot(m_SelectedIndex < 0 ? 0 : (m_SelectedIndex + 1) % count);
            else if (input.hotbarPrevious)
                TrySelectSlot(m_SelectedIndex < 0 ? count - 1 : (m_SelectedIndex - 1 + count) % count);
        }

        private void On_HolderUpdated(ItemHolder holder)
        {
            var selected = GetSelectedSlot();
            if (selected == null || selected.ItemHolder != holder)
                return;
            var player = GameController.LocalPlayer;
            if (player == null || player.EquippedItem.Get() == null)
                return;
            var item = holder.CurrentItem;
            if (player.EquippedItem.Get() != item)
                player.ChangeEquippedItem.Try(item, true);
        }

        private void On_Cancel()
        {
            if (s_CancelEventDisabled)
                return;
            if (GetSelectedSlot() != null)
                resetSelectedSlot();
        }
    }
}
