/*
 * Fills a pickup tooltip from the raycasted item: name, icon, main and secondary descriptions, a
 * durability bar and a decoration label. The description texts are cleared, and the bar and label
 * hidden, whenever the item gives them nothing, so no content from a previously shown item
 * remains.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Evlemex.UI.InfoDisplayer
{
    public class PickUpInfoDisplayer : BaseInfoDisplayer
    {
        [SerializeField] private TextMeshProUGUI itemName;
        [SerializeField] private Image itemImage;
        [SerializeField] private TextMeshProUGUI mainDescriptionText;
        [SerializeField] private TextMeshProUGUI secondaryDescriptionText;

        //Default pickup description VARIABLES
        [SerializeField] protected TextMeshProUGUI itemNameDecoration;
        [SerializeField] protected DurabilityBar durabilityBar;

        public override void InitPanel(SavableItem raycastedItem)
        {
            base.InitPanel(raycastedItem);
            // An unset (default) translation key falls back to the item's raw name.
            this.itemName.text = raycastedItem.ItemData.TranslationName == default ? raycastedItem.ItemData.Name : Language.Get(raycastedItem.ItemData.TranslationName);
            this.itemImage.sprite = raycastedItem.ItemData.Icon;

            SetMainDescription(raycastedItem);
            SetSecondaryDescription(raycastedItem);
            SetDurability(raycastedItem);
            SetDefaultIcon(raycastedItem);
        }

        private void SetMainDescription(SavableItem raycastedItem)
        {
            mainDescriptionText.text = "";
            // Items carrying a BuildingName property get no main description.
            if (raycastedItem.GetPropertyValue("BuildingName") == null)
            {
                if (raycastedItem.ItemData.TranslationDescription != default)
                {
                    mainDescriptionText.text = Language.Get(raycastedItem.ItemData.TranslationDescription);
                }
            }
        }

        private void SetSecondaryDescription(SavableItem raycastedItem)
        {
            secondaryDescriptionText.text = "";
            int i = 0;
            // Joins the descriptions with newlines but no trailing one. For a count of 3, entries
            // 0 and 1 are each followed by "\n", then entry 2 is added alone. A count of 0 leaves
            // the text empty.
            for (; i < raycastedItem.ItemData.PropertyDescription.Count - 1; i++)
            {
                secondaryDescriptionText.text += raycastedItem.GetDescription(i) + "\n";
            }
            if (raycastedItem.ItemData.PropertyDescription.Count > i)
            {
                secondaryDescriptionText.text += raycastedItem.GetDescription(i);
            }
        }

        private void SetDurability(SavableItem raycastedItem)
        {
            // The bar is switched only when its state differs. Its fill comes from the Ratio of
            // the Durability property.
            if (raycastedItem.HasProperty("Durability"))
            {
                if (!durabilityBar.Active)
                {
                    durabilityBar.SetActive(true);
                }
                durabilityBar.SetFillAmount(raycastedItem.GetPropertyValue("Durability").Float.Ratio);
            }
            else
            {
                if (durabilityBar.Active)
                {
                    durabilityBar.SetActive(false);
                }
            }
        }

        private void SetDefaultIcon(SavableItem raycastedItem)
        {
            // The decoration label shows the item's TranslationName only when the item has a
            // "Default Icon" property.
            if (raycastedItem.HasProperty("Default Icon"))
            {
                itemNameDecoration.text = raycastedItem.TranslationName;
                itemNameDecoration.enabled = true;
            }
            else
            {
                itemNameDecoration.enabled = false;
            }
        }
    }
}
