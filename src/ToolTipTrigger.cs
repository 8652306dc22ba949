/*
 * Opens the tooltip on both pointer enter and selection, and closes it on pointer exit or
 * deselection, so mouse and gamepad navigation share one path. Subclasses override PrepareToolTip
 * to supply their own text.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler 
{
    [SerializeField] private ToolTipSystem toolTipSystem;
    [SerializeField] protected string content;

    public ToolTipSystem ToolTipSystem { get => toolTipSystem; set => toolTipSystem = value; }

    public void OnSelect(BaseEventData eventData)
    {
        PrepareToolTip();
    }

    public virtual void OnDeselect(BaseEventData eventData)
    {
        toolTipSystem.CloseBySelectionLose();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        PrepareToolTip();
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        toolTipSystem.CloseBySelectionLose();
    }

    /// <summary>
    /// The inspected transform is set before RepositionToolTip, which positions the panel from it.
    /// </summary>
    public virtual void PrepareToolTip()
    {
        toolTipSystem.SetInspectedRectTransform(GetComponent<RectTransform>());
        // The base version always shows the GameObject's name, overwriting any serialized content.
        content = transform.name;
        toolTipSystem.SetInfo(content);
        toolTipSystem.RepositionToolTip();
        toolTipSystem.Open();
    }
}
