/*
 * Pickup that adds its item to equipment instead of the inventory. Only the torso type is handled,
 * and pickup succeeds only if the torso equipment accepts the item.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ItemEquipmentPickUp : ItemPickup
{
    public EqType eqType;
    public enum EqType
    {
        torso
    }

    protected override bool AddToInventory(out int addedAmount)
    {
        addedAmount = 0;
        if (eqType == EqType.torso)
        {
            if (GameControllerSecond.torsoEquipment.TryAddItem(ItemToAdd, out addedAmount))
            {
                return true;
            }
            return false;
        }

        return false;
    }
}
