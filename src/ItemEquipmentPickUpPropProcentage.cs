/*
 * Percentage-property pickup whose inventory addition always fails with zero added. Two helpers
 * ask the oxygen and suit-parameter components to run RefreshMaxValue after one second.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ItemEquipmentPickUpPropProcentage : ItemPickUpPropProcentage
{
    public EqType eqType;
    public enum EqType
    {
		backpack,
		extraOxygen,
		extraEnergy
    }

	protected override bool AddToInventory(out int addedAmount)
    {
		addedAmount = 0;
		return false;
	}

	public void RefreshOxygen()
    {
		PlayerOxygenUsage.Instance.Invoke("RefreshMaxValue", 1);
	}

	public void RefreshEnergy()
    {
		PlayerAndSuitParams.Instance.Invoke("RefreshMaxValue", 1);
    }
}
