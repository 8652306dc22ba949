/*
 * Runs a tutorial step that finishes when the item named itemName is in the selected hotbar slot.
 * On each update it rewrites the tip text with that item's hotbar number and then tests the
 * selected slot. The test goes through the virtual IsItemInHotbar, which subclasses can make
 * stricter.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.Tips;
using UnityEngine;
using UnityEngine.UI;
using UltimateSurvival;

[CreateAssetMenu(fileName = "PullOutItemStep", menuName = "NewTutorials/GrowingPlants/PullOutItemStep", order = 9)]
public class PullOutItemStep : TutorialBaseStep
{
    [SerializeField] protected string itemName;
    protected GreenHouse greenHouse;
    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        // Finds an active GreenHouse in the scene; base.Init below receives null, not the
        // incubator assigned on the next line.
        greenHouse = Object.FindObjectOfType<GreenHouse>();
        tutorialObject =  greenHouse.incubators[0].gameObject;
        base.Init(null, listener);
    }
    
    public override void UpdateStep()
    {
        base.UpdateStep();
        UpdateText();
        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }
    /// <summary>
    /// Formats the localized MissionMessage with the item's hotbar number; the tip text changes
    /// only while TipsController's currentShowType tests true.
    /// </summary>
    public override void UpdateText()
    {
        string itemNumber = ItemHotbarNumber(itemName);
        
        if(MonoSingleton<TipsController>.Instance.currentShowType)
            MonoSingleton<TipsController>.Instance.CustomChangeText(string.Format(Language.Get(MissionMessage), itemNumber));
    }

    protected virtual bool IsItemInHotbar()
    {
        // A missing slot or an empty item holder stops the check early with false.
        return MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot() && MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot().ItemHolder.CurrentItem != null && MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot().ItemHolder.CurrentItem.Name == itemName;
    }
    public override bool CheckFinishCondition()
    {
        if (IsItemInHotbar())
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
