/*
 * Hand recipe: the step finishes as soon as the player touches the spot. It shows an on-the-spot
 * notification at the given transform and reports to the listener at once. Its other overrides
 * only call the base class.
 */
using UnityEngine;

namespace WBench
{
    public class UseHandRecipe : BaseRepairRecipe
    {		
		public override void Init(IRepairProcedure listener, VariantPart part)
		{
			base.Init(listener, part);
			// The tool requirement and description are fixed at Init, before any interaction.
			requiredToolToRepair = WorkbenchEnums.ToolType.Hand;
			description = Language.Get("HandRecipeMsg");
		}

		public override void Interact(Transform pos)
		{
			base.Interact(pos);
			RespawnNotification(pos.transform, Language.Get(KeyTranslation.OnTheSpot), 1f, WorkbenchEnums.NotificationType.Information);
			// Completion goes through the base class, which calls the listener's OnRepairFinished
			// with this recipe.
			OnStageCompleted();
		}
		public override void Interact(BaseTool toolType, float value)
		{
			base.Interact(toolType, value);
		}

		public override void OnInteractionStopped()
		{
			base.OnInteractionStopped();
		}

		public override void OnStageCompleted()
		{
			base.OnStageCompleted();
		}

		public override void UpdateTool(bool isFinished)
		{
			base.UpdateTool(isFinished);
		}

		public override void OnStageFailed()
		{
			base.OnStageFailed();
		}

		public override void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
		{
			base.RespawnNotification(pos, message, duration, notificationType);
		}
	}
}
