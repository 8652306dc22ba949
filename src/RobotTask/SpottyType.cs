/*
 * Connects a robot task panel to a Spotty robot's state machine. Init must run first: it registers
 * each task delegate in robotTasksOrder, flags whether the task needs a category selection, and
 * maps the task to the FSM states it drives. SetButtons then binds the panel buttons by position,
 * and InitItem binds item entries that call back through the On*Click methods. Each task method
 * ignores the call while the battery is dead; otherwise it stores any parameters on the target
 * state and switches the FSM to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSM.Spotty;
using TaskPanel;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CategoryItems = TaskPanel.CategoryItems;
using CategoryItemsWithChance = TaskPanel.CategoryItemsWithChance;

namespace RobotTask
{
	public class SpottyType : BaseRobotType
	{
		public delegate void RobotItemTaskDelegate(ItemData itemData);
		public delegate void RobotItemAmountTaskDelegate(ItemData  itemData, int amount);
		public delegate void RobotItemChanceTaskDelegate(ItemData  itemData, float chance, int amount);

		/// <summary>
		/// Maps each task delegate to the FSM states it drives. The first state supplies the button
		/// label, and every state in the list receives the task's button.
		/// </summary>
		protected Dictionary<Delegate, List<FSM.BaseState>>    tasksStatesReferences;
		private             SpottyAI                           spottyAI;
		/// <summary>
		/// Holds one label per task delegate. Init fills it and SetButtonName edits it; SetButtons
		/// returns its values as a list.
		/// </summary>
		private             Dictionary<Delegate, string>       buttonsNames;
		public              Dictionary<Delegate, string>       ButtonsNames => buttonsNames;
		
		public override void Init(int ID)
		{
			base.Init(ID);

			// cast the base type to robot-derived type, so we can access variables from it instead of having an exclusive variables here
			spottyAI = RobotAI as SpottyAI;

			tasksStatesReferences = new Dictionary<Delegate, List<FSM.BaseState>>();
			
			// manually add tasks here
			RobotTaskDelegate       stay                 = Stay;
			RobotTaskDelegate       follow               = FollowPlayer;
			RobotTaskDelegate       recharge             = Recharge;
			RobotItemAmountTaskDelegate bringItem            = BringItem;
			RobotItemChanceTaskDelegate mineItem             = Mine;
			RobotCategoryTaskDelegate   pickupItemsByCategory = Pickup;
			RobotTaskDelegate       goRover                 = GoInOutRover;
			RobotTaskDelegate       goMartianTruck          = GoInOutMarsTruck;
			
			// The bool marks tasks that open the category picker instead of running at once.
			// Positions here are button indices, so the order of these calls matters.
			robotTasksOrder.Add(stay,             false);
			robotTasksOrder.Add(follow,           false);
			robotTasksOrder.Add(recharge,         false);
			robotTasksOrder.Add(bringItem,          true);
			robotTasksOrder.Add(mineItem,           true);
			robotTasksOrder.Add(pickupItemsByCategory, true);
			robotTasksOrder.Add(goRover,          false);
			robotTasksOrder.Add(goMartianTruck,   false);
			
			// manually add task and related states here
			tasksStatesReferences.Add(stay,       new() { spottyAI.Stay });
			tasksStatesReferences.Add(follow,     new() { spottyAI.FollowPlayer });
			tasksStatesReferences.Add(recharge,   new() { spottyAI.Recharge });
			tasksStatesReferences.Add(bringItem,  new() { spottyAI.BringItem });
			tasksStatesReferences.Add(mineItem,   new() { spottyAI.Mine });
			tasksStatesReferences.Add(pickupItemsByCategory, new () { spottyAI.Pickup });
			// Rover and truck tasks list both the travelling state and the inside state, so
			// SetButtonName finds the task from either one and both states get the task button.
			tasksStatesReferences.Add(goRover,    new() { spottyAI.GoRover, spottyAI.InRover });
			tasksStatesReferences.Add(goMartianTruck, new() { spottyAI.GoMarsTruck, spottyAI.InMarsTruck });

			buttonsNames = new Dictionary<Delegate, string>();

			// Labels follow the order in which keys are enumerated. SetButtons pairs them with
			// robotTasksOrder by position, which holds only while both dictionaries list their
			// keys in the same order.
			foreach (var action in tasksStatesReferences.Keys)
			{
				buttonsNames.Add(action, (tasksStatesReferences[action][0] as SpottyState).TaskDisplayName);
			}
		}

		public override void SetButtons(out List<string> buttonsNames)
		{
			buttonsNames = this.buttonsNames.Values.ToList();
			
			// Counts categorized tasks only, so bringItem, mineItem and pickupItemsByCategory get
			// slots 0, 1 and 2 for SetCategories.
			int categorizedTaskIndex = 0;
			
			// set task button base references and texts
			for (int i = 0; i < robotTasksOrder.Count; i++)
			{
				var task = robotTasksOrder.ElementAt(i).Key;

				var button = robotTaskPanel.buttonsTexts[i].transform.parent.GetComponent<Button>();
				// Clears earlier listeners so that calling SetButtons again does not stack
				// duplicate handlers.
				button.onClick.RemoveAllListeners();

				foreach (var state in tasksStatesReferences[task])
				{
					(state as SpottyState).TaskButton = button;
				}

				// Copies the loop variable so each lambda keeps its own index rather than the
				// final value of i.
				var index = i;
				if (robotTasksOrder.ElementAt(i).Value == false)
				{
					button.onClick.AddListener(() => { OnButtonClick(index); });
					button.onClick.AddListener(() =>
					{
						robotTaskPanel.CategorySelection.gameObject.SetActive(false);
						robotTaskPanel.changeRobotImageAlphaToTransparent(false);
					});
				}
				else
				{
					var counter = categorizedTaskIndex++;
					// A categorized task loads the categories for its index and slot, then shows
					// the picker over a transparent robot image.
					button.onClick.AddListener(() =>
					{
						robotTaskPanel.CategorySelection.SetCategories(index,counter);
					});
					button.onClick.AddListener(() =>
					{
						robotTaskPanel.CategorySelection.gameObject.SetActive(true);
						robotTaskPanel.changeRobotImageAlphaToTransparent(true);
						robotTaskPanel.CategorySelection.MainButtonClick();
					});
				}
				// Every task button hides the item list, whichever branch above ran.
				button.onClick.AddListener(() =>
				{
					robotTaskPanel.CategoryItemsSelection.gameObject.SetActive(false);
				});
			}
		}

		public void SetButtonName(FSM.BaseState state, string text)
		{
			// Finds the first task whose state list contains this state. The new text appears once
			// SetButtons copies the names again.
			var taskDelegate = tasksStatesReferences.FirstOrDefault(x => x.Value.Contains(state)).Key;
			
			(spottyAI.RobotType as SpottyType).ButtonsNames[taskDelegate] = text;
		}

		public override void InitItem(GameObject newItem, ItemData itemData, int stateIndex, CategoryItems items,
			CategoriesHolder.HolderType holderType)
		{
			base.InitItem(newItem, itemData, stateIndex, items, holderType);
			
			newItem.name = itemData.Name;
			newItem.SetActive(true);
			newItem.transform.localEulerAngles = new Vector3(0, 0, 0);

			var itemDataUIReferences = newItem.GetComponent<ItemUIReferences>();
			itemDataUIReferences.Text.text = Language.Get(itemData.TranslationName);
			itemDataUIReferences.Icon.sprite = itemData.Icon;

			var button = newItem.GetComponent<Button>();
			// Every item click first triggers the amount panel's main button, before any handler
			// added below.
			button.onClick.AddListener(() =>
			{
				robotTaskPanel.CategoryItemsSelection.AmountUIReferences.MainButtonClick();
			});
			// This default action is kept only when the holder is neither INPUTFIELD nor CHANCE;
			// those branches remove it.
			UnityAction robotTaskDelegate = () => { OnItemButtonClick(stateIndex, itemData); };
			button.onClick.AddListener(robotTaskDelegate);


			if (holderType == CategoriesHolder.HolderType.INPUTFIELD)
			{
				var inputFieldUI = robotTaskPanel.CategoryItemsSelection.AmountUIReferences;
				button.onClick.RemoveListener(robotTaskDelegate);
				// The amount is read from the input field when the action button fires, not when
				// the item is clicked.
				robotTaskDelegate = () => { OnItemAmountButtonClick(stateIndex, itemData, inputFieldUI.InputFieldValue); };
			
				button.onClick.AddListener(() =>
				{
					inputFieldUI.Text.text = Language.Get(itemData.TranslationName);
				});
				button.onClick.AddListener(() =>
				{
					inputFieldUI.Icon.sprite = itemData.Icon;
				});
				button.onClick.AddListener(() =>
				{
					// Clearing and then adding, in this order, leaves the action button running
					// only the amount task of the item clicked last.
					inputFieldUI.ActionButton.onClick.RemoveAllListeners();
				});
				button.onClick.AddListener(() =>
				{
					inputFieldUI.ActionButton.onClick.AddListener(robotTaskDelegate);
				});
				button.onClick.AddListener(() =>
				{
					inputFieldUI.gameObject.SetActive(true);
				});
			}
			else if(holderType == CategoriesHolder.HolderType.CHANCE)
			{
				var chance = (items as CategoryItemsWithChance).GetItemChance(itemData.Id);
				var range = (items as CategoryItemsWithChance).GetItemAmountRange(itemData.Id);
				var max = range.y;
				var min = range.x;
				// Guards against an inverted range: (5, 3) becomes (3, 3).
				if(min > max)
					min = max;
				// Integer Random.Range excludes its upper bound, hence max + 1, so a range of (2,
				// 4) gives 2, 3 or 4. The roll happens once, here, so every click on this item
				// reuses the same amount.
				var amount = UnityEngine.Random.Range(min, max + 1);
				
				button.onClick.RemoveListener(robotTaskDelegate);
				robotTaskDelegate = () => OnItemChanceButtonClick(stateIndex, itemData, chance, amount);
				button.onClick.AddListener(() =>
				{
					robotTaskPanel.CategoryItemsSelection.gameObject.SetActive(false);
					robotTaskPanel.CategoryItemsSelection.TurnOffCategoriesItemPanel();
				});
				button.onClick.AddListener(robotTaskDelegate);
			}
			else
			{
				// Plain items keep the default OnItemButtonClick listener and only close the item
				// list.
				button.onClick.AddListener(() =>
				{
					robotTaskPanel.CategoryItemsSelection.gameObject.SetActive(false);
				});
			}
		}

		/// <summary>
		/// index is a position in robotTasksOrder, as set up by SetButtons and by the stateIndex
		/// passed to InitItem.
		/// </summary>
		public void OnButtonClick(int index)
		{
			(robotTasksOrder.ElementAt(index).Key as RobotTaskDelegate)();
		}

		/// <summary>
		/// Here ?. skips a task whose delegate is not a RobotItemTaskDelegate instead of invoking
		/// it.
		/// </summary>
		public void OnItemButtonClick(int index, ItemData itemData)
		{
			(robotTasksOrder.ElementAt(index).Key as RobotItemTaskDelegate)?.Invoke(itemData);
		}
		
		public void OnItemAmountButtonClick(int index, ItemData itemData, int amount)
		{
			(robotTasksOrder.ElementAt(index).Key as RobotItemAmountTaskDelegate)(itemData, amount);
		}
		
		public void OnItemChanceButtonClick(int index, ItemData itemData, float chance, int amount)
		{
			(robotTasksOrder.ElementAt(index).Key as RobotItemChanceTaskDelegate)(itemData, chance, amount);
		}

		/// <summary>
		/// Stay, FollowPlayer and Recharge only switch the FSM, keyed by the runtime type of the
		/// state object.
		/// </summary>
		public void Stay()
		{
			if (!spottyAI.IsBatteryDead)
				spottyAI.FSM.ChangeState(spottyAI.Stay.GetType());
		}
		
		public void FollowPlayer()
		{
			if (!spottyAI.IsBatteryDead)
				spottyAI.FSM.ChangeState(spottyAI.FollowPlayer.GetType());
		}
		
		public void Recharge()
		{
			if (!spottyAI.IsBatteryDead)
				spottyAI.FSM.ChangeState(spottyAI.Recharge.GetType());
		}
		
		public void GoInOutRover()
		{
			if (!spottyAI.IsBatteryDead)
			{
				// Works as a toggle. Outside the rover it heads there; if it is already in InRover
				// or GoRover flags it as inside, it leaves and follows the player.
				if (spottyAI.FSM.CurrentState != spottyAI.InRover && spottyAI.GoRover.IsInRover == false)
				{
					spottyAI.FSM.ChangeState(spottyAI.GoRover.GetType());
				}
				else
				{
					spottyAI.FSM.ChangeState(spottyAI.FollowPlayer.GetType());
				}
			}
		}
		
		public void GoInOutMarsTruck()
		{
			if (!spottyAI.IsBatteryDead)
			{
				// Uses the same toggle as the rover, also reading the IsInRover flag of the
				// truck's travel state.
				if (spottyAI.FSM.CurrentState != spottyAI.InMarsTruck && spottyAI.GoMarsTruck.IsInRover == false)
				{
					spottyAI.FSM.ChangeState(spottyAI.GoMarsTruck.GetType());
				}
				else
				{
					spottyAI.FSM.ChangeState(spottyAI.FollowPlayer.GetType());
				}
			}
		}
		
		public void Mine(ItemData itemData, float chance, int amount)
		{
			if (!spottyAI.IsBatteryDead)
			{
				// Parameters go onto the state before ChangeState, so the state already holds them
				// when the FSM switches to it.
				spottyAI.Mine.TargetItemData = itemData;
				spottyAI.Mine.MineRockChance = chance;
				spottyAI.Mine.RocksAmount = amount;
				spottyAI.FSM.ChangeState(spottyAI.Mine.GetType());
			}
		}

		public void Pickup(List<ItemData> itemsData)
		{
			if (!spottyAI.IsBatteryDead)
			{
				// Calls SetTarget on STC with null and clearUnreachableList set, before the pickup
				// state starts.
				spottyAI.STC.SetTarget(null, clearUnreachableList: true);
				spottyAI.Pickup.TargetItemsData = itemsData;
				spottyAI.FSM.ChangeState(spottyAI.Pickup.GetType());
			}
		}
		
		public void BringItem(ItemData itemData, int amount)
		{
			if (!spottyAI.IsBatteryDead)
			{
				// As in Mine, the target item and amount are stored before the state change.
				spottyAI.BringItem.TargetItemData = itemData;
				spottyAI.BringItem.TargetAmount = amount;
				spottyAI.FSM.ChangeState(spottyAI.BringItem.GetType());
			}
		}
	}
}
