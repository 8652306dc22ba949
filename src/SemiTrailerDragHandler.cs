/*
 * Moves a semitrailer between slot elements, either by pointer drag or by a selection-based move,
 * on top of a generic drag handler. A drag lifts the trailer out of its slot into draggedItem and
 * a drag template. OnEndDrag then places it in the slot under the pointer, swaps it with that
 * slot's trailer, or returns it through PutItemBack. In move mode the source slot stays filled
 * until OnEndMove writes the target and then clears lastDragElement. Both paths add the handler to
 * the panel's selectable queue at the start and remove it at the end, keyed by the container's
 * queue level.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Evlemex.OccupyMars;
using UltimateSurvivalMod;
using UltimateSurvival;
using UltimateSurvival.GUISystem;

public class SemiTrailerDragHandler : UIDragHandler<SemiTrailerDragContainer, SemiTrailerDragElement>
{
	/// <summary>
	/// Holds the trailer lifted at drag start. Its slot is cleared at that point, so this field
	/// holds the only copy while the drag lasts.
	/// </summary>
	protected ShredderSemiTrailer draggedItem;

	protected override void CreateDragElement(SemiTrailerDragElement slot)
	{
		base.CreateDragElement(slot);

		// The trailer is read before SetItem(None) empties the slot; reading it afterwards would
		// lose it.
		ShredderSemiTrailer semiTrailer = slot.SemiTrailer;
		slot.SetItem(Trailer.SemiTruckType.None);
		draggedItem = semiTrailer;

		draggedItemRT = slot.GetDragTemplate(draggedItemAlpha);
	}

	protected override void OnBeginDrag(PointerEventData data, SemiTrailerDragElement dragElement)
	{
		// An empty slot starts no drag, so no queue entry is added for it.
		if (!dragElement.HasItem)
			return;

		base.OnBeginDrag(data, dragElement);

		GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
	}

	protected override void OnEndDrag(PointerEventData data, SemiTrailerDragElement initialSlot)
	{
		if (!isDragging)
			return;

		var dragElements = initialSlot.Parent.DragElements;

		GameObject currentRaycast = data.pointerCurrentRaycast.gameObject;
		SemiTrailerDragElement otherSlot = null;
		if (currentRaycast)
			otherSlot = currentRaycast.GetComponent<SemiTrailerDragElement>();

		if (otherSlot)
		{
			// An empty target takes the trailer when the rules below allow it. An occupied target
			// goes to the swap path in On_ItemNotStackable.
			if (!otherSlot.HasItem)
			{
				if (otherSlot.Parent.Interactable)
				{
					// Casting to object makes this a reference comparison: it is true when the
					// source slot's saved value is the dragged trailer itself.
					if ((object) initialSlot.SavedValue == draggedItem)
					{
						// Across containers, a target with no saved value always accepts, and
						// otherwise both containers must allow swapping. Within one container,
						// AllowMoveInContainer decides.
						if (otherSlot.Parent != initialSlot.Parent)
						{
							if (otherSlot.SavedValue == null) 
							{
								otherSlot.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
							}
							else if (otherSlot.Parent.AllowSwap && initialSlot.Parent.AllowSwap) 
							{
								otherSlot.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
							}
							else 
								PutItemBack(initialSlot);
						}
						else 
						{
							if (otherSlot.Parent.AllowMoveInContainer) 
							{
								otherSlot.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
							}
							else 
								PutItemBack(initialSlot);
						}
					}
					else
					{
						if (otherSlot.Parent != initialSlot.Parent)
						{
							if ((object) otherSlot.SavedValue == draggedItem) 
							{
								otherSlot.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
							}
							else if (otherSlot.Parent.AllowMoveInContainer) 
							{
								otherSlot.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
							}
							else 
								PutItemBack(initialSlot);
						}
						else 
						{
							otherSlot.SetItem(draggedItem);
							EventSystem.current.SetSelectedGameObject(otherSlot.gameObject);
						}
					}
				}
				else
					PutItemBack(initialSlot);
			}
			else
				On_ItemNotStackable(otherSlot, initialSlot);

			// Runs for every outcome over a slot, after the source may have been refilled or
			// swapped.
			initialSlot.Refresh();
		}
		else
		{
			PutItemBack(initialSlot);
			initialSlot.Refresh();
		}

		// The template is destroyed and draggedItem cleared only here, after every SetItem call
		// above has used the trailer.
		Destroy(draggedItemRT.gameObject);
		draggedItem = null;

		isDragging = false;

		GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(initialSlot.Parent.SelectableQueueLevel);
	}

	protected override void OnBeginMove(BaseEventData data, SemiTrailerDragElement dragElement)
	{
		// A further move request while already moving or dragging goes straight to the base
		// handler, with no transfer check and no new queue entry.
		if (isMoving || isDragging)
		{
			base.OnBeginMove(data, dragElement);
			return;
		}

		if (!dragElement.HasItem)
			return;

		// With the transfer modifier held, the trailer goes directly to the other container and
		// the inspector closes, so no move begins.
		if (GameControllerSecond.RewiredInput.inputVarUI.transferModifier)
		{
			dragElement.Parent.TransferToAnotherContainer(dragElement);
			GUIController.Instance.SemiTrailerItemInspector.CloseByLostSelection();
		}
		else
		{
			base.OnBeginMove(data, dragElement);

			GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
		}
	}

	protected override void OnEndMove(SemiTrailerDragElement dragElement)
	{
		base.OnEndMove(dragElement);

		// Unlike OnEndDrag there is no PutItemBack, because the source still holds its trailer;
		// when no rule matches, nothing changes.
		if (!dragElement.HasItem)
		{
			if (dragElement.Parent.Interactable)
			{
				if ((object) lastDragElement.SavedValue == lastDragElement.SemiTrailer)
				{
					if (dragElement.Parent != lastDragElement.Parent)
					{
						if (dragElement.SavedValue == null) 
						{
							dragElement.SetItem(lastDragElement.SemiTrailer);
							// The source is cleared only after the target has taken the trailer.
							lastDragElement.SetItem(null);
						}
						else if (dragElement.Parent.AllowSwap && lastDragElement.Parent.AllowSwap) 
						{
							dragElement.SetItem(lastDragElement.SemiTrailer);
							lastDragElement.SetItem(null);
						}
					}
					else 
					{
						if (dragElement.Parent.AllowMoveInContainer) 
						{
							dragElement.SetItem(lastDragElement.SemiTrailer);
							lastDragElement.SetItem(null);
						}
					}
				}
				else
				{
					if (dragElement.Parent != lastDragElement.Parent)
					{
						if ((object) dragElement.SavedValue == lastDragElement.SemiTrailer) 
						{
							dragElement.SetItem(lastDragElement.SemiTrailer);
							lastDragElement.SetItem(null);
						}
						else if (dragElement.Parent.AllowMoveInContainer) 
						{
							dragElement.SetItem(lastDragElement.SemiTrailer);
							lastDragElement.SetItem(null);
						}
					}
					else 
					{
						dragElement.SetItem(lastDragElement.SemiTrailer);
						lastDragElement.SetItem(null);
					}
				}
			}
		}
		else
			On_ItemNotStackableMove(dragElement, lastDragElement);

		isMoving = false;

		// Only the source slot is refreshed here.
		lastDragElement.Refresh();

		GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(lastDragElement.Parent.SelectableQueueLevel);
	}

	protected override void PutItemBack(SemiTrailerDragElement initialSlot)
	{
		// Restores the trailer captured at drag start to its original slot.
		initialSlot.SetItem(draggedItem);
	}

	//stackable

	public void On_ItemNotStackable(SemiTrailerDragElement slotUnderPointer, SemiTrailerDragElement initialSlot)
	{
		// A swap needs both slots to accept an item; otherwise the dragged trailer goes back to
		// its own slot.
		if (!initialSlot.AllowsItem() || !slotUnderPointer.AllowsItem())
		{
			PutItemBack(initialSlot);
			return;
		}
		
		// The target's trailer is saved before it is overwritten and then placed in the source
		// slot, which completes the exchange.
		var savedUnderPointer = slotUnderPointer.SemiTrailer;

		slotUnderPointer.SetItem(draggedItem);
		initialSlot.SetItem(savedUnderPointer);
		EventSystem.current.SetSelectedGameObject(slotUnderPointer.gameObject);
	}

	public void On_ItemNotStackableMove(SemiTrailerDragElement slotUnderPointer, SemiTrailerDragElement initialSlot)
	{
		if (!initialSlot.AllowsItem() || !slotUnderPointer.AllowsItem())
			return;

		// Same swap for move mode, but the trailer is read from the source slot, since nothing was
		// lifted out of it.
		var savedUnderPointer = slotUnderPointer.SemiTrailer;

		slotUnderPointer.SetItem(initialSlot.SemiTrailer);
		initialSlot.SetItem(savedUnderPointer);
	}
}
