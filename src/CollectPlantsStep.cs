/*
 * Sets the tutorial target to one plant container of the greenhouse and finishes once that
 * container holds no plants. Init picks the container from the configured panel kind and index,
 * selects hotbar slot 6, and may show a tip. After that, UpdateStep checks the container's plant
 * count every frame.
 */
using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenu(fileName = "CollectPlantsStep", menuName = "NewTutorials/GrowingPlants/CollectPlantsStep", order = 9)]
public class CollectPlantsStep : TutorialBaseStep
{
	[SerializeField] ControlPanelStep.PanelType type;
	[SerializeField] int plantsContainerIndex;
	[SerializeField] string tipName;

	GreenHouse greenHouse;

	public override void Init(GameObject tutorialObject,NewTutorialController listener)
	{
		greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;

		// DOME, or any other kind, leaves the helper object as the target, so the plant count is
		// then read from that object.
		switch (type)
		{
			case ControlPanelStep.PanelType.INCUBATOR:
				tutorialObject = greenHouse.incubators[plantsContainerIndex].gameObject;
				break;
			case ControlPanelStep.PanelType.FIELDS:
				tutorialObject = greenHouse.fields[plantsContainerIndex].gameObject;
				break;
			case ControlPanelStep.PanelType.SHELFS:
				tutorialObject = greenHouse.shelfs[plantsContainerIndex].gameObject;
				break;
			default:
				break;
		}

		base.Init(tutorialObject, listener);
		MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(6);
		// An empty tip name skips the notification.
		if (tipName != "")
			Evlemex.OccupyMars.UI.Notification.NotificationController.Instance.ShowTip(tipName);
	}

	public override void UpdateStep()
	{
		base.UpdateStep();
		if (CheckFinishCondition())
		{
			OnStepFinished();
		}
	}

	bool IsPlantsCollected()
	{
		// The plant count comes from the object that Init set as the target, for example incubator
		// 2 when type is INCUBATOR and the index is 2.
		if ( tutorialObject.GetComponent<Evlemex.OccupyMars.PlantSystem.BasePlantsContainer>().plantsCount == 0)
		{
			return true;
		}

		return false;
	}

	public override bool CheckFinishCondition()
	{
		if (IsPlantsCollected())
		{
			return true;
		}

		return false;
	}
}
