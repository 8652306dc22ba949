/*
 * Previews and performs merging part of one inventory slot's stack into another slot, shown as a
 * small window next to the target slot. SetInfo must run first. It stores both slots and the moved
 * amount, builds the result item and blends its properties by how much each side contributes, and
 * fills the preview texts and durability bar. Open then parents the window under the target
 * container's inspector rect and registers it in the MasterChangePanel selection queue. Apply
 * writes the result into the target slot and reduces or empties the initial slot, Swap exchanges
 * the two items, and all three buttons finish through OnCancel.
 */
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvivalMod;
using Leguar.TotalJSON;
using TMPro;
using Rewired;
using Evlemex.OccupyMars.TechTree;
using Rewired.UI.ControlMapper;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

public class ItemCombineWindow : MonoBehaviour, IUICancelElement
{
    /// <summary>
    /// Callback that shows one blended property; the text callbacks write into combineParamsText at
    /// index howManyParams and then advance it.
    /// </summary>
    private delegate void InfoDelegate(ref int howManyParams, float propertyValue, string propertyText);

    private Slot initialSlot;
    private Slot targetSlot;
    private SavableItem resultItem;
    /// <summary>
    /// How many items from initialSlot take part; this can be less than its whole stack, which
    /// Apply checks.
    /// </summary>
    private int initialSlotAmount;

    /// <summary>
    /// Parent held at Awake time, restored by BackToParent when the window finishes closing.
    /// </summary>
    protected Transform parent;
    [SerializeField] protected Window window;
    [SerializeField] protected RectTransform rectTransform;
    /// <summary>
    /// Captured in Awake; Open rescales from this value each time, so repeated opens do not
    /// compound the scale.
    /// </summary>
    protected Vector2 defaultSize;
    [SerializeField] protected TextMeshProUGUI resultItemName, stackText;
    [SerializeField] protected Image resultIcon;
    [SerializeField] protected DurabilityBar resultDurabilityBar;

    [SerializeField] protected List<TextMeshProUGUI> combineParamsText = new List<TextMeshProUGUI>();
    [SerializeField] private Button applyButton, backButton, swapButton;

    void Awake()
    {
        parent = transform.parent;
        defaultSize = rectTransform.sizeDelta;
    }

    public void BackToParent()
    {
        transform.parent = parent;
    }

    public virtual void Open()
    {
        window.Open();
        // SetInfo must have assigned targetSlot before this, because the queue level, the
        // inspector rect and the scale all come from the target slot's container.
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, targetSlot.Parent.SelectableQueueLevel);

        transform.parent = targetSlot.Parent.KeepOnScreenInspectorsRect;
        transform.SetAsLastSibling();
        transform.localScale = new Vector3(1, 1, 1);
        rectTransform.sizeDelta = defaultSize * targetSlot.Parent.InspectorScale;
        transform.localRotation = Quaternion.identity;
        transform.position = targetSlot.transform.position;
        // Shifts the window right by half its width and down by half its height from the slot
        // position, then lets Extensions.KeepFullyOnScreen adjust that point against the inspector
        // rect.
        transform.localPosition = Extensions.KeepFullyOnScreen(rectTransform, targetSlot.Parent.KeepOnScreenInspectorsRect, transform.localPosition + new Vector3(rectTransform.sizeDelta.x / 2 , -rectTransform.sizeDelta.y / 2, 0));

        EventSystem.current.SetSelectedGameObject(GetFirstSelected().gameObject);

        // Disabling and re-enabling each button makes Unity run that component's OnDisable and
        // OnEnable again while the window opens.
        backButton.enabled = false;
        backButton.enabled = true;

