/*
 * Build-panel tooltip that exposes its RectTransform and sizes its height to the content plus a
 * fixed padding.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class ToolTipSystemBuildablePanel : ToolTipSystem
    {
        [Header("Build Panel parameteres")]
        [SerializeField] private int defaultHeight = 45;
       
        public RectTransform ObjectRectTransform { get => rectTransform; set => rectTransform = value; }

        /// <summary>
        /// Keeps the width; for example, contentSize 100 with defaultHeight 45 gives a height of
        /// 145.
        /// </summary>
        public void ResizeToolTipBuildPanel(float contentSize)
        {
            toolTip.sizeDelta = new Vector2(toolTip.sizeDelta.x, contentSize + defaultHeight);
        }

    }
}
