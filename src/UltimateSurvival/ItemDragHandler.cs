/*
 * Moves items between inventory slots by mouse drag, keyboard or gamepad move, and split. It
 * builds on a base drag handler that holds isDragging, isMoving, isSpliting, lastDragElement and
 * splitValue. A mouse drag lifts the item, or part of its stack, out of its slot into draggedItem
 * when the drag element is created. OnEndDrag then uses the slot under the pointer to choose what
 * happens: place, stack, auto-combine, put into a box, swap, repair, drop into the world or put
 * back. Move and split leave the item in lastDragElement until their end handler, which follows
 * the same place, stack, combine or swap pattern through the Move and Split variants. Starting an
 * operation adds this handler to the pause menu selectable queue, and finishing it removes the
 * handler again.
 */
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;


namespace UltimateSurvival
{
	public class ItemDragHandler : UIDragHandler<ItemContainer, Slot>
	{
		
		/// <summary>
		/// The item carried by a mouse drag. From CreateDragElement until OnEndDrag it sits in no
		/// slot, so the end paths must place it, put it back or drop it, and then they clear this
		/// field.
		/// </summary>
		protected SavableItem draggedItem;

        /// <summary>
        /// Merges same-id items whose property values differ. The stacking methods ask it after an
        /// exact property match fails and before they fall back to the combine window.
        /// </summary>
        private Evlemex.OccupyMars.ItemsCombiner.ItemsCombiner autocombiner = new Evlemex.OccupyMars.ItemsCombiner.ItemsCombiner(
            new Evlemex.OccupyMars.ItemsCombiner.IItemsGroupCombiner[]
            {
                new Evlemex.OccupyMars.ItemsCombiner.FruitsAutocombiner(),
                new Evlemex.OccupyMars.ItemsCombiner.PlantsAutocombiner()
            }
        );

		/// <summary>
		/// Signature of PlayerDroppedItem: the origin container, the origin slot and the item that
		/// is leaving.
		/// </summary>
		public delegate void DropAction(ItemContainer initialCollection, Slot initialSlot, SavableItem item);
		/// <summary>
		/// Raised when a dragged item is released over no slot and outside the inspector area of a
		/// container that allows drops. It fires before the inventory controller tries to drop the
		/// item.
		/// </summary>
		public event DropAction PlayerDroppedItem;


		protected override void CreateDragElement(Slot slot)
		{
			base.CreateDragElement(slot);

			SavableItem currentItem = slot.CurrentItem;

			// With the split modifier held and more than one in the stack, the larger half stays
			// and the smaller half is carried. For example, a stack of 7 leaves 4 in the slot and
			// drags 3.
			if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.splitModifier && currentItem.CurrentInStack > 1)
			{
				int stackValue = currentItem.CurrentInStack;
				int half = stackValue / 2;

				currentItem.CurrentInStack = stackValue - half;
				// The carried half is a new SavableItem with the same item data, quest flag and
				// property values, so the slot keeps its own object.
				draggedItem = new SavableItem(currentItem.ItemData, currentItem.QuestItem, half, currentItem.CurrentPropertyValues);

				slot.Refresh();
			}
			else
			{
				// Otherwise the whole item leaves the slot, which stays empty until the drag ends.
				slot.ItemHolder.SetItem(null);
				draggedItem = currentItem;
			}

			// The drag visual is built from the carried item, so it shows the split amount rather
			// than the slot's amount.
			draggedItemRT = slot.GetDragTemplate(draggedItem, draggedItemAlpha);
		}


		// On Drag
		protected override void OnBeginDrag(PointerEventData data, Slot dragElement)
		{
			// An empty slot has nothing to drag, so returning here skips the event and the base
			// drag start.
			if (!dragElement.HasItem)
				return;

			// Notify everyone that we began dragging an item
			MonoSingleton<GameEvents>.Instance.CallOnBeginDragOrMoveItem(dragElement);

			base.OnBeginDrag(data, dragElement);

            // Inserting drag and split functions in the pause menu selectable queue
            UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
        }

