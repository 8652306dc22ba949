/*
 * A tooltip trigger whose text is the current-language translation of a Translate component's key,
 * looked up each time the tooltip is prepared.
 */
using TMPro;
using UltimateSurvival;
using UltimateSurvival.PuzzleSystem;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI
{
    public class ToolTipTriggerKnowledge : ToolTipTrigger
    {
        [SerializeField]
        Translate contentSource;

        public override void PrepareToolTip()
        {
            // The anchor is set before repositioning so the tooltip is placed against this
            // element.
            ToolTipSystem.SetInspectedRectTransform(GetComponent<RectTransform>());
            content = Language.Get(contentSource.translation);
            ToolTipSystem.SetInfo(content);
            ToolTipSystem.RepositionToolTip();
            ToolTipSystem.Open();
        }
    }
}
