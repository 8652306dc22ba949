/*
 * A data asset pairing a HolderType with a list of CategoryItems. CategoriesController reads Type:
 * FULLCATEGORY buttons pass their items straight to the robot, and every other type opens the item
 * selection panel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaskPanel
{
    [CreateAssetMenu(fileName = "CategoriesHolder", menuName = "RobotTaskPanel/CategoriesHolder", order = 10)]
    public class CategoriesHolder : ScriptableObject
    {
        public enum HolderType
        {
            DEFAULT,
            INPUTFIELD,
            CHANCE,
            FULLCATEGORY
        }
        [SerializeField]
        private HolderType type = default;
        [SerializeField]
        private List<CategoryItems> categories = default;

        public HolderType Type 
        {
            get 
            {
                return type;
            }
        }

        /// <summary>
        /// Returns the serialized list itself, so changes made by callers change the asset's list.
        /// </summary>
        public List<CategoryItems> Categories 
        {
            get
            {
                return categories;
            }
        }
    }
}
