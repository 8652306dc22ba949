/*
 * Finishes as soon as the local player has nothing equipped, checked every frame. No target object
 * is passed to the base step.
 */
using UnityEngine;
using UltimateSurvival;

[CreateAssetMenu(fileName = "HideItemFromHandStep", menuName = "NewTutorials/GrowingPlants/HideItemFromHandStep", order = 9)]
public class HideItemFromHandStep : TutorialBaseStep
{
	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		base.Init(null, listener);
	}

	public override void UpdateStep()
	{
		base.UpdateStep();
		if (CheckFinishCondition())
		{
			OnStepFinished();
		}
	}

	public override bool CheckFinishCondition()
	{
		// If the hand is already empty on the first update, the step completes at once.
		if (GameController.LocalPlayer.EquippedItem.Get() == null)
		{
			return true;
		}

		return false;
	}
}
