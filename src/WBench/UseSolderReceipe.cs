/*
 * Soldering recipe: it requires the Soldering tool and finishes when UpdateTool reports done. On
 * finishing it notifies the listener, shows a soldering-completed notice at the part and stops the
 * interaction. The float Interact overload only calls the base class.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class UseSolderReceipe : BaseRepairRecipe
    {
        [SerializeField] private float timeNeededToComplete;
        public float TimeNeededToComplete { get => timeNeededToComplete; }

        public override void Init(IRepairProcedure listener, VariantPart part)
		{
			base.Init(listener, part);
			shownNotification = false;
			// Init fixes the required tool and description, so they are available before the first
			// interaction.
			requiredToolToRepair = WorkbenchEnums.ToolType.Soldering;
			description = Language.Get("SoldierRecipeMsg");
		}

        public override void UpdateTool(bool isFinished)
        {
            // Calls with false are ignored, so only the caller tracks progress.
            if (isFinished)
			{
				OnStageCompleted();
			}            
        }

        public override void Interact(BaseTool toolType, float value)
        {
            base.Interact(toolType, value);
        }

		public override void OnStageCompleted()
		{
			base.OnStageCompleted();
			// The shared notification constant is passed as the duration here.
			RespawnNotification(currentPart.transform,Language.Get(KeyTranslation.SolderingCompleted), Values.WorkbenchValues.NOTIFICATION_SPEED_MULTIPLIER, WorkbenchEnums.NotificationType.Information);
			OnInteractionStopped();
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
