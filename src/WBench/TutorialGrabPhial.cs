/*
 * Tutorial step asset that highlights a phial, makes it interactable, and finishes once the
 * table's grab controller holds that phial.
 */
using UnityEngine;

namespace WBench
{
	[CreateAssetMenu(menuName = "ChemlabTutorial/GrabPhial", fileName = "GrabPhial", order = 1)]
	public class TutorialGrabPhial : WorkbenchTutorialBaseStep
	{
		private PhialChemlab phial;

		public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
		{
			base.Init(controller,  infoCanvas,  infoCanvas2,  notification, tutorialObject, listener);
			// The tutorial object must carry a PhialChemlab and a cakeslice Outline, or the
			// GetComponent results will be null.
			phial = tutorialObject.GetComponent<PhialChemlab>();
			phial.MakeInteractable(controller: true);
			phial.GetComponent<cakeslice.Outline>().enabled = true;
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
			// Assumes the table is a ChemlabTable; the cast throws for any other BaseTable.
			return ((ChemlabTable)controller).grabController.currentGrabbedObject == phial.interactable;
		}

		public override void OnStepFinished()
		{
			// Locks the phial again before the base class moves the tutorial on.
			phial.MakeInteractable(controller: false);
			base.OnStepFinished();
		}
	}
}
