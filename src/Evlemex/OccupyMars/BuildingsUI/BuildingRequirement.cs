/*
 * Draws one requirement row: the component's icon and localized name, an "owned / needed" count,
 * and all three tinted in the sufficient or insufficient colour. The owned count adds up the item
 * across the containers InventoryController lists for its hotbar, plus the same item stored inside
 * any items with the "Box" property in those containers.
 */
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class BuildingRequirement : MonoBehaviour
    {
        [SerializeField]
        Image icon;
        [SerializeField]
        TextMeshProUGUI textName;
        [SerializeField]
        TextMeshProUGUI textValue;

        [SerializeField]
        Color sufficient;
        [SerializeField]
        Color insufficient;

        public void Init(BuildingRequiredComponents requirement)
        {
            icon.sprite = requirement.m_Components.Icon;
            textName.text = Language.Get(requirement.m_Components.TranslationName);
            int value = 0;
            foreach (var itemContainer in MonoSingleton<InventoryController>.Instance.ItemContainers(MonoSingleton<InventoryController>.Instance.InventoryHotbar))
            {
                value += itemContainer.GetItemCount(requirement.m_Components.Id);
            }

            List<SavableItem> boxPropertiesDroppedItems = new List<SavableItem>();

            // A second pass over the same containers gathers box items, whose contents are counted
            // through BoxUtils.
            foreach (var itemContainer in MonoSingleton<InventoryController>.Instance.ItemContainers(MonoSingleton<InventoryController>.Instance.InventoryHotbar))
            {
                boxPropertiesDroppedItems.AddRange(itemContainer.GetItemsWithProperty("Box"));
            }

            int valueFromBoxProps = 0;

            foreach (SavableItem boxItem in boxPropertiesDroppedItems)
            {

                valueFromBoxProps += BoxUtils.GetItemCountInBox(requirement.m_Components.Id, boxItem);
            }

            value += valueFromBoxProps;


            // With 3 owned and 5 needed this shows "3 / 5" in the insufficient colour; owning
            // exactly 5 already counts as sufficient.
            textValue.text = value.ToString() + " / " + requirement.m_ComonentsAmmount.ToString();

            ManageColors(value >= requirement.m_ComonentsAmmount ? sufficient : insufficient);
        }

        void ManageColors(Color colorToSet)
        {
            icon.color = colorToSet;
            textName.color = colorToSet;
            textValue.color = colorToSet;
        }

    }
}
