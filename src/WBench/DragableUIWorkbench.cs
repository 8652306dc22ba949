/*
 * Lets an inventory slot on the workbench react to pointer clicks routed from the table. A press
 * either closes the circuit board panel, opens it for items with the "Box" property, or starts a
 * drag through the table. A release on a slot marked as a drag target copies the dragged slot's
 * item into this slot before the table finishes the drop. Locked slots ignore both press and
 * release.
 */
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;

namespace WBench
{
	public class DragableUIWorkbench : BaseUIInteractableWorkbench
	{
		public Image dragableImage;

		private Slot currentSlot;

		public Slot CurrentSlot
		{
			get
			{
				return currentSlot;
			}
			set
			{
				currentSlot = value;
			}
		}

		[SerializeField]
		private bool isDragableTarget;

		[SerializeField]
		private CircuitBoardsContainerPanel circuitPanel;

		public void Start()
		{
			if (dragableImage == null)
			{
				dragableImage = GetComponentInChildren<Image>();
			}
			// The Slot must sit on the same GameObject; both click handlers read it without a null
			// check.
			CurrentSlot = GetComponent<Slot>();
		}

		public override void OnClick(BaseTable controller)
		{
			// A blocked slot ignores the press entirely, including the base class handling.
			if (!CurrentSlot.BlockSlot)
			{
				base.OnClick(controller);
				// Drag targets and empty slots never start a drag; a press on them only closes the
				// circuit panel if it is open.
				if (isDragableTarget || CurrentSlot.CurrentItem==null)
				{
					if (circuitPanel != null && circuitPanel.IsOpen)
					{
						circuitPanel.Close();
					}
				}
				else if (CurrentSlot.CurrentItem.HasProperty("Box"))
				{
					// Opens the circuit panel anchored to this slot's RectTransform and passes the
					// slot along.
					circuitPanel.Open(CurrentSlot.GetComponent<RectTransform>(),CurrentSlot);
				}
				else
				{
					// Any other item starts a drag; the table records this element as the dragged
					// object.
					controller.DragUiElem(this);
				}
			}
		}

		public override void OnClickReleased(BaseTable controller)
		{
			if (!CurrentSlot.BlockSlot)
			{
				base.OnClickReleased(controller);
				// Only a drag target receives the item, and only while the input controller still
				// holds a dragged element.
				if (isDragableTarget && controller.inputController.currentDraggedObject != null)
				{
					// Copies the item held by the dragged element's slot into this slot's holder.
					CurrentSlot.ItemHolder.SetItem(controller.inputController.currentDraggedObject.CurrentSlot.CurrentItem);
				}
				// The table is told about the drop whether or not an item was copied.
				controller.DropUiElem(this);
			}
		}

		public override void OnRaycastExit(BaseTable controller)
		{
			base.OnRaycastExit(controller);
		}

		public override void OnRaycastHit(BaseTable controller)
		{
			base.OnRaycastHit(controller);
		}

		public Image GetImage()
		{
			return dragableImage;
		}
	}
}
