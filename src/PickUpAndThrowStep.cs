/*
 * A tutorial step asset that finishes when the player throws the pickup found on the tutorial
 * object, detected through that pickup's onItemThrow event. If the pickup no longer exists,
 * UpdateStep spawns a new one from the prefab at the starting position and targets it. It then
 * removes Water Bottle items from the main inventory. On finish, the thrown object is stored as
 * TargetObj of the ReferenceObjHelper named WaterRefHelper.
 */
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.Tips;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;

[CreateAssetMenu(fileName = "PickUpAndThrowStep", menuName = "NewTutorials/BasicBuilding/PickUpAndThrowStep", order =14)]
public class PickUpAndThrowStep : TutorialBaseStep
{
	[SerializeField]
	private ItemPickup itemPickup;
	private bool wasThrown;
	[SerializeField]
	private ReferenceObjHelper helper;

	[SerializeField]
	private GameObject itemPickupPrefab;

	Vector3 startPos;

	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		base.Init(tutorialObject, listener);
		itemPickup = tutorialObject.GetComponent<ItemPickup>();
		// Remembered so a replacement pickup appears at the same place.
		startPos = itemPickup.transform.position;
		itemPickup.onItemThrow += ItemPickup_onItemThrow;
		foreach(ReferenceObjHelper h in Object.FindObjectsOfType<ReferenceObjHelper>())
		{
			// The helper is looked up by GameObject name; the first match wins.
			if(h.name == "WaterRefHelper")
			{
				helper = h;
				break;
			}
		}
	}

	private void ItemPickup_onItemThrow(ItemPickup pickup)
	{
		// Ignores throws of any other pickup.
		if(itemPickup == pickup)
		wasThrown = true;
	}

	public override void UpdateStep()
	{
		base.UpdateStep();

		if (itemPickup == null)
		{
			// The replacement is subscribed immediately, so a throw of the new object also
			// finishes the step.
			itemPickup = Object.Instantiate(itemPickupPrefab, startPos, Quaternion.identity).GetComponent<ItemPickup>();
			itemPickup.onItemThrow += ItemPickup_onItemThrow;
			MonoSingleton<TargetManager>.Instance.AddNewTransformTarget(itemPickup.transform, TargetType.Mission);

			ItemContainer inv = MonoSingleton<InventoryController>.Instance.mainInventory;

			SavableItem it = inv.GetItem("Water Bottle");
			// The amount passed to TryRemoveItem is the number of entries GetItems returns for
			// Water Bottle.
			var im = inv.GetItems("Water Bottle").Count;
			
			inv.TryRemoveItem(it, im);
		}

		if (CheckFinishCondition())
		{
			this.OnStepFinished();
		}
	}

	public override bool CheckFinishCondition()
	{
		return wasThrown;
	}

	public override void OnStepFinished()
	{
		// Hands the thrown object to the helper before the step ends.
		helper.TargetObj = itemPickup.gameObject;
		base.OnStepFinished();
		if (itemPickup != null)
			itemPickup.onItemThrow -= ItemPickup_onItemThrow;
	}
}
