/*
 * Tooltip whose text is the linked requirement element's description; it is otherwise shown
 * exactly like the base trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Todo;

public class ToolTipTriggerTechTreeRequirement : ToolTipTrigger, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField] private TechTreeRequirementElement requirementElement;

    public override void PrepareToolTip()
    {
        ToolTipSystem.SetInspectedRectTransform(GetComponent<RectTransform>());

        content = requirementElement.Description;

        ToolTipSystem.SetInfo(content);

        ToolTipSystem.RepositionToolTip();
        ToolTipSystem.Open();
    }
    
}
