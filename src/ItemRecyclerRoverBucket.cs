/*
 * Recycler that fills a RoverBucket. It caps every addition at MaxRB and stops processing once
 * ActualRB reaches it.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.Utils;
using UnityEngine;

public class ItemRecyclerRoverBucket : ItemRecycler
{
    [SerializeField] private RoverBucket bucket;

    protected override void AddResourcesFromRecycledItems(string name, int amount, bool multiplyByRandom = false)
    {
        if (multiplyByRandom)
        {
            amount = Mathf.RoundToInt(amount * getRandomPercentage());
        }

        // Example: ActualRB 90, MaxRB 100, rolled amount 15 is cut to 10, so the bucket ends
        // exactly full.
        if (bucket.ActualRB + amount > bucket.MaxRB)
        {
            amount = bucket.MaxRB - bucket.ActualRB;
        }

        bucket.ActualRB += amount;
        // The total and the per-resource slot receive the same clamped amount.
        bucket.CurrAmmount[(int)name.GetRockResourceByItemName()] += amount;

        bucket.OnSomethingRecycled();
    }

    protected override bool CheckCapacityCondition()
    {
        if (bucket.ActualRB < bucket.MaxRB)
        {
            return true;
        }

        return false;
    }

    protected override void RecyclingEffects(Transform item)
    {
        base.RecyclingEffects(item);
        bucket.recyclingEffects(item);
    }

    protected override void RockAddMethodBody(Transform other, RockStats RS)
    {
        base.RockAddMethodBody(other, RS);

        TutorialRocksMission.AddRockToBucket();

        bucket.RockAddMethodBody(other, RS);
    }
}