		protected override void OnEndDrag(PointerEventData data, Slot initialSlot)
		{
			// Only a drag that actually started is finished here.
			if (!isDragging)
				return;


			// Notify everyone that we're done dragging an item
			MonoSingleton<GameEvents>.Instance.CallOnEndDragOrMoveItem(initialSlot);

			var _dragElements = initialSlot.Parent.DragElements;

			var pointedTransform = data.pointerCurrentRaycast.gameObject;

			Slot slotUnderPointer = null;

			// The raycast can hit any UI object; only one that carries a Slot counts as a drop
			// target.
			if (pointedTransform)
				slotUnderPointer = pointedTransform.GetComponent<Slot>();

			if (slotUnderPointer)
			{
				if (slotUnderPointer.AllowsItem(draggedItem))
				{
					if (!slotUnderPointer.HasItem)
					{
						if (slotUnderPointer.ItemHolder)
						{
							// A slot with a custom stack limit takes at most that many. Dragging
							// 10 onto a limit of 4 places 4, and the 6 left go back to the origin,
							// added to any split leftover still there.
							if (slotUnderPointer.UseCustomStackLimit)
							{
								int stackAmound = Mathf.Clamp(
									draggedItem.CurrentInStack,
									0,
									slotUnderPointer.CustomStackLimit
								);

								var itemToSet = new SavableItem(
									draggedItem.ItemData,
									draggedItem.QuestItem,
									stackAmound,
									draggedItem.CurrentPropertyValues
								);

								slotUnderPointer.ItemHolder.SetItem(itemToSet);

								draggedItem.CurrentInStack -= stackAmound;

								if (draggedItem.CurrentInStack > 0)
								{
									if(initialSlot.HasItem)
									{
										initialSlot.ItemHolder.CurrentItem.CurrentInStack += draggedItem.CurrentInStack;
									}
									else
									{
										initialSlot.ItemHolder.SetItem(draggedItem);
									}
								}
								EventSystem.current.SetSelectedGameObject(
									slotUnderPointer.gameObject
								);
							}
							else
							{
								// Without a custom limit the whole carried item is placed and the
								// target slot is selected.
								slotUnderPointer.ItemHolder.SetItem(draggedItem);
								EventSystem.current.SetSelectedGameObject(
									slotUnderPointer.gameObject
								);
							}
						}
						else
						{
							Debug.LogError("You tried to drop an item over a Slot which is not linked with any holder.", this);
						}
					}

					else
					{
                        // Boxes are tried before stacking, so an item a box takes is not stacked
                        // or swapped with it, and what the box has no room for goes back. The early
                        // return skips the shared cleanup at the end, so the drag state is torn
                        // down here.
                        if (TryPutInContainer(slotUnderPointer))
						{
							if (draggedItem.CurrentInStack > 0)
								PutItemBack(initialSlot);
							Destroy(draggedItemRT.gameObject);
							draggedItem = null;
							isDragging = false;
							UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(initialSlot.Parent.SelectableQueueLevel);
							initialSlot.Refresh();
							return;
                        }

						// When TryStackItem opens the combine window it returns with combineWindow
						// set. The early return then skips the cleanup, so draggedItem, the drag
						// visual and isDragging are left as they are.
						bool combineWindow;

						TryStackItem(slotUnderPointer, initialSlot, out combineWindow);

						if (combineWindow)
							return;
					}
				}
				else	// !slotUnderPointer.AllowsItem(draggedItem)
				{
					// A repair kit dropped on a broken helmet whose slot refuses the kit repairs
					// the helmet in place. The shared cleanup is repeated here because the method
					// returns early.
					if (slotUnderPointer.HasItem && slotUnderPointer.CurrentItem.Name.Equals("Broken Space Helmet") && draggedItem.Name.Equals("HelmetRepairingKit") && slotUnderPointer.CurrentItem.HasProperty("Can Repair"))
					{
						RepairEquipedHelmetByDrag(slotUnderPointer, initialSlot);
						Destroy(draggedItemRT.gameObject);
						draggedItem = null;
						isDragging = false;
						UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(initialSlot.Parent.SelectableQueueLevel);
						initialSlot.Refresh();
						return;
					}

					// Any other refused drop returns the item to its origin.
					PutItemBack(initialSlot);
				}

				initialSlot.Refresh();
			}
			else
			{
				// The item was released over no slot; it can leave only when the origin container
				// allows drops.
				if (initialSlot.Parent.AllowDrop())
				{
					// Releasing over the container's inspector area counts as a cancel and puts
					// the item back.
					if (RectTransformUtility.RectangleContainsScreenPoint(
						initialSlot.Parent.KeepOnScreenInspectorsRect,
						data.position,
						data.pressEventCamera
					))
					{
						PutItemBack(initialSlot);
						initialSlot.Refresh();
					}
					else
					{
						if (PlayerDroppedItem != null)
							PlayerDroppedItem(
								initialSlot.Parent,
								initialSlot,
								draggedItem
							);

						// If the inventory controller cannot drop the item, it is added back to
						// the origin container so it is not lost.
						if (!MonoSingleton<InventoryController>.Instance.Try_DropItem(draggedItem, null, 1f, true))
						{
							initialSlot.Parent.TryAddItem(draggedItem);
						}
					}
				}
				else
				{
					PutItemBack(initialSlot);
					initialSlot.Refresh();
				}
			}

			// Cleanup shared by every path that reaches this point: remove the drag visual, forget
			// the item, end the drag and leave the selectable queue.
			Destroy(draggedItemRT.gameObject);
			draggedItem = null;

			isDragging = false;
			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(initialSlot.Parent.SelectableQueueLevel);
		}

