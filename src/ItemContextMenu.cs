/*
 * Handles the context-menu actions for an inventory slot. Drop and split first open the counter
 * menu to choose an amount and finish in OptionClickedFromCounterMenu. The other listed actions
 * call the base handler and then the matching method on the slot's container. Action types not
 * listed here do nothing, not even the base call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

public class ItemContextMenu : UIElementContextMenu<ItemContainer, Slot>
{
    protected override void OptionClicked(ContextMenuActionType actionType, int count, Vector3 position, UIContextMenuOption fromOption)
    {
        if(actionType == ContextMenuActionType.DROP)
        {
            // Sets the touchscreen's canChange to false before the counter menu opens; drop starts
            // the counter at the whole stack.
            MonoSingleton<PlayerTouchscreen>.Instance.canChange = false;
            MonoSingleton<GUIController>.Instance.ItemContextCounterMenu.SetInfo(inspectedDragElement, position, fromOption, inspectedDragElement.CurrentItem.CurrentInStack);
            MonoSingleton<GUIController>.Instance.ItemContextCounterMenu.Open();
        }
        else if (actionType == ContextMenuActionType.SPLIT)
        {
            MonoSingleton<PlayerTouchscreen>.Instance.canChange = false;

            // Half the stack rounded up, so a stack of 7 starts the counter at 3 + 1 = 4.
            int value = inspectedDragElement.CurrentItem.CurrentInStack / 2;
            
            if (inspectedDragElement.CurrentItem.CurrentInStack % 2 != 0) value += 1;
                
            MonoSingleton<GUIController>.Instance.ItemContextCounterMenu.SetInfo(inspectedDragElement, position, fromOption, value);
            MonoSingleton<GUIController>.Instance.ItemContextCounterMenu.Open();
        }
        else if (actionType == ContextMenuActionType.CONSUME)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.ConsumeElement(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.USE)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.UseElement(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.EQUIP)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.EquipElement(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.TRANSFER)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.TransferToAnotherContainer(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.TRANSFER_ALL)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.TransferAllToAnotherContainer(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.UNEQUIP)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.UnEquipElement(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.OPEN)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.OpenElement(inspectedDragElement);
        }
        else if (actionType == ContextMenuActionType.REPAIR)
        {
            base.OptionClicked(actionType, count, position, fromOption);
            inspectedDragElement.Parent.RepairElement(inspectedDragElement);
        }
    }

    /// <summary>
    /// Second half of drop and split: the amount chosen in the counter menu reaches the slot here.
    /// </summary>
    public override void OptionClickedFromCounterMenu(ContextMenuActionType actionType, int value)
    {
        base.OptionClickedFromCounterMenu(actionType, value);

        if (actionType == ContextMenuActionType.DROP)
        {
            inspectedDragElement.OnDrop(value);
        }
        else if (actionType == ContextMenuActionType.SPLIT)
        {
            inspectedDragElement.OnSplit(value);
            // After a split, selection returns to the slot the split came from.
            EventSystem.current.SetSelectedGameObject(inspectedDragElement.gameObject);
        }
    }
}
