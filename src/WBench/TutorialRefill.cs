/*
 * Tutorial step asset that finishes once the electrolysis screen on the tutorial object shows its
 * progress view.
 */
using UnityEngine;

namespace WBench
{
	[CreateAssetMenu(menuName = "ChemlabTutorial/Refill", fileName = "Refill", order = 4)]
	public class TutorialRefill : WorkbenchTutorialBaseStep
	{
		private UIElectrolysisChemlab uiElectrolysis;

		public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
		{
			base.Init(controller,  infoCanvas,  infoCanvas2,  notification, tutorialObject, listener);
			uiElectrolysis = tutorialObject.GetComponent<UIElectrolysisChemlab>();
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
			// The progress view becomes active through ShowProgressView, for example when
			// StartRefill runs.
			return uiElectrolysis.ProgressView.activeSelf;
		}

		public override void OnStepFinished()
		{
			base.OnStepFinished();
		}
	}
}
