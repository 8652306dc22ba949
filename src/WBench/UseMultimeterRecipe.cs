/*
 * Multimeter recipe: it completes when UpdateTool reports done, then notifies the listener, shows
 * a measures-completed notice at the part and stops the interaction. Unlike the other recipes, it
 * sets no description in Init.
 */
using UnityEngine;

namespace WBench
{
    public class UseMultimeterRecipe : BaseRepairRecipe
    {
		[SerializeField] private float timeNeededToComplete;
		public float TimeNeededToComplete { get => timeNeededToComplete; }

		public override void Init(IRepairProcedure listener, VariantPart part)
		{
			base.Init(listener, part);
			// shownNotification is reset on every Init, so a reused recipe can show its notice
			// again.
			shownNotification = false;
		}

		public override void UpdateTool(bool isFinished)
		{
			if (isFinished)
			{
				OnStageCompleted();
				Debug.Log("StageCompleted");
			}
		}

		public override void Interact(BaseTool toolType, SpotControllerWorkbench spotController)
		{
			
			base.Interact(toolType, spotController);
			// Set only once Interact runs; before that, requiredToolToRepair keeps its default,
			// the first ToolType member, ScrewDriver.
			requiredToolToRepair = WorkbenchEnums.ToolType.Multimeter;
		}

		public override void OnStageCompleted()
		{
			// The listener hears about completion first, then the notice is shown.
			base.OnStageCompleted();
			RespawnNotification(currentPart.transform, Language.Get(KeyTranslation.MeasuresCompleted), 1f, WorkbenchEnums.NotificationType.Information);
			OnInteractionStopped();
		}

		public override void OnStageFailed()
		{
			base.OnStageFailed();
		}

		public override void OnInteractionStopped()
		{
			base.OnInteractionStopped();
		}

		public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
		{
			base.RespawnNotification(pos, message, duration, notificationType);
		}
	}
}