		/// <summary>
		/// Repairs a broken helmet through the helmet container and sets the dragged kit back into
		/// its origin. It then uses up one kit, found in the main inventory first and otherwise in
		/// the hotbar; a slot holding the last kit is emptied, otherwise its stack drops by one.
		/// </summary>
		private void RepairEquipedHelmetByDrag(Slot slotUnderPointer, Slot initialSlot)
		{
            MonoSingleton<InventoryController>.Instance.HelmetItemContainer.RepairSpaceHelmet(slotUnderPointer);

            slotUnderPointer.ItemHolder.SetItem(slotUnderPointer.CurrentItem);
            PutItemBack(initialSlot);

            EventSystem.current.SetSelectedGameObject(slotUnderPointer.gameObject);

            Slot sl;

			if(MonoSingleton<InventoryController>.Instance.mainInventory.GetItem("HelmetRepairingKit") != null)
			{
                sl  = MonoSingleton<InventoryController>.Instance.mainInventory.GetSlotWithItem(MonoSingleton<InventoryController>.Instance.mainInventory.GetItem("HelmetRepairingKit"));

				if(sl.CurrentItem.CurrentInStack == 1)
				{
                    sl.ItemHolder.SetItem(null);
					return;
                }

                sl.CurrentItem.CurrentInStack--;

				return;
            }
			else
			{
                sl = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetSlotWithItem(MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItem("HelmetRepairingKit"));

				if(sl.CurrentItem.CurrentInStack == 1)
				{
                    sl.ItemHolder.SetItem(null);
					return;
                }

                sl.CurrentItem.CurrentInStack--;

				return;
            }
        }

        /// <summary>
        /// Puts what fits of the dragged item into the box through the board panel (an open one is
        /// closed first, saving its box) and takes it off the dragged stack. True when any went in.
        /// </summary>
        private bool TryPutInContainer(Slot slotUnderPointer)
		{
			// Only a target with the Box property that BoxUtils accepts for this item qualifies;
			// otherwise draggedItem is left untouched.
			if (!slotUnderPointer.CurrentItem.HasProperty("Box") || !BoxUtils.CanPutInBox(slotUnderPointer.CurrentItem, draggedItem))
				return false;
			CircuitBoardsContainerPanel boxPanel = MonoSingleton<GUIController>.Instance.CircuitBoardsContainerPanel;
			if (boxPanel.BoardBoxSlot != null)
				boxPanel.Close();
			boxPanel.LoadItems(slotUnderPointer);
			// added is how many the box container took. Saving writes them into the box item, and
			// the rest stays on draggedItem for the caller to put back.
			boxPanel.Container.TryAddItem(draggedItem, out int added);
			boxPanel.SaveItems();
			draggedItem.CurrentInStack -= added;
			return added > 0;
		}


