using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.IntroBaseNewSystem;

/// <summary>
/// Step that finishes once enough items named itemName are held in the hotbar, the main inventory
/// or both, depending on the two flags.
/// </summary>
[CreateAssetMenu(fileName = "PickupItemStep", menuName = "NewTutorials/BasicBuilding/PickupItemStep", order = 9)]
public class PickupItemStep : TutorialBaseStep
{
    [SerializeField] string itemName;
    [SerializeField] int amountToPick;

    [SerializeField] bool useOnlyInventory;
    [SerializeField] bool useOnlyHotbar;

    Transform missionPointTransform = null;
    int hotbarItemsCount = 0;
    int inventoryItemsCount = 0;

    public override void Init(GameObject tutorialObject, NewTutorialController listener)
    {
        base.Init(tutorialObject, listener);
        // If the tutorial object carries a ReferenceObjHelper with a target, the mission marker
        // moves from the tutorial object to that target.
        ReferenceObjHelper helper = tutorialObject.GetComponent<ReferenceObjHelper>();
        if (helper && helper.TargetObj)
        {
            missionPointTransform = helper.TargetObj.transform;
            TargetManager.RemoveTransformTarget(tutorialObject.transform);
            MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(missionPointTransform, TargetType.Mission);
        }
    }

    public override void UpdateStep()
    {
        base.UpdateStep();

        if (CheckFinishCondition())
        {
            OnStepFinished();
        }
    }

    /// <summary>
    /// Counts into hotbarItemsCount the stack size of every hotbar slot holding an item named
    /// itemName, then tests the totals.
    /// </summary>
    bool IsItemInHotbar()
    {
        var itemList = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList();
        hotbarItemsCount = 0;

        foreach (var element in itemList)
        {
            if (element.HasItem)
            {
                if (itemName == element.CurrentItem.Name)
                {
                    hotbarItemsCount += element.CurrentItem.CurrentInStack;
                }
            }
        }

        return RequiredItemsCollected();
    }

    /// <summary>
    /// Counts into inventoryItemsCount the stack size of every inventory slot holding an item named
    /// itemName, then tests the totals.
    /// </summary>
    bool IsItemInInventory()
    {
        var itemList = MonoSingleton<InventoryController>.Instance.mainInventory.GetItemHolderList();
        inventoryItemsCount = 0;

        foreach (var element in itemList)
        {
            if (element.HasItem)
            {
                if (itemName == element.CurrentItem.Name)
                {
                    inventoryItemsCount += element.CurrentItem.CurrentInStack;
                }
            }
        }

        return RequiredItemsCollected();
    }

    public override bool CheckFinishCondition()
    {
        // useOnlyHotbar wins when both flags are set; with neither set, the hotbar is counted
        // first, so the inventory check tests the sum of both fresh counts.
        if (useOnlyHotbar)
        {
            return IsItemInHotbar();
        }
        else if (useOnlyInventory)
        {
            return IsItemInInventory();
        }
        else if (useOnlyInventory || useOnlyHotbar)
        {
            return false;
        }
        else
        {
            IsItemInHotbar();
            if (IsItemInInventory())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The counts must exceed amountToPick, not just reach it; with neither flag set, the hotbar
    /// and inventory counts are summed.
    /// </summary>
    bool RequiredItemsCollected()
    {
        if (useOnlyInventory && inventoryItemsCount > amountToPick)
        {
            return true;
        }
        else if (useOnlyHotbar && hotbarItemsCount > amountToPick)
        {
            return true;
        }
        else if (!useOnlyInventory && !useOnlyHotbar && inventoryItemsCount + hotbarItemsCount > amountToPick)
        {
            return true;
        }

        return false;
    }
}
