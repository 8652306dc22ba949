/*
 * Tooltip trigger that shows the progress bar's development-progress text, anchored to this
 * object's RectTransform. The anchor and text are set before the tooltip is repositioned and
 * opened.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.TechTree
{
    public class ToolTipTriggerTechPoints : ToolTipTrigger
    {
        [SerializeField] private TechTreeUIManager techTreeManager;
        [SerializeField] private ProgressBarTechTree progressBarTechTree;

        public override void PrepareToolTip()
        {
            ToolTipSystem.SetInspectedRectTransform(gameObject.GetComponent<RectTransform>());
            content = progressBarTechTree.DevProgressInfo;
            ToolTipSystem.SetInfo(content);
            ToolTipSystem.RepositionToolTip();
            ToolTipSystem.Open();
        }
    }
}
