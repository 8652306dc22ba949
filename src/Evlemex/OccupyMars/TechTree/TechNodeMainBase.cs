using Evlemex.OccupyMars.UI.ChangePanel;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.TechTree
{
    /// <summary>
    /// This class serves as the base class of the TechNode script <see cref="TechNodeMain"/>.
    /// </summary>
    public class TechNodeMainBase : MonoBehaviour
    {
	    /// <summary>
        /// This enum is used for identifying the Technology. Each type has to be set up in the inspector inside of
        /// <see cref="techNodeSprites"/>
        /// </summary>
	    public enum TechNodeType {
			/// <summary>
			/// The enum values are used as list indexes into techNodeSprites. Reordering or
			/// inserting values changes which entry each type uses.
			/// </summary>
			BOTANY,
			CHEMISTRY,
			ELECTRICITY,
			MATERIALS,
			MECHANICS
	    }
	    
	    [SerializeField] protected TechNodeType type;
	    /// <summary>
	    /// Needs at least five entries, in enum order. Otherwise a type past the end throws when
	    /// the node's parameters are changed.
	    /// </summary>
	    [SerializeField] protected System.Collections.Generic.List<TechNodeSprites> techNodeSprites;
	    
        [Header("Element references")]
        [SerializeField] protected Image backgroundElement;
        [SerializeField] protected Image unlockedBackgroundElement;

        [Header("Reference Setters")]
        [SerializeField] protected TechTreeTechnology technology;
        [SerializeField] protected TechTreeFeaturePanel feature;
        [SerializeField] protected ChangePanel changePanelTechTree;
        [SerializeField] protected TechTreePanel panelTechTree;


        /// <summary>
        /// Sets the reference of certain scripts for button behaviour
        /// </summary>
        [ContextMenu("SetReference")]
        public virtual void SetOnSelectReference()
        {
            feature.ChangePanelTechTree = changePanelTechTree;
            feature.PanelTechTree = panelTechTree;
            technology.ChangePanelTechTree = changePanelTechTree;
            technology.PanelTechTree = panelTechTree;
        }
        

        [ContextMenu("Change Node Parameters")]
        public void ChangeNodeParameters()
        {
            ChangeTechNodeTypeElements((int) type);
        }
        

        /// <summary>
        /// Wires the references at runtime, so the context-menu step is only needed for the editor.
        /// The virtual call runs a subclass's override.
        /// </summary>
        private void Start()
        {
            SetOnSelectReference();
        }

        /// <summary>
        /// Changes the sprites of the Techtree node
        /// </summary>
        /// <param name="index"> index of the TechTreeTechNode technology</param>
        public virtual void ChangeTechNodeTypeElements(int index)
        {
            backgroundElement.sprite = techNodeSprites[index].background;
            unlockedBackgroundElement.sprite = techNodeSprites[index].unlockedBackground;
        }


        /// <summary>
        /// The object passed in should be a UI element. Without a RectTransform, the scroll target
        /// is null.
        /// </summary>
        public void onSelectionMethods(GameObject gameObject)
        {
            changePanelTechTree.SetLastSelected(gameObject);
            panelTechTree.ScrollToTargetIfIsNotOnScreen(
                gameObject.GetComponent<RectTransform>());
        }
    }
}
