/*
 * Drag-and-drop container for semi-trailer slots. Setup creates the slots and registers the
 * container with the game's SemiTrailerDragHandler. TransferToAnotherContainer moves a slot's
 * trailer through transferContainer's TryAddItem, which picks an empty slot using each slot's
 * SavedValue and the AllowSwap and AllowMoveInContainer flags. SaveValues snapshots every slot
 * into SavedValue, so the placement rules and CheckIsDifferentFromSaved depend on when it was last
 * called.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvivalMod;

public class SemiTrailerDragContainer : UIDragContainer<SemiTrailerDragContainer, SemiTrailerDragElement>
{
    #region Members

    [SerializeField] protected bool allowSwap = false;
    [SerializeField] protected bool allowMoveInContainer = false;
    #endregion

    #region Properties

    /// <summary>
    /// Indicates whether items can be swapped with other containers.
    /// </summary>
    public bool AllowSwap
    {
        get { return this.allowSwap; }
        set { this.allowSwap = value; }
    }

    /// <summary>
    /// Indicates whether items can be moved.
    /// </summary>
    public bool AllowMoveInContainer
    {
        get { return this.allowMoveInContainer; }
        set { this.allowMoveInContainer = value; }
    }

    public override bool Interactable
    {
        get
        {
            return base.Interactable;
        }
        set
        {
            // Recolouring runs only when the base setter actually changed the interactable field;
            // setting the same value again does nothing.
            bool before = interactable;
            base.Interactable = value;
            if (before == interactable)
            {
                return;
            }

            if (interactable) // Change to interactable
            {
                foreach (SemiTrailerDragElement element in DragElements)
                {
                    element.Icon.color = iconInteractableColor;

                    // ColorBlock is a struct, so it is copied, edited and assigned back for the
                    // change to apply.
                    ColorBlock color = element.colors;
                    color.normalColor = backgroundInteractableColorNormal;
                    color.highlightedColor = backgroundInteractableColorHighlighted;
                    color.pressedColor = backgroundInteractableColorPressed;
                    element.colors = color;
                }
            }
            else // Change to not interactable
            {
                foreach (SemiTrailerDragElement element in DragElements)
                {
                    element.Icon.color = iconNotInteractableColor;

                    ColorBlock color = element.colors;
                    color.normalColor = backgroundNotInteractableColorNormal;
                    color.highlightedColor = backgroundNotInteractableColorHighlighted;
                    color.pressedColor = backgroundNotInteractableColorPressed;
                    element.colors = color;
                }
            }
        }
    }
    #endregion

    public void Setup()
    {
        Setup(elementsCount);

        MonoSingleton<GameControllerSecond>.Instance.SemiTrailerDragHandler.addDragMethods(this);

    }


    #region Methods

    /// <summary>
    /// Tries to transfer an item to another container.
    /// </summary>
    /// <param name="dragElement">The drag element.</param>
    public override bool TransferToAnotherContainer(SemiTrailerDragElement dragElement)
    {
        // The element is selected in the EventSystem before any check, so it stays selected even
        // when the transfer is refused.
        EventSystem.current.SetSelectedGameObject(dragElement.gameObject);

        if (!base.TransferToAnotherContainer(dragElement))
        {
            return false;
        }

        // If the item is not empty try to put it on a free place in the transfer container.
        if (dragElement.HasItem)
        {
            // An accepted trailer is cleared from the source slot, so it moves rather than being
            // copied. An empty dragged slot counts as success without calling transferContainer.
            if (transferContainer.TryAddItem(dragElement))
            {
                dragElement.SetItem(null);
                return true;
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Tries to add an item to the first free slot.
    /// </summary>
    /// <param name="initialSlot">The slot holding the new item.</param>
    public bool TryAddItem(SemiTrailerDragElement initialSlot)
    {
        // Walks the slots in order, skipping occupied ones, and fills the first empty slot whose
        // rules accept the trailer. False means no empty slot accepted it.
        foreach (SemiTrailerDragElement dragElement in DragElements)
        {
            if (dragElement.HasItem)
            {
                continue;
            }

            ShredderSemiTrailer item = initialSlot.SemiTrailer;
            // The trailer sits where it was at the last save. An empty slot with no saved value
            // takes it. One saved for another trailer takes it only if both containers allow
            // swapping; otherwise the search moves on to a later slot.
            if (initialSlot.SavedValue == item)
            {
                if(dragElement.SavedValue == null) 
                {
                    dragElement.SetItem(item);
                    return true;
                }
                if (!(dragElement.Parent.AllowSwap && initialSlot.Parent.AllowSwap))
                {
                    continue;
                }

                dragElement.SetItem(item);
                return true;
            }
            // Otherwise, a slot whose saved value is this trailer takes it back. Failing that, any
            // empty slot takes it when its container allows moving within it.
            if (dragElement.SavedValue == item)
            {
                dragElement.SetItem(item);
                return true;
            }

            if(dragElement.Parent.AllowMoveInContainer)
            {
                dragElement.SetItem(item);
                return true;
            }
        }
        return false;
    }

    #endregion

    /// <summary>
    /// Makes the hover look persist by using the template's highlighted colour as the slot's normal
    /// colour. SetElementNormalColor puts the template's normal colour back.
    /// </summary>
    public override void SetElementHoverColorAsNormal(SemiTrailerDragElement dragElement)
    {
        base.SetElementHoverColorAsNormal(dragElement);

        ColorBlock cb = dragElement.colors;
        cb.normalColor = dragElementTemplate.colors.highlightedColor;
        dragElement.colors = cb;
    }

    public override void SetElementNormalColor(SemiTrailerDragElement dragElement)
    {
        base.SetElementNormalColor(dragElement);

        ColorBlock cb = dragElement.colors;
        cb.normalColor = dragElementTemplate.colors.normalColor;
        dragElement.colors = cb;
    }

    /// <summary>
    /// TryAddItem and CheckIsDifferentFromSaved both read this snapshot.
    /// </summary>
    public void SaveValues()
    {
        foreach(SemiTrailerDragElement item in DragElements)
        {
            item.SavedValue = item.SemiTrailer;
        } 
    }

    /// <summary>
    /// Returns true as soon as one slot's trailer differs from its snapshot by ==. A container with
    /// no slots gives false.
    /// </summary>
    public bool CheckIsDifferentFromSaved()
    {
        foreach (SemiTrailerDragElement item in DragElements)
        {
            if (item.SavedValue != item.SemiTrailer)
            {
                return true;
            }
        }
        return false;
    }

}
