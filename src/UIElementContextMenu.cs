/*
 * Builds and shows a per-slot context menu listing the actions its container allows, minus those
 * the slot's checks reject. SetInfo stores the slot and rebuilds the option list, and must run
 * before Open. Option objects are created lazily under optionsParent, reused across openings, and
 * linked for explicit up/down navigation. Open sizes the menu by the active option count and the
 * container's inspector scale, places it at the slot, and registers it at the container's
 * selection level. Choosing an option removes that level from the selection queue.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIElementContextMenu<TContainer, TDragElement> : MonoBehaviour, IUICancelElement where TContainer : UIDragContainer<TContainer, TDragElement>
where TDragElement : UIDragElement<TContainer, TDragElement>
{
    [SerializeField]
    protected Window window;
    public Window Window { get { return window; } }

    

    [SerializeField]
    protected RectTransform rectTransform;

    protected TDragElement inspectedDragElement;

    protected Vector2 defaultSize;

    [SerializeField]
    protected Vector2 additionalSizePerElement;

    [SerializeField]
    protected UIContextMenuOption optionTemplate;

    /// <summary>
    /// Kept parallel to the children of optionsParent. CreateOptions compares the list index with
    /// childCount, so optionsParent must hold only these options.
    /// </summary>
    protected List<UIContextMenuOption> menuOptions = new List<UIContextMenuOption>();

    protected Transform parent;
    [SerializeField]
    protected Transform optionsParent;

    protected int activeOptionsCount;
    private void Awake()
    {
        parent = transform.parent;
        defaultSize = rectTransform.sizeDelta;
    }

    public void BackToParent()
    {
        transform.parent = parent;
    }
    public virtual void Open()
    {
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, inspectedDragElement.Parent.SelectableQueueLevel);


        EventSystem.current.SetSelectedGameObject(GetFirstSelected());

        transform.parent = inspectedDragElement.Parent.KeepOnScreenInspectorsRect.transform;
        transform.SetAsLastSibling();
        transform.localScale = new Vector3(1, 1, 1);
        // Example: default size (200, 40), (0, 30) per option, 3 options and scale 1.5 give ((200,
        // 40) + (0, 90)) × 1.5 = (300, 195).
        rectTransform.sizeDelta = (defaultSize + additionalSizePerElement * activeOptionsCount) * inspectedDragElement.Parent.InspectorScale;
        for (int index = 0; index < activeOptionsCount; index++)
        {
            menuOptions[index].SetSizeScale(inspectedDragElement.Parent.InspectorScale);
        }
        transform.localRotation = Quaternion.identity;
        transform.position = inspectedDragElement.transform.position;
        // The candidate position is the slot's position shifted right by half the menu width and
        // down by half its height. The container's keep-on-screen helper then adjusts it to stay
        // inside the inspector area.
        transform.localPosition = rectTransform.KeepFullyOnScreen(inspectedDragElement.Parent.KeepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x / 2, -rectTransform.sizeDelta.y / 2, 0));



        window.Open();
    }
    public virtual void Close()
    {
        window.Close(BackToParent, false);
    }

    public virtual void SetInfo(TDragElement dragElement)
    {
        inspectedDragElement = dragElement;
        CreateOptions();
    }
    /// <summary>
    /// Each skipped action increments extraIndex and holds index back, so menu slot index shows
    /// action index + extraIndex. The loop bound also shrinks by one for each skip. For actions
    /// [CONSUME, USE, X] with CanConsume false, slot 0 gets USE, slot 1 gets X, and
    /// activeOptionsCount becomes 2.
    /// </summary>
    protected virtual void CreateOptions()
    {
        int extraIndex = 0;
        for (int index = 0; index < inspectedDragElement.Parent.ContextMenuActionType.Count - extraIndex; index++)
        {
            if (inspectedDragElement.Parent.ContextMenuActionType[index + extraIndex] == ContextMenuActionType.CONSUME && !inspectedDragElement.CanConsume())
            {
                extraIndex++;
                index--;
                continue;
            }
            if (inspectedDragElement.Parent.ContextMenuActionType[index + extraIndex] == ContextMenuActionType.USE && !inspectedDragElement.CanUse())
            {
                extraIndex++;
                index--;
                continue;
            }
            if (inspectedDragElement.Parent.ContextMenuActionType[index + extraIndex] == ContextMenuActionType.OPEN && !inspectedDragElement.CanOpen())
            {
                extraIndex++;
                index--;
                continue;

            }
            if (inspectedDragElement.Parent.ContextMenuActionType[index + extraIndex] == ContextMenuActionType.REPAIR && !inspectedDragElement.CanBeRepaired())
            {
                extraIndex++;
                index--;
                continue;

            }

            // Options are only ever appended, so with the children matching menuOptions, this
            // creates exactly the one missing slot at index.
            if (optionsParent.transform.childCount <= index)
            {
                CreateOption(index);
            }

            menuOptions[index].gameObject.SetActive(true);
            menuOptions[index].SetInfo(inspectedDragElement.Parent.ContextMenuActionType[index + extraIndex], OptionClicked, OptionClickedFromCounterMenu);
        }
        activeOptionsCount = inspectedDragElement.Parent.ContextMenuActionType.Count - extraIndex;
        // Slots left over from an earlier, longer list are hidden rather than destroyed, so later
        // openings can reuse them.
        if(inspectedDragElement.Parent.ContextMenuActionType.Count - extraIndex < optionsParent.transform.childCount)
        {
            for (int i = inspectedDragElement.Parent.ContextMenuActionType.Count - extraIndex; i < optionsParent.transform.childCount; i++)
            {
                menuOptions[i].gameObject.SetActive(false);
            }
        }
    }
    protected virtual void CreateOption(int index)
    {
        UIContextMenuOption contextMenuOption = Instantiate(optionTemplate);
        contextMenuOption.transform.SetParent(optionsParent);
        contextMenuOption.transform.localScale = Vector3.one;
        contextMenuOption.transform.localRotation = optionTemplate.transform.localRotation;
        contextMenuOption.transform.localPosition = optionTemplate.transform.localPosition;

        // Each new option links up to the previous one, and the previous one links down to it,
        // forming a chain in creation order.
        contextMenuOption.SetNavigationMode(Navigation.Mode.Explicit);

        if (index > 0)
        {
            contextMenuOption.SetNavigationUp(menuOptions[index - 1]);
            menuOptions[index - 1].SetNavigationMode(Navigation.Mode.Explicit);
            menuOptions[index - 1].SetNavigationDown(contextMenuOption);
        }

        menuOptions.Add(contextMenuOption);
    }
    protected virtual void OptionClicked(ContextMenuActionType actionType, int count, Vector3 position, UIContextMenuOption fromOption)
    {
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(inspectedDragElement.Parent.SelectableQueueLevel);
    }
    public virtual void OptionClickedFromCounterMenu(ContextMenuActionType actionType, int value)
    {
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(inspectedDragElement.Parent.SelectableQueueLevel);
    }




    /// <summary>
    /// Focus goes back to the inspected slot before the menu closes. The handler is then reported
    /// handled and removed.
    /// </summary>
    public virtual bool OnCancel(out bool removeElement)
    {
        removeElement = true;
        EventSystem.current.SetSelectedGameObject(inspectedDragElement.gameObject);
        OnCancelForce();
        return true;
    }

    public virtual void OnCancelForce()
    {
        Close();
    }


    /// <summary>
    /// Requires at least one option to have been created, since it reads the first list entry.
    /// </summary>
    public virtual GameObject GetFirstSelected()
    {
        return menuOptions[0].gameObject;
    }
    public bool OnScrollVertical(float value)
    {
        return false;
    }
    public bool OnScrollHorizontal(float value)
    {
        return false;
    }
}