		// On Move
		protected override void OnBeginMove(BaseEventData data, Slot dragElement)
		{
			// When a move, split or drag is already running, the event is only announced and
			// forwarded to the base.
			if (isMoving || isSpliting || isDragging)
			{
				// Notify everyone that we began moving / splitting an item
				MonoSingleton<GameEvents>.Instance.CallOnBeginDragOrMoveItem(dragElement);

				base.OnBeginMove(data, dragElement);
				return;
			}

			if (!dragElement.HasItem)
				return;
			

			// The transfer modifier sends the item straight to another container instead of
			// starting a move; adding transferAll uses the transfer-all variant. The item
			// inspector closes after either.
			if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.transferModifier)
			{
				if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarUI.transferAllModifier)
				{
					dragElement.Parent.TransferAllToAnotherContainer(dragElement);
				}
				else
				{
					dragElement.Parent.TransferToAnotherContainer(dragElement);
				}
				MonoSingleton<GUIController>.Instance.ItemInspector.CloseByLostSelection();
			}
			else
			{
				// Notify everyone that we began moving an item
				MonoSingleton<GameEvents>.Instance.CallOnBeginDragOrMoveItem(dragElement);

				base.OnBeginMove(data, dragElement);

				// Inserting drag and split functions in the pause menu selectable queue
				UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
			}
		}

		protected override void OnEndMove(Slot dragElement)
		{
			// Notify everyone that we're done moving an item
			MonoSingleton<GameEvents>.Instance.CallOnEndDragOrMoveItem(dragElement);

			base.OnEndMove(dragElement);

			// dragElement is where the move ends and lastDragElement is the source, whose item
			// stayed in place during the move. A target that refuses the item leaves both slots
			// unchanged.
			if (dragElement.AllowsItem(lastDragElement.CurrentItem))
			{
				if (!dragElement.HasItem)
				{
					if (dragElement.ItemHolder)
					{
						// Uses the same clamp as a drag: with a limit of 4 and 10 in the source, 4
						// move and 6 stay. A source that reaches 0 is emptied.
						if (dragElement.UseCustomStackLimit)
						{
							int stackAmound = Mathf.Clamp(
								lastDragElement.CurrentItem.CurrentInStack,
								0,
								dragElement.CustomStackLimit
							);

							var itemToSet = new SavableItem(
								lastDragElement.CurrentItem.ItemData,
								lastDragElement.CurrentItem.QuestItem,
								stackAmound,
								lastDragElement.CurrentItem.CurrentPropertyValues
							);

							dragElement.ItemHolder.SetItem(itemToSet);

							lastDragElement.CurrentItem.CurrentInStack -= stackAmound;

							if (lastDragElement.CurrentItem.CurrentInStack == 0)
							{
								lastDragElement.ItemHolder.SetItem(null);
							}
						}
						else
						{
							// Without a custom limit the whole item moves across and the source is
							// cleared.
							dragElement.ItemHolder.SetItem(lastDragElement.CurrentItem);
							lastDragElement.ItemHolder.SetItem(null);
						}
					}
					else
					{
						Debug.LogError("You tried to drop an item over a Slot which is not linked with any holder.", this);
					}
				}
				else
				{
					bool combineWindow;

					TryStackItemMove(dragElement, lastDragElement, out combineWindow);

					// With the combine window open, the return leaves isMoving set and skips the
					// refresh and the queue removal.
					if (combineWindow)
						return;
				}
			}

			isMoving = false;

			lastDragElement.Refresh();


			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(dragElement.Parent.SelectableQueueLevel);
		}

		// On Split
		protected override void OnBeginSplit(Slot dragElement)
		{
			// A split that is already running is forwarded to the base.
			if (isSpliting)
			{
				base.OnBeginSplit(dragElement);
				return;
			}

			if (!dragElement.HasItem)
				return;

			// Take the half
			splitValue = dragElement.CurrentItem.CurrentInStack / 2;

			// The remaining item is slightly bigger than the one held if it has an odd stack amound
			if (dragElement.CurrentItem.CurrentInStack % 2 != 0)
				splitValue++;

	

			// splitValue is half the stack rounded up: 7 gives 3, then 4; 6 gives 3.
			base.OnBeginSplit(dragElement);

			
			// Inserting drag and split functions in the pause menu selectable queue
			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
        }

		/// <summary>
		/// Overload that takes the split amount from the caller as splitValue, unchanged.
		/// </summary>
		protected override void OnBeginSplit(Slot dragElement, int value)
		{
			if (isSpliting)
			{
				base.OnBeginSplit(dragElement, value);
				return;
			}

			if (!dragElement.HasItem)
				return;

			splitValue = value;

			base.OnBeginSplit(dragElement, value);


			// Inserting drag and split functions in the pause menu selectable queue
			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, dragElement.Parent.SelectableQueueLevel);
        }

		protected override void OnEndSplit(Slot dragElement)
		{
			base.OnEndSplit(dragElement);

			if (dragElement.AllowsItem(lastDragElement.CurrentItem))
			{
				if (!dragElement.HasItem)
				{
					if (dragElement.ItemHolder)
					{
						// Only splitValue items go into an empty target, clamped by any custom
						// limit. Splitting 4 into a limit of 2 moves 2, the source loses 2, and a
						// source left at 0 is emptied.
						int stackAmound = dragElement.UseCustomStackLimit ?
							Mathf.Clamp(splitValue, 0, dragElement.CustomStackLimit) :
							splitValue;

						var itemToSet = new SavableItem(
							lastDragElement.CurrentItem.ItemData,
							lastDragElement.CurrentItem.QuestItem,
							stackAmound,
							lastDragElement.CurrentItem.CurrentPropertyValues
						);

						dragElement.ItemHolder.SetItem(itemToSet);

						lastDragElement.CurrentItem.CurrentInStack -= stackAmound;

						if (lastDragElement.CurrentItem.CurrentInStack == 0)
						{
							lastDragElement.ItemHolder.SetItem(null);
						}
					}
					else
					{
						Debug.LogError("You tried to drop an item over a Slot which is not linked with any holder.", this);
					}
				}
				else
				{
					bool combineWindow;

					TryStackItemSplit(dragElement, lastDragElement, out combineWindow);

					// With the combine window open, the return skips the refresh, the reset of
					// isSpliting and the queue removal.
					if (combineWindow)
						return;
				}
			}

			lastDragElement.Refresh();

			isSpliting = false;
			UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(dragElement.Parent.SelectableQueueLevel);
			
		}

		/// <summary>
		/// Chooses what a dragged item does on an occupied slot. The guard needs the same id, the
		/// same quest flag, a type with stack size above 1 and a target below its limit. Past the
		/// guard it stacks when all property values match, merges through autocombiner, opens the
		/// combine window when its condition holds, and otherwise swaps through OnItemNotStackable.
		/// </summary>
		protected void TryStackItem(Slot targetSlot, Slot initialSlot, out bool combineWindow)
		{
			combineWindow = false;

			SavableItem other = targetSlot.CurrentItem;

			int maxAllowedStack;

			// The limit is the slot's custom limit when one is set; otherwise it is the item
			// type's stack size.
			if (targetSlot.UseCustomStackLimit)
			{
				maxAllowedStack = targetSlot.CustomStackLimit;
			}
			else
			{
				maxAllowedStack = other.ItemData.StackSize;
			}

			if (other.Id == draggedItem.Id &&
				other.QuestItem == draggedItem.QuestItem &&
				other.ItemData.StackSize > 1 &&
				other.CurrentInStack < maxAllowedStack
			)
			{
				if (other.checkIfHaveSamePropertyValue(draggedItem)) // item types are the same && has all the same property values
				{
					OnItemsAreStackable(targetSlot, initialSlot);
					return;
				}
				// Try to combine items
				if (autocombiner.CanCombine(targetSlot.CurrentItem, draggedItem))
				{
					OnItemsStackableByAutocombiner(targetSlot, initialSlot);
					return;
				}
				// Call the window to select how much to combine or swap or just combine all

				if (MonoSingleton<GUIController>.Instance.ItemCombineWindow.CheckConditionToCombine(draggedItem, other))
				{
					// The selectable queue entry is removed here, because OnEndDrag returns before
					// its own removal when combineWindow is true.
					UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(targetSlot.Parent.SelectableQueueLevel);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.SetInfo(initialSlot, targetSlot, draggedItem.CurrentInStack);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.Open();

					combineWindow = true;
				}
				else
				{
					OnItemNotStackable(targetSlot, initialSlot);
				}
			}
			else
			{
				OnItemNotStackable(targetSlot, initialSlot);
			}
		}
        /// <summary>
        /// Move counterpart of TryStackItem. It compares against the item still in initialSlot, its
        /// guard leaves out the quest flag, and it swaps through OnItemNotStackableMove.
        /// </summary>
        protected void TryStackItemMove(Slot targetSlot, Slot initialSlot, out bool combineWindow)
		{
			combineWindow = false;

			SavableItem other = targetSlot.CurrentItem;

			int maxAllowedStack;

			if (targetSlot.UseCustomStackLimit)
			{
				maxAllowedStack = targetSlot.CustomStackLimit;
			}
			else
			{
				maxAllowedStack = other.ItemData.StackSize;
			}

			if (other.Id == initialSlot.CurrentItem.Id && other.ItemData.StackSize > 1 && other.CurrentInStack < maxAllowedStack)
			{
				// item types are the same && has all the same property values
				if (other.checkIfHaveSamePropertyValue(initialSlot.CurrentItem))
				{
					OnItemsAreStackableMove(targetSlot, initialSlot);
					return;
				}

				if (autocombiner.CanCombine(targetSlot.CurrentItem, draggedItem))
				{
					OnItemsStackableByAutocombiner(targetSlot, initialSlot);
					return;
				}
				
				// Call the window to select how much to combine or swap or just combine all
				if (MonoSingleton<GUIController>.Instance.ItemCombineWindow.CheckConditionToCombine(initialSlot.CurrentItem, other))
				{
					UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(targetSlot.Parent.SelectableQueueLevel);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.SetInfo(initialSlot, targetSlot, initialSlot.CurrentItem.CurrentInStack);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.Open();

					combineWindow = true;
				}
				else
				{
					OnItemNotStackableMove(targetSlot, initialSlot);
				}
			}
			else
			{
				OnItemNotStackableMove(targetSlot, initialSlot);
			}
		}
        /// <summary>
        /// Split counterpart that stacks only splitValue items and passes that amount to the
        /// combine window. When no branch applies, nothing changes and OnEndSplit just refreshes
        /// the source.
        /// </summary>
        protected void TryStackItemSplit(Slot targetSlot, Slot initialSlot, out bool combineWindow)
		{
			combineWindow = false;

			SavableItem other = targetSlot.CurrentItem;

			int maxAllowedStack;

			if (targetSlot.UseCustomStackLimit)
			{
				maxAllowedStack = targetSlot.CustomStackLimit;
			}
			else
			{
				maxAllowedStack = other.ItemData.StackSize;
			}

			if (other.Id == initialSlot.CurrentItem.Id && other.ItemData.StackSize > 1 && other.CurrentInStack < maxAllowedStack)
			{
				// item types are the same && has all the same property values

				if (other.checkIfHaveSamePropertyValue(initialSlot.CurrentItem))
				{
					OnItemsAreStackableHowManyMove(targetSlot, splitValue, initialSlot);
					return;
				}

				if (autocombiner.CanCombine(targetSlot.CurrentItem, draggedItem))
				{
					OnItemsStackableByAutocombiner(targetSlot, initialSlot);
					return;
				}

				// Call the window to select how much to combine or swap or just combine all
				if (MonoSingleton<GUIController>.Instance.ItemCombineWindow.CheckConditionToCombine(initialSlot.CurrentItem, other))
				{
					UltimateSurvivalMod.GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(targetSlot.Parent.SelectableQueueLevel);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.SetInfo(initialSlot, targetSlot, splitValue);
					MonoSingleton<GUIController>.Instance.ItemCombineWindow.Open();

					combineWindow = true;
				}
            }
		}

		// If the 2 items are the same we will try to stack them
		protected void OnItemsAreStackable(Slot slotUnderPointer, Slot initialSlot)
		{
			int remainingItemsAmound;

			int correctedItemsAmound;

			// The amount offered is clamped to the room left under a custom limit. With a limit of
			// 10, 7 in the target and 5 dragged, 3 are offered to the target's holder.
			if (slotUnderPointer.UseCustomStackLimit)
			{
				correctedItemsAmound = Mathf.Clamp(
				draggedItem.CurrentInStack,
				0,
				slotUnderPointer.CustomStackLimit - slotUnderPointer.CurrentItem.CurrentInStack
				);
			}
			else
			{
				correctedItemsAmound = draggedItem.CurrentInStack;
			}

			slotUnderPointer.ItemHolder.TryAddItem(
				draggedItem.ItemData,
				correctedItemsAmound,
				out remainingItemsAmound,
				draggedItem.QuestItem,
				draggedItem.CurrentPropertyValues
			);

			int toTake = draggedItem.CurrentInStack - remainingItemsAmound;

			if (toTake > 0)
			{
				if (initialSlot.HasItem)
				{
					initialSlot.CurrentItem.CurrentInStack += toTake;
				}
				else
				{
					initialSlot.ItemHolder.SetItem(new SavableItem(
						draggedItem.ItemData,
						draggedItem.QuestItem,
						toTake,
						draggedItem.CurrentPropertyValues
					));
				}		
			}

			EventSystem.current.SetSelectedGameObject(slotUnderPointer.gameObject);
		}

		/// <summary>
		/// Replaces the target's item with autocombiner's merge of it and draggedItem, then settles
		/// the remainder on the origin.
		/// </summary>
		private void OnItemsStackableByAutocombiner(Slot slotUnderPointer, Slot initialSlot)
		{
			SavableItem combined;
			int remainder;

			// The merged result replaces the target's item. Any remainder goes back to the origin:
			// onto the half a split drag left there, else as a new item that shares the dragged
			// item's properties; with no remainder an emptied origin stays empty.
			combined = autocombiner.Combine(slotUnderPointer.ItemHolder.CurrentItem, draggedItem,out remainder, true);

			slotUnderPointer.ItemHolder.SetItem(combined);

			if (initialSlot.HasItem)
			{
				initialSlot.CurrentItem.CurrentInStack += remainder;
			}
			else if(remainder > 0)
			{
				initialSlot.ItemHolder.SetItem( new SavableItem(
						draggedItem.ItemData,
						draggedItem.QuestItem,
						remainder,
						draggedItem.CurrentPropertyValues
                ));
			}
			else
			{
				initialSlot.ItemHolder.SetItem(null);
			}
		}

		/// <summary>
		/// Move counterpart that reads the source from lastDragElement and applies the same limit
		/// clamp. The source slot is emptied when toTake is not positive.
		/// </summary>
		public void OnItemsAreStackableMove(Slot slotUnderPointer, Slot initialSlot)
		{
			int remainingItemsAmound;

			int correctedItemsAmound;

			if (slotUnderPointer.UseCustomStackLimit)
			{
				correctedItemsAmound = Mathf.Clamp(
				lastDragElement.CurrentItem.CurrentInStack,
				0,
				slotUnderPointer.CustomStackLimit - slotUnderPointer.CurrentItem.CurrentInStack
				);
			}
			else
			{
				correctedItemsAmound = lastDragElement.CurrentItem.CurrentInStack;
			}

			slotUnderPointer.ItemHolder.TryAddItem(
				lastDragElement.CurrentItem.ItemData,
				correctedItemsAmound,
				out remainingItemsAmound,
				lastDragElement.CurrentItem.QuestItem,
				lastDragElement.CurrentItem.CurrentPropertyValues
			);

			int toTake = lastDragElement.CurrentItem.CurrentInStack - remainingItemsAmound;

			if (toTake > 0)
			{
				initialSlot.CurrentItem.CurrentInStack = toTake;
			}
			else
			{
				initialSlot.ItemHolder.SetItem(null);
			}
		}

		/// <summary>
		/// Like OnItemsAreStackableMove but offers only howMany, which TryStackItemSplit passes as
		/// splitValue.
		/// </summary>
		public void OnItemsAreStackableHowManyMove(Slot slotUnderPointer, int howMany, Slot initialSlot)
		{
			int remainingItemsAmound;

			int correctedItemsAmound;

			if (slotUnderPointer.UseCustomStackLimit)
			{
				correctedItemsAmound = Mathf.Clamp(
				howMany,
				0,
				slotUnderPointer.CustomStackLimit - slotUnderPointer.CurrentItem.CurrentInStack
				);
			}
			else
			{
				correctedItemsAmound = howMany;
			}

			slotUnderPointer.ItemHolder.TryAddItem(
				lastDragElement.CurrentItem.ItemData,
				correctedItemsAmound,
				out remainingItemsAmound,
				lastDragElement.CurrentItem.QuestItem,
				lastDragElement.CurrentItem.CurrentPropertyValues
			);

			int toTake = lastDragElement.CurrentItem.CurrentInStack - remainingItemsAmound;

			if (toTake > 0)
			{
				initialSlot.CurrentItem.CurrentInStack = toTake;
			}
			else
			{
				initialSlot.ItemHolder.SetItem(null);
			}
		}

		// ...if not then we swap them
		public void OnItemNotStackable(Slot slotUnderPointer, Slot initialSlot)
		{
			// The swap is refused and the item put back when the origin cannot hold the target's
			// item, still holds a split leftover, or when the target has a custom stack limit.
			if (!initialSlot.AllowsItem(slotUnderPointer.CurrentItem))
			{
				PutItemBack(initialSlot);
				return;
			}

			if (initialSlot.HasItem)
			{
				PutItemBack(initialSlot);
				return;
			}

			if (slotUnderPointer.UseCustomStackLimit)
			{
				PutItemBack(initialSlot);
				return;
			}

			// A kit on a broken helmet repairs the helmet instead of swapping.
			if (draggedItem.Name.Equals("HelmetRepairingKit") && slotUnderPointer.CurrentItem.Name.Equals("Broken Space Helmet"))
			{
				RepairHelmetAndPutKitBack(slotUnderPointer, initialSlot);
				return;
			}

			if(draggedItem.Name.Equals("HelmetRepairingKit")&& slotUnderPointer.CurrentItem.HasProperty("Can Repair") && slotUnderPointer.CurrentItem.HasProperty("Durability"))
			{
				// Only a worn item is repaired, by setting Durability back to its default. At full
				// durability the two items swap as usual.
				if(!Mathf.Approximately(slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Current, slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Default))
				{
					ItemProperty.Float f = slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float;
					f.Current = slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Default;

                    RepairAndPutKitBack(slotUnderPointer, initialSlot, f);

                    return;
                }
			}

			// Plain swap: the dragged item takes the target, and the target's item goes to the
			// emptied origin.
			SavableItem slotItem = slotUnderPointer.CurrentItem;
			slotUnderPointer.ItemHolder.SetItem(draggedItem);
			initialSlot.ItemHolder.SetItem(slotItem);

			EventSystem.current.SetSelectedGameObject(slotUnderPointer.gameObject);
			
		}
        /// <summary>
        /// Move counterpart: a refusal leaves both slots untouched, the kit repairs run with pad
        /// set, and the swap moves initialSlot's item.
        /// </summary>
        public void OnItemNotStackableMove(Slot slotUnderPointer, Slot initialSlot)
		{
			if (!initialSlot.AllowsItem(slotUnderPointer.CurrentItem))
			{
				return;
			}


			if (initialSlot.CurrentItem.Name.Equals("HelmetRepairingKit") && slotUnderPointer.CurrentItem.Name.Equals("Broken Space Helmet"))
			{
				RepairHelmetAndPutKitBack(slotUnderPointer, initialSlot, true);
				return;
			}

			if (initialSlot.CurrentItem.Name.Equals("HelmetRepairingKit") && slotUnderPointer.CurrentItem.HasProperty("Can Repair") && slotUnderPointer.CurrentItem.HasProperty("Durability"))
			{
				if (!Mathf.Approximately(slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Current, slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Default))
				{
					ItemProperty.Float f = slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float;
					f.Current = slotUnderPointer.CurrentItem.GetPropertyValue("Durability").Float.Default;

					RepairAndPutKitBack(slotUnderPointer, initialSlot, f, true);

					return;
				}
			}

			SavableItem slotItem = slotUnderPointer.CurrentItem;
            slotUnderPointer.ItemHolder.SetItem(initialSlot.CurrentItem);
			initialSlot.ItemHolder.SetItem(slotItem);
        }

		/// <summary>
		/// Repairs the helmet in underPointer through the main inventory and uses up one kit from
		/// initial. Without pad, the dragged kit is first set back into initial and the helmet slot
		/// is selected. With pad, the call comes from the move path, where the kit is still in
		/// initial.
		/// </summary>
		private void RepairHelmetAndPutKitBack(Slot underPointer, Slot initial, bool pad = false)
		{
            if (!pad)
            {
                underPointer.ItemHolder.SetItem(underPointer.CurrentItem);
                initial.ItemHolder.SetItem(draggedItem);

                EventSystem.current.SetSelectedGameObject(underPointer.gameObject);
            }
            else
            {
                underPointer.ItemHolder.SetItem(underPointer.CurrentItem);
                initial.ItemHolder.SetItem(initial.CurrentItem);
            }


            MonoSingleton<InventoryController>.Instance.mainInventory.RepairSpaceHelmet(underPointer);


            // A single kit left empties the slot; a larger stack loses one.
            if (initial.CurrentItem.CurrentInStack == 1)
            {
                initial.ItemHolder.SetItem(null);
                return;
            }

            initial.CurrentItem.CurrentInStack--;
		}



        /// <summary>
        /// Writes durability, already set to its default by the caller, into the item's Durability
        /// property, then uses up one kit from initial the same way as the helmet repair.
        /// </summary>
        private void RepairAndPutKitBack(Slot underPointer, Slot initial, ItemProperty.Float durability, bool pad = false)
        {
			if (!pad)
            {
                underPointer.ItemHolder.SetItem(underPointer.CurrentItem);
                initial.ItemHolder.SetItem(draggedItem);

                EventSystem.current.SetSelectedGameObject(underPointer.gameObject);
            }
			else
            {
                underPointer.ItemHolder.SetItem(underPointer.CurrentItem);
                initial.ItemHolder.SetItem(initial.CurrentItem);
            }

            underPointer.CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);

            if (initial.CurrentItem.CurrentInStack == 1)
            {
                initial.ItemHolder.SetItem(null);
                return;
            }

            initial.CurrentItem.CurrentInStack--;

        }

        /// <summary>
        /// Returns draggedItem to its origin, adding its count onto a split leftover there or
        /// setting it into an empty slot.
        /// </summary>
        protected override void PutItemBack(Slot initialSlot)
		{
			// Notify everyone that we're done dragging an item - whatever it's a success or not
			MonoSingleton<GameEvents>.Instance.CallOnEndDragOrMoveItem(initialSlot);

			if (initialSlot.HasItem)
			{
				initialSlot.CurrentItem.CurrentInStack += draggedItem.CurrentInStack;
			}
			else
			{
				initialSlot.ItemHolder.SetItem(draggedItem);
			}
		}
	}
}
