using System;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    /// <summary>
    /// Holds the presentation settings for one tech tree. Each property wraps a serialized field,
    /// so values set in the inspector are what callers read.
    /// </summary>
    [Serializable]
    public class TechTreeUIData : MonoBehaviour
    {
        /// <summary>
        /// The type of the techtree that will be set.
        /// </summary>
        public TechTreeEnums.Category TechTreeType
        {
            get { return techTreeType; }
            set { techTreeType = value; }
        }

        /// <summary>
        /// The background of the techtree that will be set.
        /// </summary>
        public Sprite TechTreeWaterMarkBG
        {
            get { return techTreeWaterMarkBG; }
            set { techTreeWaterMarkBG = value; }
        }

        /// <summary>
        /// The techtreeTopBar of the techtree that will be set.
        /// </summary>
        public Sprite TechTreeTopBar
        {
            get { return techTreeTopBar; }
            set { techTreeTopBar = value; }
        }

        /// <summary>
        /// The TechTreeBottomBar of the techtree that will be set.
        /// </summary>
        public Sprite TechTreeBottomBar
        {
            get { return techTreeBottomBar; }
            set { techTreeBottomBar = value; }
        }

        /// <summary>
        /// The TechTreeToolTip of the techtree that will be set.
        /// </summary>
        public Sprite TechTreeToolTip
        {
            get { return techTreeToolTip; }
            set { techTreeToolTip = value; }
        }

        /// <summary>
        /// The TechTreePointsPanel of the techtree that will be set.
        /// </summary>
        public Sprite TechTreePointsPanel
        {
            get { return techTreePointsPanel; }
            set { techTreePointsPanel = value; }
        }

        /// <summary>
        /// The tooltip progress bar of the techtree that will be set.
        /// </summary>
        public Sprite ProgressBar
        {
            get { return progressBar; }
            set { progressBar = value; }
        }

        /// <summary>
        /// The tooltip progress bar filling when a Tech is unlocked.
        /// </summary>
        public Sprite ProgressBarUnlockTech
        {
            get { return progressBarUnlockTech; }
            set { progressBarUnlockTech = value; }
        }


        /// <summary>
        /// The amount of points to have enough development points.
        /// </summary>
        public int DevelopmentPoints
        {
            get { return developmentPoints; }
            set { developmentPoints = value; }
        }

        /// <summary>
        /// The progress bar valuefor the tooltip progress bar.
        /// </summary>
        public float ProgressBarValue
        {
            get { return progressBarValue; }
            set { progressBarValue = value; }
        }


        /// <summary>
        /// The color of the frame of the scroll view in which the techtree 
        /// is displayed.
        /// </summary>
        public Color ScrollBarColor
        {
            get { return scrollBarColor; }
            set { scrollBarColor = value; }
        }

        /// <summary>
        /// The Color of the top bar of the scroll view.
        /// </summary>
        public Color TopBarColor
        {
            get { return topBarColor; }
            set { topBarColor = value; }
        }

        /// <summary>
        /// The tooltip information for how many development points are 
        /// needed to use Tech nodes.
        /// </summary>
        public string ToolTipProgressInfo
        {
            get { return toolTipProgressInfo; }
            set { toolTipProgressInfo = value; }
        }

        /// <summary>
        /// The vlaue of the content size in this scroll viex, in which a techtree is displayed.
        /// </summary>
        public float TechTreeContentSize
        {
            get { return techTreeContentSize; }
            set { techTreeContentSize = value; }
        }

        /// <summary>
        /// The value of a scroll value in this scroll viex, in which a 
        /// techtree is displayed that the scroll views should not scroll through the top or 
        /// bottom bar of the techtree.
        /// </summary>
        public float ScrollbarScienceTableBorderValue
        {
            get { return scrollbarScienceTableBorderValue; }
            set { scrollbarScienceTableBorderValue = value; }
        }

        /// <summary>
        /// Holds the node last selected in this tree. Being serialized, a value assigned in the
        /// editor is saved with the object.
        /// </summary>
        public GameObject LastSelectedTechNode
        {
            get { return lastSelectedTechNode; }
            set { lastSelectedTechNode = value; }
        }


        /// <summary>
        /// Unity stores these fields by name. Reordering them keeps saved values, but renaming one
        /// drops its value from existing scenes and prefabs.
        /// </summary>
        [SerializeField] private TechTreeEnums.Category techTreeType;
        [SerializeField] private Sprite techTreeWaterMarkBG;
        [SerializeField] private Sprite techTreeTopBar;
        [SerializeField] private Sprite techTreeBottomBar;
        [SerializeField] private Sprite techTreeToolTip;
        [SerializeField] private Sprite techTreePointsPanel;
        [SerializeField] private Sprite progressBar;
        [SerializeField] private int developmentPoints;
        [SerializeField] private float progressBarValue;
        [SerializeField] private Color scrollBarColor;
        [SerializeField] private Color topBarColor;
        [SerializeField] private string toolTipProgressInfo;
        [SerializeField] private Sprite progressBarUnlockTech;
        [SerializeField] private float techTreeContentSize;
        [SerializeField] private float scrollbarValue;
        [SerializeField] private float scrollbarScienceTableBorderValue;
        [SerializeField] private GameObject lastSelectedTechNode;
    }
}
