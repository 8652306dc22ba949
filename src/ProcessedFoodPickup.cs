/*
 * Keeps the food manager's stored-food count in step with this pickup. The stack amount is added
 * after a successful AddToInventory and removed when the item is dropped. Awake subscribes to
 * DoAfterDrop and OnDestroy unsubscribes.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ProcessedFoodPickup : ItemPickup
{
    public override void Awake()
    {
        base.Awake();

        DoAfterDrop += OnDroped;
    }

    protected override bool AddToInventory(out int addedAmount)
    {
        bool added =  base.AddToInventory(out addedAmount);

        // Storage is updated only after the base add succeeds, so a failed pickup leaves the count
        // unchanged.
        if (added)
        {
            GameControllerSecond.Instance.foodManager.AddFoodToStorege(ItemToAdd.CurrentInStack);
        }

        return added;
    }

    private void OnDroped()
    {
        GameControllerSecond.Instance.foodManager.RemoveFoodToStorege(ItemToAdd.CurrentInStack);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Unsubscribing keeps DoAfterDrop from calling OnDroped on a destroyed object.
        DoAfterDrop -= OnDroped;
    }
}
