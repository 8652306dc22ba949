/*
 * Tooltip whose text is the linked technology's description.
 */
using Evlemex.OccupyMars.TechTree;
using UnityEngine;

public class ToolTipTriggerTechnologyInfoNode : ToolTipTrigger
{
    [SerializeField] private TechTreeTechnology technologyNode;
    public override void PrepareToolTip()
    {
        ToolTipSystem.SetInspectedRectTransform(GetComponent<RectTransform>());
        content = technologyNode.TechnologyDescription;
        ToolTipSystem.SetInfo(content);
        ToolTipSystem.RepositionToolTip();
        ToolTipSystem.Open();
    }
}
