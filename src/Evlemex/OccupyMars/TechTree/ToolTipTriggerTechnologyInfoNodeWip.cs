using UnityEngine;
using UnityEngine.EventSystems;

namespace Evlemex.OccupyMars.TechTree
{
    public class ToolTipTriggerTechnologyInfoNodeWip : ToolTipTrigger
    {
        [SerializeField] private ToolTipTriggerTechnologyInfoNode techNode;
        private void Start()
        {
            // When active, this trigger borrows the node trigger's tooltip system and disables
            // that node trigger, so only this one handles the tooltip.
            if(gameObject.activeSelf)
            {
                ToolTipSystem = techNode.ToolTipSystem;
                techNode.enabled = false;
            }
        }

        public override void PrepareToolTip()
        {
            ToolTipSystem.SetInspectedRectTransform(gameObject.GetComponent<RectTransform>());
            // Always shows the same translated description, whatever node it sits on.
            content = Language.Get(KeyTranslation.FinalTechtree_PumpExtensionDesc);
            ToolTipSystem.SetInfo(content);
            ToolTipSystem.RepositionToolTip();
            // Opens only after anchor, text and position are set, so the tooltip appears already
            // placed.
            ToolTipSystem.Open();
        }
    }
}
