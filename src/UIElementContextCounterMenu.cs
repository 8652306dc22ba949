/*
 * Implements a small numeric picker that a context menu option opens to choose a count. SetInfo
 * stores the slot, anchor position, calling option and starting value, and must come before Open.
 * Open registers the picker one selection level above the slot's container, moves it under the
 * container's on-screen inspector area, and focuses the input field. Typed or stepped values are
 * clamped to the range 0 to maxlValue. ApplyClick hands the result back to the calling option.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



    public class UIElementContextCounterMenu<TContainer, TDragElement>: MonoBehaviour, IUICancelElement where TContainer : UIDragContainer<TContainer, TDragElement>
    where TDragElement : UIDragElement<TContainer, TDragElement>
{
    [SerializeField]
    protected Window window;
    public Window Window { get { return window; } }

    [SerializeField]
    protected RectTransform rectTransform;

    protected TDragElement inspectedDragElement;

    protected Vector2 defaultSize;
    protected Vector3 startPosition;

    [SerializeField]
    protected TextMeshProUGUI maxCount;
    [SerializeField]
    protected TMP_InputField actualCount;
    protected UIContextMenuOption uIContextMenuOption;

    protected int actualValue;
    protected int maxlValue;
    protected Transform parent;
    /// <summary>
    /// Caches the original parent and unscaled size. Every Open scales from this size, so repeated
    /// opens do not compound the scaling.
    /// </summary>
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
        // The level is one above the slot's container. The context menu registers at the
        // container's own level, so this picker stacks above it.
        UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, inspectedDragElement.Parent.SelectableQueueLevel + 1);

        EventSystem.current.SetSelectedGameObject(GetFirstSelected());

        transform.parent = inspectedDragElement.Parent.KeepOnScreenInspectorsRect.transform;
        transform.SetAsLastSibling();
        transform.localScale = new Vector3(1, 1, 1);
        rectTransform.sizeDelta = defaultSize * inspectedDragElement.Parent.InspectorScale;
        transform.localRotation = Quaternion.identity;
        transform.position = startPosition;

        // With a scaled height of 100, the menu first moves up 50. The clamp below then receives a
        // point offset by half the width and down 50, a net offset of (half width, 0) from the
        // anchor.
        transform.localPosition += new Vector3(0, rectTransform.sizeDelta.y / 2, 0);

        transform.localPosition = rectTransform.KeepFullyOnScreen(inspectedDragElement.Parent.KeepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x / 2, -rectTransform.sizeDelta.y / 2, 0));

        UpdateText();
        window.Open();
    }
    protected virtual void UpdateText()
    {

    }
    public virtual void SetInfo(TDragElement dragElement, Vector3 startPosition, UIContextMenuOption fromOption, int actualValue)
    {
        inspectedDragElement = dragElement;
        this.startPosition = startPosition;
        this.uIContextMenuOption = fromOption;
        this.actualValue = actualValue;
    }
    public virtual void Close()
    {
        window.Close(BackToParent, false);
    }

    public virtual bool OnCancel(out bool removeElement)
    {
        removeElement = true;
        // Focus returns to the option that opened the picker before it closes.
        EventSystem.current.SetSelectedGameObject(uIContextMenuOption.gameObject);
        OnCancelForce();
        return true;
    }
    public virtual void OnCancelForce()
    {
        PlayerTouchscreen.Instance.canChange = true;
        Close();
    }


    /// <summary>
    /// Text that fails to parse leaves the value at 0. With a maximum of 100, "250" gives 100, "-5"
    /// gives 0 and "abc" gives 0.
    /// </summary>
    public virtual void OnEndEdit(string value)
    {
        int intValue;
        int.TryParse(value, out intValue);
        intValue = Mathf.Clamp(intValue, 0, maxlValue);
        actualValue = intValue;

        UpdateText();
    }

    /// <summary>
    /// Step buttons share the same clamp. For example, a value of 3 plus -5 becomes 0.
    /// </summary>
    public virtual void OnValueAdded(int value)
    {
        actualValue = Mathf.Clamp(actualValue + value, 0, maxlValue);
        UpdateText();
    }

    public void ApplyClick()
    {
        PlayerTouchscreen.Instance.canChange = true;
        uIContextMenuOption.OptionClickedFromCounterMenu(actualValue);
    }
    public virtual GameObject GetFirstSelected()
    {
        return actualCount.gameObject;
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
