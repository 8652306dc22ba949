/*
 * Manages one pick-up-and-place gesture over the slots of a container, in one of three modes:
 * mouse drag, submit-driven move, and split. addDragMethods subscribes the handler to a
 * container's events. The begin methods then record the touched slot in lastDragElement and set
 * exactly one mode flag, and a second submit or left press ends a move or split. Cancelling goes
 * through OnCancel or OnCancelForce, which reset all three modes. Creating the floating drag
 * visual, finishing a drag and returning an item are left to subclasses through empty virtual
 * hooks.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class UIDragHandler<TContainer, TDragElement> : MonoBehaviour, IUICancelElement where TContainer : UIDragContainer<TContainer, TDragElement>
    where TDragElement : UIDragElement<TContainer, TDragElement>
{
    [SerializeField]
    protected float draggedItemScale = 0.85f;
    [SerializeField]
    protected float draggedItemAlpha = 0.75f;

    public bool IsDragging { get { return isDragging; } }

    #region Assigns
    /// <summary>
    /// Must be called once per container before any gesture works. Calling it twice for the same
    /// container subscribes every handler twice.
    /// </summary>
    public virtual void addDragMethods(TContainer collection)
    {
        collection.onBeginDrag += OnBeginDrag;
        collection.onDrag += OnDrag;
        collection.onEndDrag += OnEndDrag;
        collection.actionSubmit += OnBeginMove;
        collection.actionSplit += OnBeginSplit;
        collection.actionSplitValue += OnBeginSplit;
        collection.actionPointerDown += TryEndSplitByPointer;
    }
    /// <summary>
    /// Empty here. OnBeginDrag reads draggedItemRT right after this call, so an override must
    /// create the visual and assign draggedItemRT.
    /// </summary>
    protected virtual void CreateDragElement(TDragElement dragElement)
    {

    }
    /// <summary>
    /// Projects the pointer's screen position onto the plane of the parent canvas, using the camera
    /// that saw the press. The visual's world position is then set to that point, so it follows the
    /// cursor exactly.
    /// </summary>
    protected virtual void SetDragElementPosition(PointerEventData data)
    {
        Camera eventCamera = data.pressEventCamera;

        Vector3 localPoint;

        RectTransformUtility.ScreenPointToWorldPointInRectangle(parentCanvasRT, data.position, eventCamera, out localPoint);

        draggedItemRT.position = localPoint;
    }
    #endregion

    protected bool isDragging;
    protected bool isMoving;
    protected bool isSpliting;
    protected int splitValue;

    protected RectTransform draggedItemRT;
    protected Canvas canvas;
    protected RectTransform parentCanvasRT;
    protected Vector2 dragOffset;

    protected TDragElement lastDragElement;

    #region Events
    /// <summary>
    /// A left press on any slot while splitting goes through OnBeginSplit. With isSpliting set,
    /// that call ends the split on the pressed slot.
    /// </summary>
    public virtual void TryEndSplitByPointer(PointerEventData data, TDragElement dragElement)
    {
        if (data.button == PointerEventData.InputButton.Left && isSpliting)
        {
            OnBeginSplit(dragElement);
        }
    }
    protected virtual void OnBeginDrag(PointerEventData data, TDragElement dragElement)
    {
        if (!dragElement.HasItem)
        {
            return;
        }

        lastDragElement = dragElement;
        
        isDragging = true;

        CreateDragElement(dragElement);

        // The canvas rect is cached here because every later SetDragElementPosition call projects
        // onto it.
        parentCanvasRT = dragElement.Parent.Canvas.GetComponent<RectTransform>();

        // Keeping world position during reparenting and moving the visual to last sibling makes it
        // draw above the container's slots.
        draggedItemRT.SetParent(parentCanvasRT, true);
        draggedItemRT.transform.SetAsLastSibling();

        draggedItemRT.localScale = Vector3.one * (draggedItemScale);
        draggedItemRT.localRotation = Quaternion.identity;
        // The copy takes the source slot's size before the scale above shrinks it.
        draggedItemRT.sizeDelta = dragElement.GetComponent<RectTransform>().sizeDelta;

        SetDragElementPosition(data);
    }
    protected virtual void OnDrag(PointerEventData data, TDragElement dragElement)
    {
        if (!isDragging)
        {
            return;
        }

        SetDragElementPosition(data);
    }
    protected virtual void OnEndDrag(PointerEventData data, TDragElement dragElement)
    {

    }

    /// <summary>
    /// The checks run in order. An active drag blocks submit entirely. A second submit during a
    /// split or a move ends that mode on this slot. Only when idle, and when the slot has an item,
    /// does a new move start.
    /// </summary>
    protected virtual void OnBeginMove(BaseEventData data, TDragElement dragElement)
    {
        if (isDragging)
        {
            return;
        }
        if (isSpliting)
        {
            OnEndSplit(dragElement);
            return;
        }
        if (isMoving)
        {
            OnEndMove(dragElement);
            return;
        }
        if (!dragElement.HasItem)
        {
            return;
        }


        lastDragElement = dragElement;
        isMoving = true;

        dragElement.Parent.SetElementHoverColorAsNormal(dragElement);
    }
    protected virtual void OnEndMove(TDragElement dragElement)
    {
        lastDragElement.Parent.SetElementNormalColor(lastDragElement);
    }

    /// <summary>
    /// Acts as a toggle. The first call on a slot with an item starts a split, and any call while
    /// splitting ends it.
    /// </summary>
    protected virtual void OnBeginSplit(TDragElement dragElement)
    {
        if (isSpliting)
        {
            OnEndSplit(dragElement);
            return;
        }

        if (!dragElement.HasItem)
        {
            return;
        }

        lastDragElement = dragElement;
        isSpliting = true;

        dragElement.Parent.SetElementHoverColorAsNormal(dragElement);
    }

    /// <summary>
    /// Same toggle as the overload above, but it also stores the amount to split. The amount is
    /// kept only when a split starts.
    /// </summary>
    protected virtual void OnBeginSplit(TDragElement dragElement, int value)
    {
        if (isSpliting)
        {
            OnEndSplit(dragElement);
            return;
        }

        if (!dragElement.HasItem)
        {
            return;
        }

        lastDragElement = dragElement;
        splitValue = value;
        isSpliting = true;

        dragElement.Parent.SetElementHoverColorAsNormal(dragElement);
    }
    protected virtual void OnEndSplit(TDragElement dragElement)
    {
        lastDragElement.Parent.SetElementNormalColor(lastDragElement);
    }
    #endregion

    #region Resets
    /// <summary>
    /// Each reset acts only if its mode is active, so calling all three is harmless when idle. A
    /// cancelled drag returns its item, refreshes the source slot and destroys the floating visual.
    /// </summary>
    public void ResetDrag()
    {
        if (isDragging)
        {
            PutItemBack(lastDragElement);

            lastDragElement.Refresh();

            Destroy(draggedItemRT.gameObject);

            isDragging = false;
        }
    }
    public void ResetMove()
    {
        if (isMoving)
        {
            isMoving = false;

            lastDragElement.Parent.SetElementNormalColor(lastDragElement);
        }
    }
    public void ResetSplit()
    {
        if (isSpliting)
        {
            isSpliting = false;

            lastDragElement.Parent.SetElementNormalColor(lastDragElement);
        }
    }

    protected virtual void PutItemBack(TDragElement initialElement)
    {

    }
    #endregion

    #region Cancel
    /// <summary>
    /// Always reports the cancel as handled and asks for this handler to be removed from the
    /// caller's queue.
    /// </summary>
    public virtual bool OnCancel(out bool removeElement)
    {
        removeElement = true;
        OnCancelForce();
        return true;
    }

    public virtual void OnCancelForce()
    {
        ResetDrag();
        ResetMove();
        ResetSplit();
    }

    public virtual GameObject GetFirstSelected()
    {
        return lastDragElement.gameObject;
    }

    public bool OnScrollVertical(float value)
    {
        return false;
    }
    public bool OnScrollHorizontal(float value)
    {
        return false;
    }
    #endregion
}
