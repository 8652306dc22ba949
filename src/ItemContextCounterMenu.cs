/*
 * Counter menu for item slots whose upper limit is the inspected slot's current stack size, shown
 * alongside the current value.
 */
using UnityEngine;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine.UI;
using UnityEngine.Events;

public class ItemContextCounterMenu : UIElementContextCounterMenu<ItemContainer, Slot>
{
    protected override void UpdateText()
    {
        base.UpdateText();
        maxCount.text = maxlValue.ToString("");
        actualCount.text = actualValue.ToString("");
    }

    public override void SetInfo(Slot dragElement, Vector3 startPosition, UIContextMenuOption fromOption, int actualValue)
    {
        base.SetInfo(dragElement, startPosition, fromOption, actualValue);
        // Runs after base.SetInfo, which provides inspectedDragElement; the maximum is the whole
        // stack.
        maxlValue = inspectedDragElement.CurrentItem.CurrentInStack;
    }
}
