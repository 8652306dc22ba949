/*
 * Extends the base tech-tree node with a requirement panel and a line controller. The base Start
 * calls SetOnSelectReference, so the override hands the shared change panel and tree panel to the
 * requirement panel as well. The ChangeTechNodeTypeElements override also recolours the node's
 * lines.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechNodeMain : TechNodeMainBase
    {
        [Header("Element references")]
        [SerializeField] private UILineController uILineController;
        
        [Header("Reference Setters")]
        [SerializeField] private TechTreeRequirementPanel requirement;


        [ContextMenu("SetReference")]
        public override void SetOnSelectReference()
        {

            requirement.ChangePanelTechTree = changePanelTechTree;
            requirement.PanelTechTree = panelTechTree;
            feature.ChangePanelTechTree = changePanelTechTree;
            feature.PanelTechTree = panelTechTree;
            technology.ChangePanelTechTree = changePanelTechTree;
            technology.PanelTechTree = panelTechTree;
        }

        /// <summary>
        /// When ChangeNodeParameters calls this, index is the node's TechNodeType value, so
        /// techNodeSprites needs an entry at every type's position; for example, MATERIALS is 3 and
        /// reads the fourth entry.
        /// </summary>
        public override void ChangeTechNodeTypeElements(int index)
        {
            backgroundElement.sprite = techNodeSprites[index].background;
            unlockedBackgroundElement.sprite = techNodeSprites[index].unlockedBackground;
            uILineController.ActiveColor = techNodeSprites[index].lineRendererColor;
        }
    }
}
