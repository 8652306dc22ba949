/*
 * Tutorial step asset that finishes as soon as the first HolderSpot under the tutorial object
 * holds a phial.
 */
using UnityEngine;

namespace WBench
{
	[CreateAssetMenu(menuName = "ChemlabTutorial/PlacePhialInSpot", fileName = "PlacePhialInSpot", order = 2)]
	public class TutorialPlacePhialInSpot : WorkbenchTutorialBaseStep
	{
		private HolderSpot spot;

		public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
		{
			base.Init(controller,  infoCanvas,  infoCanvas2,  notification, tutorialObject, listener);
			// Only the first HolderSpot found in the children is watched.
			spot = tutorialObject.GetComponentInChildren<HolderSpot>();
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
			// Polled each frame from UpdateStep, so if a phial is already in the spot, the step
			// ends on its first update.
			if (spot.currentPhial == null)
			{
				return false;
			}
			return true;
		}

		public override void OnStepFinished()
		{
			base.OnStepFinished();
		}
	}
}
