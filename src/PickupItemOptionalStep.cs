/*
 * A tutorial step asset that finishes when the named item sits in the hotbar. Either slot
 * hotbarSlot must hold it or, with useAnySlot, at least itemsInSlots slots must hold it. If that
 * already holds at Init, the base setup is skipped and the step finishes at once. The item name
 * can instead be taken from the rock name recorded by PickableItemHelper. Each update rewrites the
 * tip text with the item's translated name and the slot number shown from one.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvivalMod;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PickupItemOptionalStep", menuName = "NewTutorials/BasicBuilding/PickupItemOptionalStep", order = 9)]
public class PickupItemOptionalStep : TutorialBaseStep
{
	[SerializeField]
	private string itemName;
	[SerializeField]
	private int hotbarSlot;
	[SerializeField]
	private bool useAnySlot;
	[SerializeField]
	private int itemsInSlots;
	[SerializeField]
	private bool useSpecialRockName;
	[SerializeField]
	private bool hideTarget;
	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		if (useSpecialRockName)
		{
			PickableItemHelper itemHelper = Object.FindObjectOfType<PickableItemHelper>();
			// Replaces the serialized name with the rock name MineStoneStep stored on the helper.
			itemName = itemHelper.RockName;
		}

		if (!IsItemInHotbar())
		{
			// hideTarget passes null so the step runs without a target object.
			if (hideTarget)
				base.Init(null, listener);
			else
				base.Init(tutorialObject, listener);
		}
		else
		{
			// Sets the fields directly instead of calling base.Init, then finishes immediately.
			this.tutorialObject = tutorialObject;
			this.listener = listener;
			OnStepFinished();
		}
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

	public override void UpdateText()
	{
		if (MonoSingleton<TipsController>.Instance.currentShowType)
		{
			MonoSingleton<InventoryController>.Instance.Database.FindItemByName(itemName, out ItemData data);
			// hotbarSlot is zero-based, so slot 0 appears as 1 in the text.
			MonoSingleton<TipsController>.Instance.CustomChangeText(string.Format(Language.Get(MissionMessage), Language.Get(data.TranslationName), hotbarSlot + 1));
		}
	}

	private bool IsItemInHotbar()
	{
		var itemsCollection = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList();
		if (useAnySlot)
		{
			var counter = 0;
			foreach (var item in itemsCollection)
			{
				if (!item.HasItem)
				{
					continue;
				}
				if (item.CurrentItem.Name == itemName)
				{
					counter++;
				}
				// Counts matching slots, not item amounts. With itemsInSlots 2, two slots holding
				// the item return true however large each stack is.
				if (counter >= itemsInSlots)
				{
					return true;
				}
			}
		}
		else if (itemsCollection[hotbarSlot].HasItem && itemName == itemsCollection[hotbarSlot].CurrentItem.Name)
		{
			return true;
		}
		return false;
	}
	public override bool CheckFinishCondition()
	{
		if (IsItemInHotbar())
		{
			return true;
		}
		return false;
	}
}