        swapButton.enabled = false;
        swapButton.enabled = true;
    }

    public virtual void Close()
    {
        // BackToParent is passed as the close callback, so the window returns under the parent
        // saved in Awake.
        window.Close(BackToParent);
    }

    public GameObject GetFirstSelected()
    {
        return applyButton.gameObject;
    }

    /// <summary>
    /// Always reports the cancel as handled and asks for removal. It also removes itself from the
    /// queue directly and selects the target slot, so navigation continues from there.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = true;

        Close();

        GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(this);
        EventSystem.current.SetSelectedGameObject(targetSlot.gameObject);

        return true;
    }

    public void OnCancelForce()
    {
        Close();
    }

    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public bool OnScrollVertical(float value)
    {
        return false;
    }

    /// <summary>
    /// True only when the first item has a GHSpecies property and both items have durability above
    /// zero; in every other case it returns false.
    /// </summary>
    public bool CheckConditionToCombine(SavableItem item, SavableItem secondItem)
    {
        if (item.HasProperty("GHSpecies"))
        {
            if (item.GetPropertyValue("Durability").Float.Current > 0)
                if (secondItem.GetPropertyValue("Durability").Float.Current > 0)
                    return true;
        }

        return false;
    }

    public void SetInfo(Slot initialSlot, Slot targetSlot, int initialSlotAmount)
    {
        this.targetSlot = targetSlot;
        this.initialSlot = initialSlot;
        this.initialSlotAmount = initialSlotAmount;

        // The result uses the initial item's data and a stack clamped to the target item's stack
        // size. For example, 3 moved onto 4 gives 5 with stack size 5 and 7 with stack size 10.
        resultItem = new SavableItem(initialSlot.CurrentItem.ItemData, Mathf.Clamp(this.initialSlotAmount + targetSlot.CurrentItem.CurrentInStack, 0, targetSlot.CurrentItem.ItemData.StackSize));

        // Weight of the initial items relative to the target stack. The blend methods use it as
        // (initial*p + target)/(1+p).
        float procentageInitial;
        if (resultItem.ItemData.Category != "Tool")
        {
            // When the clamp cut the stack, only the items that fit count. For 3 onto 4 with size
            // 5 this gives (5-4)/4 = 0.25; unclamped, 3 onto 4 gives 3/4 = 0.75.
            if (resultItem.CurrentInStack < this.initialSlotAmount + targetSlot.CurrentItem.CurrentInStack) procentageInitial = (resultItem.CurrentInStack - targetSlot.CurrentItem.CurrentInStack) / (float)targetSlot.CurrentItem.CurrentInStack;
            else procentageInitial = this.initialSlotAmount / (float)targetSlot.CurrentItem.CurrentInStack;

            // Non-tool results take the UpdateDate string of the initial item.
            string updateDate = initialSlot.CurrentItem.GetPropertyValue("UpdateDate").String;

            resultItem.GetPropertyValue("UpdateDate").SetValue(ItemProperty.Type.String, updateDate);
        }
        else
        {
            // For tools, each side's count is also multiplied by its current durability, so a more
            // worn stack weighs less. One item at 100 onto one at 50 gives 100/50 = 2.
            if (resultItem.CurrentInStack < this.initialSlotAmount + targetSlot.CurrentItem.CurrentInStack)
                procentageInitial = ((resultItem.CurrentInStack - targetSlot.CurrentItem.CurrentInStack) * initialSlot.CurrentItem.GetPropertyValue("Durability").Float.Current) / (float)(targetSlot.CurrentItem.CurrentInStack * targetSlot.CurrentItem.GetPropertyValue("Durability").Float.Current);
            else
                procentageInitial = (this.initialSlotAmount * initialSlot.CurrentItem.GetPropertyValue("Durability").Float.Current) / (targetSlot.CurrentItem.CurrentInStack * targetSlot.CurrentItem.GetPropertyValue("Durability").Float.Current);
        }


        //obrazek
        resultIcon.sprite = resultItem.ItemData.Icon;
        //ilosc
        stackText.text = string.Format("x{0}", resultItem.CurrentInStack);
        //nazwa
        resultItemName.text = resultItem.TranslationName;
        //bar
        if (!resultDurabilityBar.Active)
        {
            resultDurabilityBar.SetActive(true);
        }


        // Hides every parameter line first; only properties the result has are shown again, packed
        // from index 0.
        foreach(var item in combineParamsText)
        {
            item.gameObject.SetActive(false);
        }

        // Index of the next free line in combineParamsText. Up to four lines get filled (grow
        // status and three bonuses), so the list needs that many entries for items carrying all of
        // them. Durability only updates the bar and does not advance the index.
        int howManyParams = 0;
        CombinePropertyFloatRange(ref howManyParams, "GHGrowStatus", "", procentageInitial, SetTextGrowStatus);
        CombinePropertyFloat(ref howManyParams, "GHGrainBonus", Language.Get(KeyTranslation.GrainBonusColon), procentageInitial, SetTextStandard);
        CombinePropertyFloat(ref howManyParams, "GHSpeedBonus", Language.Get(KeyTranslation.SpeedBonusColon), procentageInitial, SetTextStandard);
        CombinePropertyFloat(ref howManyParams, "GHSeedsBonus", Language.Get(KeyTranslation.SeedsBonusColon), procentageInitial, SetTextStandard);

        // Tools blend durability by stack counts through CombinePropertyDurabilityTool; other
        // items use the same weight as the bonuses.
        if (resultItem.ItemData.Category != "Tool")
            CombinePropertyFloat(ref howManyParams, "Durability", "", procentageInitial, SetDurability);
        else
            CombinePropertyDurabilityTool(ref howManyParams, "Durability", "", procentageInitial, SetDurability);

        // The merged item's DurabilityBeforeWither current value is set to zero.
        if (resultItem.HasProperty("DurabilityBeforeWither"))
        {
            ItemProperty.Float durabilityBeforeWither = resultItem.GetPropertyValue("DurabilityBeforeWither").Float;
            durabilityBeforeWither.Current = 0;
            resultItem.GetPropertyValue("DurabilityBeforeWither").SetValue(ItemProperty.Type.Float, durabilityBeforeWither);
        }
    }

    /// <summary>
    /// Stack-weighted mean of durability, truncated to an integer. A result of 2 from 1 initial at
    /// 100 and 1 target at 50 gives (1*100 + 1*50)/2 = 75. procentageInitial is not used here.
    /// </summary>
    private void CombinePropertyDurabilityTool(ref int howManyParams, string propertyName, string propertyText, float procentageInitial, InfoDelegate infoDelegate)
    {
        if (resultItem.HasProperty(propertyName))
        {
            ItemProperty.Float combinedProperty = resultItem.GetPropertyValue(propertyName).Float;
            combinedProperty.Current = (int)(((resultItem.CurrentInStack - targetSlot.CurrentItem.CurrentInStack) * initialSlot.CurrentItem.GetPropertyValue(propertyName).Float.Current + 
                targetSlot.CurrentItem.CurrentInStack * targetSlot.CurrentItem.GetPropertyValue(propertyName).Float.Current) / 
                resultItem.CurrentInStack);
            resultItem.GetPropertyValue(propertyName).SetValue(ItemProperty.Type.Float, combinedProperty);

            if (infoDelegate != null) infoDelegate(ref howManyParams, combinedProperty.Current, propertyText);
        }
    }

    /// <summary>
    /// Weighted mean of the FloatRange current values. With p = 0.75, initial 0.8 and target 0.4 it
    /// gives (0.6 + 0.4)/1.75 ≈ 0.571. Nothing happens when the result lacks the property.
    /// </summary>
    private void CombinePropertyFloatRange(ref int howManyParams, string propertyName, string propertyText, float procentageInitial, InfoDelegate infoDelegate)
    {
        if (resultItem.HasProperty(propertyName))
        {
            ItemProperty.FloatRange combinedProperty = resultItem.GetPropertyValue(propertyName).FloatRange;
            combinedProperty.Current = (initialSlot.CurrentItem.GetPropertyValue(propertyName).FloatRange.Current * procentageInitial + targetSlot.CurrentItem.GetPropertyValue(propertyName).FloatRange.Current) / (1 + procentageInitial);
            resultItem.GetPropertyValue(propertyName).SetValue(ItemProperty.Type.FloatRange, combinedProperty);

            if (infoDelegate != null) infoDelegate(ref howManyParams, combinedProperty.Current, propertyText);
        }
    }

    private void CombinePropertyFloat(ref int howManyParams, string propertyName, string propertyText, float procentageInitial, InfoDelegate infoDelegate)
    {
        if (resultItem.HasProperty(propertyName))
        {
            ItemProperty.Float combinedProperty = resultItem.GetPropertyValue(propertyName).Float;
            // Same weighted mean as CombinePropertyFloatRange, applied to a plain Float property
            // and written back into the result item.
            combinedProperty.Current = (initialSlot.CurrentItem.GetPropertyValue(propertyName).Float.Current * procentageInitial + targetSlot.CurrentItem.GetPropertyValue(propertyName).Float.Current) / (1 + procentageInitial);
            resultItem.GetPropertyValue(propertyName).SetValue(ItemProperty.Type.Float, combinedProperty);


            if (infoDelegate != null) infoDelegate(ref howManyParams, combinedProperty.Current, propertyText);
        }
    }

    private void SetTextStandard(ref int howManyparams, float propertyValue, string propertyText)
    {
        combineParamsText[howManyparams].gameObject.SetActive(true);
        // Values are treated as fractions, so 0.125 is shown as "12.50 %".
        combineParamsText[howManyparams].text = propertyText + " " + (propertyValue * 100).ToString("F2") + " %";

        howManyparams++;
    }

    private void SetTextGrowStatus(ref int howManyparams, float propertyValue, string propertyText)
    {
        combineParamsText[howManyparams].gameObject.SetActive(true);

        // When PlantMaxStage is 2, the grow value is divided by 0.66 before display; otherwise the
        // raw value is shown.
        if(resultItem.GetPropertyValue("PlantMaxStage").Int.Current == 2)
        {
            combineParamsText[howManyparams].text = Language.Get(KeyTranslation.GrowColon) + " " + (propertyValue/0.66f).ToString("F2") + " %";
        }
        else
        {
            combineParamsText[howManyparams].text = Language.Get(KeyTranslation.GrowColon) + " " + propertyValue.ToString("F2") + " %";
        }

        howManyparams++;
    }

    private void SetDurability(ref int howManyparams, float propertyValue, string propertyText)
    {
        // Ignores its arguments and reads the Ratio of the result's durability, which the blend
        // has already written.
        resultDurabilityBar.SetFillAmount(resultItem.GetPropertyValue("Durability").Float.Ratio);
    }

    public void Apply()
    {

        //jak doklepujemy caly initial slot to go czyscimy
        //jak nie to redukujemy, w kazdym bada wpisujemy tam gdzie trzeba nowy item i zamykamy to okienko
        if(initialSlotAmount != initialSlot.CurrentItem.CurrentInStack || ((resultItem.CurrentInStack < initialSlotAmount + targetSlot.CurrentItem.CurrentInStack)))
        {
            // Subtracts only the count that entered the result, which is the result stack minus
            // the target's previous stack.
            initialSlot.CurrentItem.CurrentInStack -= (resultItem.CurrentInStack - targetSlot.CurrentItem.CurrentInStack);
        }
        else
        {
            initialSlot.ItemHolder.SetItem(null);
        }
        // The subtraction above reads the target's stack before this call hands the slot the
        // result item.
        targetSlot.ItemHolder.SetItem(resultItem);

        OnCancel(out bool removeElement);
    }

    public void Swap()
    {
        // Holds the initial item so it can go into the target slot after the initial slot receives
        // the target's item.
        SavableItem tempInitialSlot = initialSlot.CurrentItem;
        initialSlot.ItemHolder.SetItem(targetSlot.CurrentItem);
        targetSlot.ItemHolder.SetItem(tempInitialSlot);

        OnCancel(out bool removeElement);
    }

    public void Cancel()
    {
        OnCancel(out bool removeElement);
    }
}
