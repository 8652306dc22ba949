/*
 * Turns a selectable Unity UI slot into a source of typed events for drag, pointer, selection and
 * submit input. Each input callback from the event system is passed to a matching protected Invoke
 * method. That method raises the public event, with the element itself cast to TDragElement, so
 * subscribers such as a container or drag handler know which slot fired. The item-related checks
 * all answer false here, so a slot can only be dragged, moved, consumed, used, opened or repaired
 * once a subclass overrides them.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The self-referencing constraints make TDragElement the concrete subclass. That is what lets
/// "this as TDragElement" succeed, and lets every event carry the derived type without a cast at
/// the subscriber.
/// </summary>
public abstract class UIDragElement<TContainer, TDragElement> : Selectable, IBeginDragHandler, IEventSystemHandler,
    IDragHandler, IEndDragHandler, ISubmitHandler, ICancelHandler, ISubmitHoldHandler, ISubmitDoubleHandler
    where TContainer : UIDragContainer<TContainer, TDragElement>
    where TDragElement : UIDragElement<TContainer, TDragElement>
{
    #region Fields & Properties
    /// <summary>
    /// Serialized so the owning container can be wired up in the inspector. Parent exposes it so it
    /// can be reassigned at runtime.
    /// </summary>
    [SerializeField]
    protected TContainer parent;
    /// <summary>
    /// Each instance gets its own message object. Copy replaces it on the target instead of sharing
    /// this one.
    /// </summary>
    public Message<TDragElement> messageRefreshed = new Message<TDragElement>();
    [SerializeField]
    public TextMeshProUGUI indexText;
    public delegate void BaseAction(BaseEventData data, TDragElement wrapper);
    public event BaseAction actionSelect;
    public event BaseAction actionDeselect;
    public delegate void PointerAction(PointerEventData data, TDragElement wrapper);
    public event PointerAction actionPointerDown;
    public event PointerAction actionPointerUp;
    public event PointerAction actionPointerEnter;
    public event PointerAction actionPointerExit;
    public event PointerAction actionBeginDrag;
    public event PointerAction actionDrag;
    public event PointerAction actionEndDrag;
    public event BaseAction actionSubmit;
    public event BaseAction actionCancel;
    public delegate void CustomAction(TDragElement wrapper);
    public event CustomAction actionSubmitHold;
    public event CustomAction actionSubmitDouble;
    public delegate void CustomActionValue(TDragElement wrapper, int value);
    public TContainer Parent { get => parent; set => parent = value; }
    /// <summary>
    /// Drag handlers and context menus return early when this is false. A subclass that holds an
    /// item must override it to report true.
    /// </summary>
    public virtual bool HasItem { get { return false; } }
    #endregion
    /// <summary>
    /// Copies this slot's event wiring and container onto another slot of the same kind. Delegates
    /// are immutable, so each event on toCopy starts with the subscriber list this slot has at the
    /// moment of the call. Later += or -= on either slot does not affect the other.
    /// </summary>
    public virtual void Copy(ref TDragElement toCopy)
    {
        // A fresh message rather than this slot's own, so refresh listeners are not carried
        // across.
        toCopy.messageRefreshed = new Message<TDragElement>();

        toCopy.actionSelect = actionSelect;
        toCopy.actionDeselect = actionDeselect;
        toCopy.actionPointerDown = actionPointerDown;
        toCopy.actionPointerUp = actionPointerUp;
        toCopy.actionPointerEnter = actionPointerEnter;
        toCopy.actionPointerExit = actionPointerExit;
        toCopy.actionBeginDrag = actionBeginDrag;
        toCopy.actionDrag = actionDrag;
        toCopy.actionEndDrag = actionEndDrag;
        toCopy.actionSubmit = actionSubmit;
        toCopy.actionCancel = actionCancel;
        toCopy.actionSubmitHold = actionSubmitHold;
        toCopy.actionSubmitDouble = actionSubmitDouble;

        // Assigned last. A slot copied this way then reports to the same container as the source.
        toCopy.Parent = Parent;
    }

    #region Checks
    /// <summary>
    /// This and the checks below gate which context menu actions are offered. With the defaults,
    /// CONSUME, USE, REPAIR and OPEN are all filtered out.
    /// </summary>
    public virtual bool CanConsume()
    {
        return false;
    }
    public virtual bool CanUse()
    {
        return false;
    }
    public virtual bool CanBeRepaired()
    {
        return false;
    }
    public virtual bool CanOpen()
    {
        return false;
    }
    /// <summary>
    /// A no-op hook. The drag handler calls it after putting a cancelled drag's item back, so a
    /// subclass can redraw its contents.
    /// </summary>
    public virtual void Refresh()
    {

    }
    #endregion

    #region Set UI
    /// <summary>
    /// Skipped when no label is assigned, so slots without an index text can still be numbered
    /// safely. For example, 3 is shown as "3".
    /// </summary>
    public void SetIndexText(int value)
    {
        if (indexText)
        {
            indexText.text = value.ToString();
        }
    }
    #endregion

    #region Invokes
    /// <summary>
    /// Each Invoke method raises its event only when at least one subscriber is attached. With no
    /// subscribers, the input is silently dropped.
    /// </summary>
    protected void InvokeOnBeginDrag(PointerEventData data, TDragElement dragElement)
    {
        if (actionBeginDrag != null)
        {
            actionBeginDrag(data, dragElement);
        }
    }
    protected void InvokeOnDrag(PointerEventData data, TDragElement dragElement)
    {
        if (actionDrag != null)
        {
            actionDrag(data, dragElement);
        }
    }
    protected void InvokeOnEndDrag(PointerEventData data, TDragElement dragElement)
    {
        if (actionEndDrag != null)
        {
            actionEndDrag(data, dragElement);
        }
    }
    protected void InvokeActionPointerDown(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerDown != null)
        {
            actionPointerDown(data, dragElement);
        }
    }
    protected void InvokeActionPointerUp(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerUp != null)
        {
            actionPointerUp(data, dragElement);
        }
    }
    protected void InvokeActionPointerEnter(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerEnter != null)
        {
            actionPointerEnter(data, dragElement);
        }
    }
    protected void InvokeActionPointerExit(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerExit != null)
        {
            actionPointerExit(data, dragElement);
        }
    }
    protected void InvokeActionSelect(BaseEventData data, TDragElement dragElement)
    {
        if (actionSelect != null)
        {
            actionSelect(data, dragElement);
        }
    }
    protected void InvokeActionDeselect(BaseEventData data, TDragElement dragElement)
    {
        if (actionDeselect != null)
        {
            actionDeselect(data, dragElement);
        }
    }
    protected void InvokeActionSubmit(BaseEventData data, TDragElement dragElement)
    {
        if (actionSubmit != null)
        {
            actionSubmit(data, dragElement);
        }
    }
    protected void InvokeActionCancel(BaseEventData data, TDragElement dragElement)
    {
        if (actionCancel != null)
        {
            actionCancel(data, dragElement);
        }
    }
    protected void InvokeActionSubmitHold(TDragElement dragElement)
    {
        if (actionSubmitHold != null)
        {
            actionSubmitHold(dragElement);
        }
    }
    protected void InvokeActionSubmitDouble(TDragElement dragElement)
    {
        if (actionSubmitDouble != null)
        {
            actionSubmitDouble(dragElement);
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// Drag events are forwarded only for the left mouse button. A right or middle button drag
    /// raises none of the begin, drag or end events.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)         
        {
            return;
        }

        InvokeOnBeginDrag(eventData, this as TDragElement);
    }
    /// <summary>
    /// Cancel, submit, submit-hold and submit-double come from the event system or a custom input
    /// source. They are forwarded without filtering.
    /// </summary>
    public virtual void OnCancel(BaseEventData eventData)
    {
        InvokeActionCancel(eventData, this as TDragElement);
    }
    public virtual void OnDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        InvokeOnDrag(eventData, this as TDragElement);
    }
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left)
        {
            return;
        }

        InvokeOnEndDrag(eventData, this as TDragElement);
    }
    public virtual void OnSubmit(BaseEventData eventData)
    {
        InvokeActionSubmit(eventData, this as TDragElement);
    }
    public virtual void OnSubmitHoldDown()
    {
        InvokeActionSubmitHold(this as TDragElement);
    }
    public virtual void OnSubmitDouble()
    {
        InvokeActionSubmitDouble(this as TDragElement);
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The base call runs first, so the Selectable visual state is already updated when subscribers
    /// react.
    /// </summary>
    public override void OnSelect(BaseEventData data)
    {
        base.OnSelect(data);

        InvokeActionSelect(data, this as TDragElement);
    }
    public override void OnDeselect(BaseEventData data)
    {
        base.OnDeselect(data);

        InvokeActionDeselect(data, this as TDragElement);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        InvokeActionPointerEnter(eventData, this as TDragElement);
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        InvokeActionPointerExit(eventData, this as TDragElement);
    }
    /// <summary>
    /// The base is not called here, unlike the other overrides, so only subscribers see a pointer
    /// press.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        InvokeActionPointerDown(eventData, this as TDragElement);
    }
    /// <summary>
    /// Pointer-up does call the base before notifying, matching enter, exit, select and deselect.
    /// </summary>
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        InvokeActionPointerUp(eventData, this as TDragElement);
    }
    #endregion
    public void OnSubmitHold()
    {
    }
}
