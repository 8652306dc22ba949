/*
 * Implements a handheld plant crate tool that carries plants in a fixed array of slots and moves
 * them between the crate and greenhouse plant places. While the tool is active, FixedUpdate finds
 * the aimed PlaceForPlant and highlights it, and Update reads input to pick a plant up, plant it,
 * drop a withered one, or move the slot selection. The selection index, the slot array and the
 * equipped item are shared by all of these paths. Every change is written to the item's
 * "PlantsCrate" string property, which OnEnable reads back to rebuild the plant objects and
 * OnDisable writes before destroying them. Plant durability changes on each ten-minute game tick,
 * and on load it catches up with ticks that passed while the crate was stored.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using TMPro;
using UnityEngine;
using Evlemex.OccupyMars.UI.Notification;
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Globalization;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class PlantsCrate : FPTool
	{
		[HeaderAttribute("Crate Setup")] private PlaceForPlant currentPlantPlace;
		private PlaceForPlant lastPlantPlace;
		/// <summary>
		/// Slots are ordered row by row. The row and column counts below are only defaults and are
		/// replaced in OnEnable based on this array's length.
		/// </summary>
		[SerializeField] private CrateSlot[] mySlots;
		/// <summary>
		/// Index into mySlots of the selected slot. Every move hides the old slot's indicator
		/// before changing it and shows the new one afterwards, so only one indicator is lit.
		/// </summary>
		private int currentSlotIndex;
		private int slotInRow = 3;
		private int slotInColumn = 3;

		[HeaderAttribute("Canvas references")] public TextMeshProUGUI nameText;
		public TextMeshProUGUI durText;
		public TextMeshProUGUI grainText;
		public TextMeshProUGUI speedText;
		public TextMeshProUGUI seedText;

		private SavableItem crateItem;
		private bool moveClicked;
		/// <summary>
		/// These two fields throttle alerts. The same alert type is shown again only after 2
		/// seconds, while a different type is shown at once.
		/// </summary>
		private AlertType lastAlertType;
		private float lastAlertTime;

		protected override void Awake()
		{ 
			base.Awake();
			// Prepares every slot's indicator before any selection method calls SwitchVisibility
			// on it.
			foreach (var slot in mySlots)
				slot.plotIndicator.Init();
		}

		protected override void Start()
		{
			base.Start();
		}
		#region View
		public override void On_Draw(SavableItem correspondingItem)
		{
			base.On_Draw(correspondingItem);
		}

		#region PlantSelection
		/// <summary>
		/// At the right end of a row, or on the last slot, the selection stays where it is. In the
		/// 8-slot layout, index 7 (7 % 3 = 1) is not a row end, but it is the last slot, so it
		/// stays. The info panel is refreshed in both cases.
		/// </summary>
		private void rightPlotSelection()
		{
			if (currentSlotIndex % slotInRow == slotInRow - 1 || currentSlotIndex == mySlots.Length - 1)
			{
				SetPlantInfo();
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex++;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		private void leftPlotSelection()
		{
			if (currentSlotIndex % slotInRow == 0)
			{
				SetPlantInfo();
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex--;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		/// <summary>
		/// In the 8-slot 3x3 layout, the bottom row holds only indices 6 and 7. The middle branch
		/// maps them up so they line up: 7 goes to 7 - 2 = 5, and 6 (6 % 3 = 0) takes the plain
		/// step to 3.
		/// </summary>
		private void upPlotSelection()
		{
			if (currentSlotIndex < slotInRow) //horni rada
			{
				SetPlantInfo();
			}
			else if (currentSlotIndex >= slotInRow*(slotInColumn-1) && currentSlotIndex % slotInRow >= slotInRow / 2)
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex -= slotInRow - 1;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex -= slotInRow;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		/// <summary>
		/// Mirror of upPlotSelection for the short bottom row. From the row above it in the 8-slot
		/// layout, 3 goes to 6, 5 goes to 5 + 2 = 7, and the middle slot 4 stays because no slot
		/// lies below it.
		/// </summary>
		private void downPlotSelection()
		{
			if (currentSlotIndex >= slotInRow*(slotInColumn-1)) //je v poslednim rade
			{
				SetPlantInfo();
			} //je v predposlednim rade
			else if (currentSlotIndex >= slotInRow * (slotInColumn - 2))
			{
				if (currentSlotIndex % slotInRow == slotInRow / 2)//je uprostred
				{
					SetPlantInfo();
				}
				else if (currentSlotIndex % slotInRow > slotInRow / 2)
				{
					mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
					currentSlotIndex += slotInRow - 1;
					mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
					SetPlantInfo();
				}
				else
				{
					mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
					currentSlotIndex += slotInRow;
					mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
					SetPlantInfo();
				}
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex += slotInRow;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		/// <summary>
		/// Moves to the next slot in array order, ignoring rows, and stays on the last slot. Used
		/// after a plant is added so the selection moves past the filled slot.
		/// </summary>
		private void IncrementPlotSelection()
		{
			if (currentSlotIndex == mySlots.Length - 1)
			{
				SetPlantInfo();
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex++;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}
		/// <summary>
		/// Moves back one slot in array order and stays at 0. Used after a plant leaves the crate.
		/// </summary>
		private void DecrementPlotSelection()
		{
			if (currentSlotIndex == 0)
			{
				SetPlantInfo();
			}
			else
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex--;
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		#endregion

		#region SetPlantInfo
		private void resetPlantInfo()
		{
			nameText.text = Language.Get(KeyTranslation.EmptyKey);
			durText.text = "0 %";
			grainText.text = "0 %";
			speedText.text = "0 %";
			seedText.text = "0 %";
		}
		/// <summary>
		/// Fills the panel from the selected slot's plant. Each value is cut to a whole percent
		/// before formatting, so "F2" always prints ".00". For example, a durability of 37.5 out of
		/// a default of 50 gives (int)75.0 = 75, shown as "75.00 %".
		/// </summary>
		private void SetPlantInfo()
		{
			if (mySlots[currentSlotIndex].currentPlant == null)
			{
				resetPlantInfo();
			}
			else
			{
				ItemData it;
				// Looks up the item by the plant's species name only to get its translated display
				// name.
				InventoryController.Instance.Database.FindItemByName(mySlots[currentSlotIndex].currentPlant.speciesName, out it);
				nameText.text = Language.Get(it.TranslationName);
				int durabilityPercent = (int)(mySlots[currentSlotIndex].currentPlant.getDurability() / mySlots[currentSlotIndex].currentPlant.defaultDurability * 100);
				durText.text = durabilityPercent.ToString("F2") + " %";
				int grainBonusPercent = (int)(mySlots[currentSlotIndex].currentPlant.grainBonus * 100);
				grainText.text = grainBonusPercent.ToString("F2") + " %";
				int speedBonusPercent = (int)(mySlots[currentSlotIndex].currentPlant.speedBonus * 100);
				speedText.text = speedBonusPercent.ToString("F2") + " %";
				int seedsBonusPercent = (int)(mySlots[currentSlotIndex].currentPlant.seedsBonus * 100);
				seedText.text = seedsBonusPercent.ToString("F2") + " %";
			}
		}
		#endregion
		/// <summary>
		/// Editor context-menu helper that logs the crate's raw saved string.
		/// </summary>
		[ContextMenu("show")]
		public void show()
		{
			Debug.Log(crateItem.GetPropertyValue("PlantsCrate").String);
		}
		/// <summary>
		/// Tick handler for the ten-minute event. It adds DURABILITY_LOSS to each plant and clamps
		/// the result to between 0 and that plant's defaultDurability. The try block wraps each
		/// slot separately, so an exception on one slot is logged and the remaining slots are still
		/// updated.
		/// </summary>
		void updateDurability()
		{
			for (int i = 0; i < mySlots.Length; ++i)
			{
				try {
					CrateSlot slot = mySlots[i];
					Plant plant = slot.currentPlant;
					if (plant != null)
					{
						float defaultDurability = plant.defaultDurability;
						plant.setDurability(Mathf.Clamp(plant.getDurability() + Values.GreenHouseValue.DURABILITY_LOSS, 0f, defaultDurability));
					}
				}
				catch (Exception ex)
				{
					Debug.LogError("Exception caught: " + ex.Message);
					Debug.LogError("Stack Trace: " + ex.StackTrace);
				}
			}
		}
		/// <summary>
		/// Catch-up version used after loading. It applies howManyTimes ticks in one step and
		/// clamps once at the end.
		/// </summary>
		void updateDurability(int howManyTimes)
		{
			for (int i = 0; i < mySlots.Length; ++i)
			{
				if (mySlots[i].currentPlant != null)
				{
					Plant currentPlant = mySlots[i].currentPlant;
					currentPlant.setDurability(Mathf.Clamp(currentPlant.getDurability() + Values.GreenHouseValue.DURABILITY_LOSS * howManyTimes, 0f, currentPlant.defaultDurability));
				}
			}
		}
		#region ActionOnCallbacks
		//Executed when our FPView is enabled.
		protected override void OnEnable()
		{
			base.OnEnable();
			MainTimeControler.after10MinuteUpdateEvent += updateDurability;
			// The 8-slot crate uses a 3x3 grid whose last row is short. Any other length uses 5
			// per row and 4 rows. The navigation methods depend on these values.
			if (mySlots.Length == 8)
			{
				slotInRow = 3;
				slotInColumn = 3;
			}
			else
			{
				slotInRow = 5;
				slotInColumn = 4;
			}
			GameController.LocalPlayer.EquippedItem.AddChangeListener(HideTool);
			PlayerInputHandler.OnCancel += HideTool;
			// The equipped item must be stored before loadFromSavable runs, because the load reads
			// its "PlantsCrate" property.
			crateItem = GameController.LocalPlayer.EquippedItem.Get();
			loadFromSavable();
			if (PlayerAnimatorController.Instance) PlayerAnimatorController.Instance.SetForceIK(true);
			SetPlantInfo();
		}

		//Executed when our FPView is disabled.
		protected override void OnDisable()
		{
			base.OnDisable();
			MainTimeControler.after10MinuteUpdateEvent -= updateDurability;
			PlayerInputHandler.OnCancel -= HideTool;
			// The plants are saved first and then their objects are destroyed. The string is the
			// only state kept between uses, and the next OnEnable instantiates the plants again
			// from it.
			if (crateItem)
			{
				saveToSavableItem();
				for (int i = 0;i<mySlots.Length;++i)
				{
					if (mySlots[i].currentPlant != null)
					{
						Destroy(mySlots[i].currentPlant.gameObject);
						mySlots[i].currentPlant = null;
					}
				}
				if (PlayerAnimatorController.Instance) PlayerAnimatorController.Instance.SetForceIK(false);
				resetPlantInfo();
			}
		}

		//Enables the tool's model gameobject, if it has any.
		public override void SetVisibleToolModel(bool isVisible, SavableItem item = null)
		{
			base.SetVisibleToolModel(isVisible, null);
			// When the tool is shown with an item, the selection jumps to the first empty slot. If
			// the crate is full, FindFirstEmptySlot returns the current index and the selection
			// does not move.
			if (isVisible && item)
			{
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
				currentSlotIndex = FindFirstEmptySlot();
				mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
				SetPlantInfo();
			}
		}

		#endregion

		#endregion
		//Plants' logic
		#region Logic // Plants'management
		private void FixedUpdate() // next, last, highlight management
		{
			RaycastData r = Player.RaycastData.Get();
			if (r != null && r.GameObject)
			{
				currentPlantPlace = r.GameObject.GetComponent<PlaceForPlant>();
				if (currentPlantPlace == null)
				{
					Plant p = r.GameObject.GetComponent<Plant>();
					if (p)
						currentPlantPlace = p.parentPlace;
				} //not aiming at a plant
				if (currentPlantPlace == null)
				{
					if (lastPlantPlace != null)
					{
						lastPlantPlace.SwitchVisibility(false);
						lastPlantPlace = null;
					}
					return;
				} //aiming at plantplace

				// When the selected slot is empty, the highlight shows the container's stage. When
				// it holds a plant, the plant's own max stage is used only if the container
				// reports -1.
				if (mySlots[currentSlotIndex].currentPlant == null)
				{
					//ukazuje se máximální stav pro přidání
					currentPlantPlace.SwitchVisibility(true,
						currentPlantPlace.parentPlantsContainer.GetActualMaxStagePlant());
				}
				else
				{
					if (currentPlantPlace.parentPlantsContainer.GetActualMaxStagePlant() == -1)
					{
						///ukazuje se máximální stav daného plantu
						currentPlantPlace.SwitchVisibility(true,
							mySlots[currentSlotIndex].currentPlant.PlantMaxStage);
					}
					else
					{ 
						///ukazuje se máximální stav nějakého plantu v této plantPlaceGroup
						currentPlantPlace.SwitchVisibility(true,
							currentPlantPlace.parentPlantsContainer.GetActualMaxStagePlant());
					}
				}
				if (lastPlantPlace != null
				    && currentPlantPlace != lastPlantPlace) //last plantplace exists and is not the same as current
				{
					lastPlantPlace.SwitchVisibility(false);
				} //set last to current

				lastPlantPlace = currentPlantPlace;
			}
			else
			{
				currentPlantPlace = null;
				if (lastPlantPlace != null)
				{
					lastPlantPlace.SwitchVisibility(false);
					lastPlantPlace = null;
				}
			}
		} //mainly visual managment of highlights of plotindicator // logic && savable is in update
        #region TryPlacingPlant
		/// <summary>
		/// Checks, in order, that the container can sustain another plant, that its species is
		/// either empty or equal to the plant's "GHSpecies" property, that the plant's grow status
		/// is within the container's maxGrowStatus, and that the plant's durability is not zero. If
		/// all pass, the plant is seated when its max stage is below 4 or the place allows a fourth
		/// stage. Each failed check pushes its own throttled alert.
		/// </summary>
		void tryPlantPlant()
		{
			if  (currentPlantPlace.parentPlantsContainer.CanSustainPlant()) 
			{	//same name or empty
				if (currentPlantPlace.parentPlantsContainer.mySpecieName == "" || 
				    currentPlantPlace.parentPlantsContainer.mySpecieName == mySlots[currentSlotIndex].currentPlant.ItemToAdd.GetPropertyValue("GHSpecies").String)
				{
					if (mySlots[currentSlotIndex].currentPlant.growStatusFloatRange.Current <=
					    currentPlantPlace.parentPlantsContainer.maxGrowStatus)
					{
						//not withered
						if (mySlots[currentSlotIndex].currentPlant.getDurability() != 0)
						{
								if (mySlots[currentSlotIndex].currentPlant.PlantMaxStage < 4 ||
								    currentPlantPlace.CanHaveIVStage())
								{
									// Seating removes the plant from the slot, so the selection
									// steps back one slot and the new contents are saved at once.
									mySlots[currentSlotIndex].SeatPlant(currentPlantPlace);
									DecrementPlotSelection();
									saveToSavableItem();
								}
						}
						else //Rotten
						{
							if (lastAlertType != AlertType.Withered || lastAlertTime + 2f < Time.time)
							{
								lastAlertType = AlertType.Withered;
								lastAlertTime = Time.time;
								NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertWitheredToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16,
									InfoPanelManager.MType.Info);
								SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds,
									SoundManager.Instance.alertsClips[34]);
							}

							// A plant with zero durability cannot be planted, so it is dropped
							// into the world as a pickup, which also frees its slot.
							createAndDropPickup();
						}
					}
					else //toBig
					{
						if (lastAlertType != AlertType.TooBig || lastAlertTime + 2f < Time.time)
						{
							lastAlertType = AlertType.TooBig;
							lastAlertTime = Time.time;
							NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertTooBigToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16,
								InfoPanelManager.MType.Info);
						}
					}
				}
				else //different name
				{
					if (lastAlertType != AlertType.NotsameType || lastAlertTime + 2f < Time.time)
					{
						lastAlertType = AlertType.NotsameType;
						lastAlertTime = Time.time;
						NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotsameTypeToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16,
							InfoPanelManager.MType.Info);
					}
				}
            }
			else
			{
				if ((lastAlertType != AlertType.NotEnoughSoil || lastAlertTime + 2f < Time.time))
				{
					lastAlertType = AlertType.NotEnoughSoil;
					lastAlertTime = Time.time;
					NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertNotEnoughSoilToPlant), Values.NotificationValue.LOW_PRIORITY, true, default, 16,
						InfoPanelManager.MType.Info);
				}
			}
		}
        #endregion
		#region InputUpdate
		/// <summary>
		/// When interact is pressed while aiming at an occupied place, the plant is taken into the
		/// crate. When aiming at an empty place, the selected or the first stored plant is planted.
		/// When aiming at nothing, a withered selected plant is dropped. When interact is not
		/// pressed, the selection can move instead.
		/// </summary>
		public void Update()
		{
			if (GameControllerSecond.RewiredInput.inputVarDefault.interactDown)
			{
				if (currentPlantPlace != null)
				{
					if (currentPlantPlace.IsOccupyPlace())
					{
						// Only plants with a grow status of 100 or less can be taken. Larger
						// plants trigger the TooBig alert.
						if (currentPlantPlace.GetPlant().growStatusFloatRange.Current <= 100f)
						{
							if (mySlots[currentSlotIndex].currentPlant != null)
							{
								mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
								//hybrid takes first new one
								currentSlotIndex = FindFirstEmptySlot();
								mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
								if (mySlots[currentSlotIndex].currentPlant == null)
								{
									mySlots[currentSlotIndex].AddPlant(currentPlantPlace);
									IncrementPlotSelection();
									saveToSavableItem();
								}
							}
							else
							{
								mySlots[currentSlotIndex].AddPlant(currentPlantPlace);
								IncrementPlotSelection();
								saveToSavableItem();
							}
						}
						else if (lastAlertType != AlertType.TooBig || lastAlertTime + 2f < Time.time)
						{
							lastAlertType = AlertType.TooBig;
							lastAlertTime = Time.time;
							NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.GHAlertPlantIsTooBig), Values.NotificationValue.LOW_PRIORITY, true, default, 16,
								InfoPanelManager.MType.Info);
						}
					}
					else //add plant | plant plant
					{
						if (mySlots[currentSlotIndex].currentPlant != null)
						{
							tryPlantPlant();
						}
						else
						{
							mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(false);
							//find first non empty and switch to there
							currentSlotIndex = FindFirstFullSlot();
							mySlots[currentSlotIndex].plotIndicator.SwitchVisibility(true);
							if (mySlots[currentSlotIndex].currentPlant != null) //try place first full
								tryPlantPlant();
						}
					}
				}
				else
				{
					if (mySlots[currentSlotIndex].currentPlant != null &&
					    mySlots[currentSlotIndex].currentPlant.getDurability() == 0)
					{
						createAndDropPickup(); 
					}
				}
			}
			else //not pressed, selection moving
			{
				selectionMove();
			}
		}
		/// <summary>
		/// Edge-triggered input. moveClicked records whether either axis was nonzero on the
		/// previous frame, so holding a direction moves the selection only once. Both axes can
		/// still apply on the same first frame.
		/// </summary>
		void selectionMove() //control selecting places with keyboard
		{

			bool anyClicked = false;

			if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateHorizontal != 0)
			{
				anyClicked = true;
				if (!moveClicked)
				{
					if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateHorizontal > 0) //right
						rightPlotSelection();
					else
						leftPlotSelection();
				}
			}

			if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical != 0)
			{
				anyClicked = true;
				if (!moveClicked)
				{
					if (GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical > 0)
						upPlotSelection();
					else
						downPlotSelection();
				}
			}

			moveClicked = anyClicked;
		}
		#endregion
		/// <summary>
		/// Calls grow on every stored plant with that plant's own current grow status.
		/// </summary>
		void GrowPlantsInAllSlots()//managing all slots
		{
			foreach (var slot in mySlots)
			{
				Plant p = slot.currentPlant;
				if (p != null)
				{
					p.grow(p.growStatusFloatRange.Current);
				}
			}
		}
		/// <summary>
		/// Returns the lowest index with no plant. When every slot is full it falls back to
		/// currentSlotIndex, so callers must check the slot again before using it.
		/// </summary>
		int FindFirstEmptySlot()
		{
			for (int i = 0; i < mySlots.Length;++i)
			{ //find first slot without plant
				if (mySlots[i].currentPlant == null)
				{
					return i;
				}
			} //if no empty slot found return currentslot
			return currentSlotIndex;
		}
		/// <summary>
		/// Same fallback as FindFirstEmptySlot. When every slot is empty it returns
		/// currentSlotIndex, which may still be empty.
		/// </summary>
		int FindFirstFullSlot()
		{
			for (int i = 0; i < mySlots.Length; ++i)
			{ //find first slot with plant
				if (mySlots[i].currentPlant != null)
				{
					return i;
				}
			} //if no full slot found return currentslot
			return currentSlotIndex;
		}
		/// <summary>
		/// Registered for equipped-item changes and for cancel input. It only turns off the
		/// highlight on the place being aimed at.
		/// </summary>
		void HideTool()
		{
			if (currentPlantPlace != null)
			{
				currentPlantPlace.SwitchVisibility(false);
			}
		}
		//ik
		public override void On_IK_Enabled()
		{
			// Skips the base IK setup while this tool is not active.
			if (!isActiveAndEnabled)
				return;
			base.On_IK_Enabled();
		}

		/// <summary>
		/// The plant's properties are copied into its item before the item is dropped, so the
		/// pickup keeps the plant's current state. The slot is then cleared, the selection steps
		/// back, and the crate is saved.
		/// </summary>
		void createAndDropPickup()
		{
			mySlots[currentSlotIndex].currentPlant.SetPlantPropertiesToSavableItem();
			InventoryController.Instance.Try_DropItemGameObj(mySlots[currentSlotIndex].currentPlant.ItemToAdd);
			mySlots[currentSlotIndex].removePlant();
			DecrementPlotSelection();
			saveToSavableItem();
		}
		#region Savable
		public void loadFromSavable()
		{
			// Each plant is stored as 8 fields, followed by one final token from GHManager. Two
			// plants give 16 + 1 = 17 parts, and 17 / 8 = 2. An empty property splits into one
			// part, so 1 / 8 = 0 and nothing is loaded.
			string[] opData = crateItem.GetPropertyValue("PlantsCrate").String.Split(';');
			int plantCount = opData.Length / 8;
			if (plantCount > 0)
			{
				for (int i = 0; i < plantCount; ++i)
				{
					int index = i * 8;
					Plant plantGH =
						Instantiate(Resources.Load<GameObject>("Plants\\" + opData[index + 1]),
							Vector3.zero, Quaternion.identity, this.transform).GetComponent<Plant>();
					plantGH.SetPlantProperties(
						float.Parse(opData[index + 5].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture),
						float.Parse(opData[index + 4].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture),
						float.Parse(opData[index + 3].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
					plantGH.growStatusFloatRange.Current =
						float.Parse(opData[index + 2].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
					plantGH.setDurability(
						float.Parse(opData[index + 6].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
					plantGH.fruitCount = int.Parse(opData[index + 7]);
					// Field 0 is the slot index the plant was saved from, so each plant returns to
					// its original slot.
					mySlots[int.Parse(opData[index])].AddPlant(plantGH);
					plantGH.changeAnimState();
					// A plant that is fully grown gets its fruits switched back on.
					if (Mathf.Approximately(plantGH.growStatusFloatRange.Current, plantGH.growStatusFloatRange.Max))
					{
						plantGH.activateFruits(true);
					}
				}
				string data;
				// The final token is passed to GHManager, which returns how many ticks to apply.
				// Durability then catches up for the time the crate was not active.
				var howMuch = GHManager.howManyUpdates(opData[opData.Length - 1], out data);
				updateDurability(howMuch);
			}
		}

		/// <summary>
		/// Writes the full contents again on every change, so the string always reflects the slots.
		/// Empty slots are skipped, and each record keeps its slot index. The field layout must
		/// stay in step with the indices read in loadFromSavable.
		/// </summary>
		public void saveToSavableItem()
		{
			//"index;plantsName;growStage;grainBonus;speedBonus;seedsBonus;durability;fruitCount;"
			string opData = "";
			bool anyPlant = false;
			for (int i = 0; i < mySlots.Length; ++i)
			{
				if (mySlots[i].currentPlant != null)
				{
					anyPlant = true;
					opData += i.ToString() +
					          ';' +
					          mySlots[i].currentPlant.gameObject.name.Replace("(Clone)", "") +
					          ';' +
					          mySlots[i].currentPlant.growStatusFloatRange.Current.ToString() +
					          ';' +
					          mySlots[i].currentPlant.grainBonus.ToString() +
					          ';' +
					          mySlots[i].currentPlant.speedBonus.ToString() +
					          ';' +
					          mySlots[i].currentPlant.seedsBonus.ToString() +
					          ';' +
					          mySlots[i].currentPlant.getDurability().ToString() +
					          ';' +
					          mySlots[i].currentPlant.fruitCount.ToString() +
					          ';';
                }
			}
			// The GHManager token is added only when at least one plant is stored. An empty crate
			// saves an empty string, which loadFromSavable treats as holding no plants.
			if (anyPlant)
			{
				string howManyUpdates;
				GHManager.howManyUpdates("", out howManyUpdates);
				opData += howManyUpdates;
			}
			crateItem.GetPropertyValue("PlantsCrate").SetValue(ItemProperty.Type.String, opData);
		}
		#endregion
		#endregion
	}
}
