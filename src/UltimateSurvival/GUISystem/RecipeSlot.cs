using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// A button in a crafting list showing one craftable item. A locked slot (recipe not known) is shown greyed and cannot
    /// be crafted. PointerUp tells the inspector which slot was clicked.
    /// </summary>
    public class RecipeSlot : Button
    {
        public event Action<BaseEventData, RecipeSlot> PointerUp;

        [SerializeField] public Text m_RecipeName;
        [SerializeField] protected Image m_Icon;

        /// <summary>The staged build this recipe prints parts for, if it is a mat-use recipe.</summary>
        public BuldingStages matUse;
        /// <summary>Objects that may take the selection without this slot counting as deselected.</summary>
        public List<GameObject> ignoreDeselect = new List<GameObject>();

        public ItemData Result { get; private set; }
        public bool Locked { get; private set; }

        /// <summary>
        /// Shows the item's name and icon. An item with a "MatUse" text property names the staged build (a resource) it belongs to.
        /// </summary>
        public void ShowRecipeForItem(ItemData item)
        {
            Result = item;
            if (item == null)
                return;
            if (m_RecipeName != null)
                m_RecipeName.text = item.TranslationName == 0 ? item.Name : Language.Get(item.TranslationName);
            if (m_Icon != null)
                m_Icon.sprite = item.Icon;
            var matUseProperty = item.GetPropertyByName("MatUse");
            matUse = matUseProperty != null && !string.IsNullOrEmpty(matUseProperty.String)
                ? Resources.Load<BuldingStages>(matUseProperty.String)
                : null;
        }

        public void SetActive(Color color)
        {
            Locked = false;
            Paint(color);
        }

        public void SetInactive(Color color)
        {
            Locked = true;
            Paint(color);
        }

        private void Paint(Color color)
        {
            if (targetGraphic != null)
                targetGraphic.color = color;
            if (m_RecipeName != null)
                m_RecipeName.color = color;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            PointerUp?.Invoke(eventData, this);
        }
    }
}
