/*
 * Sets the target to the room-0 lever of an IrisOpener and finishes once the airlock animator's
 * "Open" bool is true. The opener is taken from the given object or, if it has none, from the
 * first one found in the scene.
 */
using UltimateSurvival;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "InteractLevelerStep", menuName = "NewTutorials/GrowingPlants/InteractLevelerStep", order = 9)]
public class InteractLevelerStep : TutorialBaseStep
{
	IrisOpener irisOpener;

	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		if (!tutorialObject.TryGetComponent(out irisOpener))
		{
			irisOpener = FindObjectOfType<IrisOpener>();
		}

		tutorialObject = irisOpener.room0Lever.gameObject;

		// Enables the BoxCollider found on the lever itself or on its nearest parent that has one.
		irisOpener.room0Lever.GetComponentInParent<BoxCollider>().enabled = true;

		base.Init(tutorialObject, listener);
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
		if (irisOpener.AirlockAnimator.GetBool("Open"))
		{
			return true;
		}

		return false;
	}
}
