/*
 * Forwards a workbench click to the UI Button on the same GameObject, firing its onClick
 * listeners. The other handlers only call the base implementation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WBench
{
	public class ElectrolysisUIInteractable : BaseUIInteractableWorkbench
	{
		private Button btn;

		public override void OnClick(BaseTable controller)
		{
			base.OnClick(controller);
			Button component = GetComponent<Button>();
			// Checking interactable keeps a disabled button from firing when clicked through the
			// workbench rather than the UI event system.
			if (component.interactable)
			{
				component.onClick.Invoke();
			}
		}

		public override void OnClickReleased(BaseTable controller)
		{
			base.OnClickReleased(controller);
		}

		public override void OnRaycastExit(BaseTable controller)
		{
			base.OnRaycastExit(controller);
		}

		public override void OnRaycastHit(BaseTable controller)
		{
			base.OnRaycastHit(controller);
		}
	}
}
