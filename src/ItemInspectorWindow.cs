/*
 * Fills the item inspector for a slot. It shows the translated name and description, joins the
 * per-property descriptions into a secondary text, and sets the icon. It shows the durability bar
 * only for items with durability and adds an optional name decoration and quest-item label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

public class ItemInspectorWindow : UIElementInspectorWindow<ItemContainer, Slot>
{
    [Header("Item Info")]
    [SerializeField] protected TextMeshProUGUI m_ItemName, m_MainDescription, m_SecondaryDescription, m_ItemNameDecoration, questItemText;
    [SerializeField] protected Image m_Icon;
    [SerializeField] protected DurabilityBar m_DurabilityBar;

    public override void SetInfo(Slot dragElement)
    {
        base.SetInfo(dragElement);

        var item = dragElement.CurrentItem;
        m_ItemName.fontSizeMax = inspectedDragElement.Parent.MaxHeaderSize;
        // Falls back to the raw item name when no translation key is set.
        m_ItemName.text = item.ItemData.TranslationName == KeyTranslation.Empty ? item.ItemData.Name : Language.Get(item.ItemData.TranslationName);

        m_MainDescription.fontSizeMax = inspectedDragElement.Parent.MaxDescriptionSize;
        m_MainDescription.text = item.ItemData.TranslationDescription != KeyTranslation.Empty ? Language.Get(item.ItemData.TranslationDescription) : "";

        // The secondary text's maximum font size is 0.66 of the container's description size.
        m_SecondaryDescription.fontSizeMax = inspectedDragElement.Parent.MaxDescriptionSize * 0.66f;
        m_SecondaryDescription.text = "";

        // Puts a newline after each description except the last, so 3 descriptions give
        // "d0\nd1\nd2" and none give empty text.
        for (int i = 0; i < item.ItemData.PropertyDescription.Count-1; i++)
        {
            m_SecondaryDescription.text += item.GetDescription(i) + '\n';
        }
        if (item.ItemData.PropertyDescription.Count > 0)
        {
            m_SecondaryDescription.text += item.GetDescription(item.ItemData.PropertyDescription.Count-1);
        }

        m_Icon.sprite = item.ItemData.Icon;

        if (item.HasProperty("Durability"))
        {
            if (!m_DurabilityBar.Active) m_DurabilityBar.SetActive(true);
            m_DurabilityBar.SetFillAmount(item.GetPropertyValue("Durability").Float.Ratio);
        }
        else if (m_DurabilityBar.Active)
        {
            m_DurabilityBar.SetActive(false);
        }

        // The decoration line shows the translated name only for items with a "Default Icon"
        // property.
        if (item.HasProperty("Default Icon"))
        {
            m_ItemNameDecoration.text = item.TranslationName;
            m_ItemNameDecoration.enabled = true;
        }
        else
        {
            m_ItemNameDecoration.enabled = false;
        }

        
        // questItemText is optional; when assigned, it shows the quest label only for quest items.
        if(questItemText != null)
        {
            if (item.QuestItem)
                questItemText.text = Language.Get(KeyTranslation.QuestItem);
            else
                questItemText.text = "";
        }

    }

    public override bool OnScrollVertical(float value)
    {
        return true;
    }
}
