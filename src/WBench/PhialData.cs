/*
 * Asset describing one substance a phial can hold: name, type, physical state, content and cover
 * colours, description, icon, density and whether it shows bubbles. Values are set in the
 * inspector and only read through the properties. CreateAssetMenu adds an entry to Unity's create
 * menu for making these assets.
 */
using UnityEngine;

namespace WBench
{
    [CreateAssetMenu]
    public class PhialData : ScriptableObject
    {
        #region Fields

        [SerializeField]
        private string substanceName;

        [SerializeField]
        private ChemlabEnums.TypeOfSubstance substanceType;

        [SerializeField]
        private ChemlabEnums.PhysicalState physicalState;

        [SerializeField]
        private Color contentColor;

        [SerializeField]
        private Color coverColor;
        
        [SerializeField]
        private string description;

        [SerializeField]
        private Sprite contentIcon;

        [SerializeField]
        private float contentDensity;

        [SerializeField]
        private bool haveBubbles;

        #endregion

        #region Properties

        public string SubstanceName { get { return substanceName; } }

        /// <summary>
        /// BigPhialChemlab uses this to detect water and to find the Empty entry after pouring.
        /// </summary>
        public ChemlabEnums.TypeOfSubstance SubstanceType { get { return substanceType; } }

        public ChemlabEnums.PhysicalState PhysicalState { get { return physicalState; } }

        public Color ContentColor { get { return contentColor; } }

        public Color CoverColor { get { return coverColor; } }

        public string Description { get { return description; } }

        public Sprite ContentIcon { get { return contentIcon; } }

        public float ContentDensity { get { return contentDensity; } }

        public bool HaveBubbles { get { return haveBubbles; } }

        #endregion
    }
}
