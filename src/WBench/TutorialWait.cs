/*
 * Tutorial step asset that waits a scaled amount of time and then finishes.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace WBench
{
	[CreateAssetMenu(menuName = "ChemlabTutorial/Wait", fileName = "Wait", order = 5)]
	public class TutorialWait : WorkbenchTutorialBaseStep
	{
		private float timer;

		public float timeMultiplier;

		public override void Init(BaseTable controller, TMPro.TextMeshPro infoCanvas, TMPro.TextMeshPro infoCanvas2, NotificationWorkbench notification, GameObject tutorialObject, IWTutorialStep listener)
		{
			base.Init(controller,  infoCanvas,  infoCanvas2,  notification, tutorialObject, listener);
			timer = 0f;
		}

		public override void UpdateStep()
		{
			base.UpdateStep();
			timer += Time.deltaTime;
			if (CheckFinishCondition())
			{
				OnStepFinished();
			}
		}

		public override bool CheckFinishCondition()
		{
			// The wait lasts 1 / timeMultiplier seconds; for instance, 0.5 finishes after just
			// over 2 s. A multiplier of zero or below never finishes.
			return timer * timeMultiplier > 1f;
		}

		public override void OnStepFinished()
		{
			// Clearing the timer lets the same asset be reused from zero.
			timer = 0f;
			base.OnStepFinished();
		}
	}
}
