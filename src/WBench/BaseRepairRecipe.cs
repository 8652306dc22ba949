/*
 * Base for one repair step on a VariantPart. Init stores the IRepairProcedure listener and the
 * part, and OnStageCompleted reports the finished recipe back to that listener. Subclasses choose
 * which Interact overload and UpdateTool they respond to; here the defaults do nothing.
 */
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace WBench
{
    public class BaseRepairRecipe
    {
		public IRepairProcedure listener;

		[SerializeField] private bool duringRepair;
		public bool DuringRepair { get => duringRepair; }

		public WorkbenchEnums.ToolType requiredToolToRepair;
		public NotificationWorkbench notification;
		protected VariantPart currentPart;
		public string description;
		public bool shownNotification;

		public virtual void Init(IRepairProcedure listener, VariantPart part)
		{
			this.listener = listener;
			currentPart = part;
		}

		public virtual void Interact(BaseTool toolType, float value)
		{ }

		public virtual void Interact(BaseTool toolType, SpotControllerWorkbench spotController)
		{ }

		public virtual void Interact(Transform pos)
		{ }

		public virtual void UpdateTool(bool isFinished)
		{ }

		public virtual void OnInteractionStopped()
		{ }

		public virtual void OnStageCompleted()
		{
			// Init must run first, because listener stays null until then.
			listener.OnRepairFinished(this);
		}

		public virtual void OnStageFailed()
		{ }

		/// <summary>
		/// Reaches the table through the part's interactable controller, so the currentPart from
		/// Init is required.
		/// </summary>
		public virtual void RespawnNotification(Transform pos, string message, float duration, WorkbenchEnums.NotificationType notificationType)
		{
			(currentPart.interactable.controller as WorkbenchTable).ShowNotification(pos, message, Values.WorkbenchValues.NOTIFICATION_SPEED_MULTIPLIER, notificationType);
		}
	}
}
