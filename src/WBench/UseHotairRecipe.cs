/*
 * Hot-air recipe: it requires the HotAir tool and finishes only when UpdateTool reports done. It
 * then notifies the listener, shows a melting-completed notice at the part and calls
 * OnInteractionStopped. TimeNeededToComplete exposes the serialized time to whatever drives the
 * tool.
 */
using UnityEngine;

namespace WBench
{
    public class UseHotairRecipe : BaseRepairRecipe
    {
		[SerializeField] private float timeNeededToComplete;
		public float TimeNeededToComplete { get => timeNeededToComplete; }

		public override void Init(IRepairProcedure listener, VariantPart currentPart)
		{
			base.Init(listener, currentPart);
			shownNotification = false;
			requiredToolToRepair = WorkbenchEnums.ToolType.HotAir;
			description = Language.Get("HotairRecipeMsg");
		}

		public override void UpdateTool(bool isFinished)
        {
			// Calls with false are ignored, so progress is tracked by the caller.
			if(isFinished)
            {
				OnStageCompleted();
			}
        }

		public override void Interact(BaseTool toolType, SpotControllerWorkbench spotController)
		{
			base.Interact(toolType, spotController);
		}

		public override void OnStageCompleted()
		{
			// The listener is told before the notice is shown.
			base.OnStageCompleted();
			RespawnNotification(currentPart.transform, Language.Get(KeyTranslation.MeltingCompleted), 1f, WorkbenchEnums.NotificationType.Information);
			OnInteractionStopped();
		}

		public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
		{
			base.RespawnNotification(pos, message, duration, notificationType);
		}
	}
}
