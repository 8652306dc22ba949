/*
 * Drives a separate buildable-panel tooltip instead of the inherited ToolTipSystem. The panel is
 * resized to the building details' content size before it is positioned, and both close paths are
 * redirected to that panel.
 */
using Evlemex.OccupyMars.BuildingsUI;
using UnityEngine;
using UnityEngine.EventSystems;

public class ToolTipTriggerBuildButton : ToolTipTrigger
{
    [SerializeField] private BuildingDetailsWindow buildingDetails;
    [SerializeField] public ToolTipSystemBuildablePanel toolTipSystemBuildable;
    public override void PrepareToolTip()
    {
        toolTipSystemBuildable.SetInspectedRectTransform(GetComponent<RectTransform>());
        // Resizing happens before RepositionToolTip so the placement offset uses the new size.
        toolTipSystemBuildable.ResizeToolTipBuildPanel(buildingDetails.ContentSize);
        toolTipSystemBuildable.RepositionToolTip();
        toolTipSystemBuildable.Open();
    }
    
    public override void OnDeselect(BaseEventData eventData)
    {
        toolTipSystemBuildable.CloseBySelectionLose();
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
        toolTipSystemBuildable.CloseBySelectionLose();
    }
}
