/*
 * Tutorial step asset that enables the tap station and finishes when a water fill starts, without
 * waiting for it to complete.
 */
using UnityEngine;

namespace WBench
{
	[CreateAssetMenu(menuName = "ChemlabTutorial/PourWater", fileName = "PourWater", order = 3)]
	public class TutorialPourWater : WorkbenchTutorialBaseStep
	{
		private TapStationChemlab station;

		public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
		{
			base.Init(controller,  infoCanvas,  infoCanvas2,  notification, tutorialObject, listener);
			station = tutorialObject.GetComponent<TapStationChemlab>();
			station.interactable.canInteract = true;
			// Turns off the hover outline during the step and turns it back on in OnStepFinished.
			station.interactable.createOutlineAtHit = false;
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
			// This becomes true the moment InitializeWaterFill runs, so the step ends as pouring
			// begins.
			return station.processFillWater;
		}

		public override void OnStepFinished()
		{
			station.interactable.createOutlineAtHit = true;
			base.OnStepFinished();
		}
	}
}
