/*
 * Drives one row of the vehicles panel, either for a light vehicle reached through a reference
 * holder or for the rover. The update methods fill the name, icon, battery and oxygen text, then
 * clone upgrade and trailer slot templates into a shared parent and size it. Controller navigation
 * among the storage, focus, reset, up and down buttons is rewired whenever their visibility
 * changes. The row can move itself within the panel's ordered button list, open storage, reset its
 * vehicle or focus the map on it. Through the cancel-element interface it joins and leaves the
 * master change panel's selection queue.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using TMPro;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.Minimap;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityStandardAssets.Vehicles.Car;

namespace Evlemex.OccupyMars.UI
{
	public class VehiclesInfoButton : MonoBehaviour, IUICancelElement
	{
		#region public var

		/// <summary>
		/// Queue level this row pushes onto and pops from the master change panel's selectable
		/// queue.
		/// </summary>
		[SerializeField] 
		private int quequeLevel = 1;
		
		//Vehicles Panel enabled references
		private VehiclesPanel vehiclesPanel;
		public VehiclesPanel VehiclesPanel
		{
			get { return vehiclesPanel; }
			set { vehiclesPanel = value; }
		}
		
		/// <summary>
		/// Set for light-vehicle rows; when it is null and roverData is set, reset and map focus
		/// take the rover path.
		/// </summary>
		private LightVehicleReferencesHolder vehicleHolder;
		public LightVehicleReferencesHolder VehicleHolder
		{
			get { return vehicleHolder; }
			set { vehicleHolder = value; }
		}

		//upgrade variables
		public GameObject UpgradeSlotPrefab
		{
			get => upgradeSlotPrefab;
			set => upgradeSlotPrefab = value;
		}

		// storage references
		public VehiclesStorageManager StorageManager
		{
			set { storageManager = value; }
		}

		#endregion		

		#region inspector references

		[Header("Inside prefab data references")]
		[SerializeField]
		private Image vehicleImage;
		[SerializeField]
		private TextMeshProUGUI vehicleNameText;
		[SerializeField]
		private TextMeshProUGUI batteryLevelInfoText;
		[SerializeField]
		private TextMeshProUGUI oxygenLevelRoverInfoText;
		[SerializeField]
		private GameObject oxygenValuesInRoverHolder;

		[Header("Buttons references")]
		[SerializeField]
		private Button storageButton;        
		[SerializeField]
		private Button focusButton;
		[SerializeField]
		private Button resetButton;
		[SerializeField]
		private Button upButton;
		[SerializeField]
		private Button downButton;
		[SerializeField]
		private Button firstSelectedButton;
		
		[Header("Upgrade slot references")]
		[SerializeField]
		private GameObject additionalInfoParent;
		[SerializeField]
		private Transform upgradesParent;
		[SerializeField]
		private GameObject upgradeSlotPrefab;
		[SerializeField]
		private GameObject trailerlotPrefab;
		
		#endregion
		
		#region variables

		/// <summary>
		/// Assigned only by UpdateRoverInfoButtonData; the reset button's inside-area check runs
		/// only when it is non-null.
		/// </summary>
		private RoverData roverData;
		private VehicleUnitVitals vehicleVitals;
		private LightVehicleEnabler vehicleEnabler;
		//Rover references
		private UnitVitals roverVitals;
		private RoverEnabler roverEnabler;

		private VehiclesStorageManager storageManager;

		private KeyTranslation vehicleTypeKeyTranslation;

		public KeyTranslation VehicleTypeKeyTranslation
		{
			get { return vehicleTypeKeyTranslation; }
		}

		#endregion

		#region button methods

		/// <summary>
		/// Scans the holder's references, except the last, for the vitals and an enabler, caching
		/// them across calls. The rover enabler is tried only while no vehicle enabler has been
		/// found. The loop stops once vitals and either enabler are present. The battery line is
		/// then read from vehicleEnabler, so that component must have been found.
		/// </summary>
		public void UpdateVehiclesInfoButtonData()
		{
			for (int i = 0; i < vehicleHolder.internalVehicleReferences.Count - 1; i ++)
			{
				if (vehicleVitals == null)
				{
					vehicleHolder.internalVehicleReferences[i].TryGetComponent(out vehicleVitals);					
				}
				if (vehicleEnabler == null)
				{
					vehicleHolder.internalVehicleReferences[i].TryGetComponent(out vehicleEnabler);
				}
				if (vehicleEnabler == null && roverEnabler == null)
				{
					vehicleHolder.internalVehicleReferences[i].TryGetComponent(out roverEnabler);
				}

				if (vehicleVitals != null && (vehicleEnabler != null || roverEnabler != null))
				{
					break;
				}
			}

			vehicleTypeKeyTranslation = vehicleVitals.translateKey;
			vehicleNameText.text = Language.Get(vehicleTypeKeyTranslation);
			vehicleImage.sprite = vehicleVitals.tabletIcon;
			// The GameObject is renamed to the localized vehicle name.
			base.name = vehicleNameText.text;
			
			float actualBattery = 0f;
			float maxBattery = 0f;
			maxBattery = vehicleEnabler.batteryController.GetMaxStoreToShow();
			actualBattery = vehicleEnabler.batteryController.GetActualStoreToShow();
			// Example: an actual charge of 37.8 and a maximum of 100 show as 37/100, because the
			// actual value is floored before formatting while the maximum is only rounded by F0.
			actualBattery = Mathf.Floor(actualBattery);
			batteryLevelInfoText.text = actualBattery.ToString("F0") + "/" + maxBattery.ToString("F0");
			
			oxygenValuesInRoverHolder.SetActive(false);
			
			UpdateResetButton(vehicleEnabler);
		}

		public void UpdateRoverInfoButtonData(RoverData rover)
		{
			roverData = rover;
			roverVitals = roverData.GetComponent<UnitVitals>();
			// The rover enabler comes from the crane singleton, not from the rover data passed in.
			roverEnabler = CrainManipulation.Instance._roverEnabler;

			vehicleTypeKeyTranslation = roverVitals.translateKey;
			vehicleNameText.text = Language.Get(vehicleTypeKeyTranslation);
			vehicleImage.sprite = roverVitals.tabletIcon;
			base.name = vehicleNameText.text;


			float actualBattery = 0f;
			float maxBattery = 0f;
			maxBattery = roverEnabler.batteryController.GetMaxStoreToShow();
			actualBattery = roverEnabler.batteryController.GetActualStoreToShow();
			actualBattery = Mathf.Floor(actualBattery);
			batteryLevelInfoText.text = actualBattery.ToString("F0") + "/" + maxBattery.ToString("F0");
			
			oxygenValuesInRoverHolder.SetActive(true);

			float maxActualOxigen = 0f;
			float actualActualOxigen = 0f;
			maxActualOxigen = roverData.OxygenDevice.maxStoreValue;
			actualActualOxigen = roverData.OxygenDevice.lastStoredValue;
			// Same floor-then-F0 formatting as the battery, applied to the oxygen device's last
			// stored value.
			actualActualOxigen = Mathf.Floor(actualActualOxigen);
			oxygenLevelRoverInfoText.text = actualActualOxigen.ToString("F0") + "/" + maxActualOxigen.ToString("F0");
			
			UpdateStorageButton(true);
			UpdateResetButton(roverEnabler);
		}
		
		/// <summary>
		/// Chooses per vehicle type from the vitals' translation key: motocross gets no storage,
		/// quad gets upgrade slots and truck gets attached-vehicle slots. Any other key leaves the
		/// storage button as it was. After the templates are hidden, the info block is shown only
		/// if some slot clone under upgradesParent is active, so the motocross choice can still be
		/// reversed by leftover active children.
		/// </summary>
		public void UpdateVehiclesAdditionalData()
		{
			if (vehicleVitals.translateKey == KeyTranslation.Motocross)
			{
				UpdateStorageButton(false);			
				additionalInfoParent.SetActive(false);
			}
			else if (vehicleVitals.translateKey == KeyTranslation.Quad)
			{
				UpdateStorageButton(true);
				UpdateQuadUpgrades();
			}
			else if (vehicleVitals.translateKey == KeyTranslation.MarsTruck)
			{
				UpdateStorageButton(true);
				UpdateMarsTruckAttachedVehicles();
			}
			
			// Clones are activated one by one when made, so hiding the templates here affects only
			// the templates.
			UpgradeSlotPrefab.SetActive(false);
			trailerlotPrefab.SetActive(false);
			
			if ((from Transform child in upgradesParent
				    where child.gameObject.activeSelf select child).Any())
			{
				additionalInfoParent.SetActive(true);
			}
			else
			{
				additionalInfoParent.SetActive(false);
			}
			ResizeAdditionalInfoParent();
		}

		/// <summary>
		/// Sets the width of the info block's first child to the upgrades parent's width, capped at
		/// 155. For example, 210 becomes 155 and 120 stays 120. Rect is a struct copy, so changing
		/// rect.width has no effect until SetSizeWithCurrentAnchors applies it.
		/// </summary>
		public void ResizeAdditionalInfoParent()
		{
			//Slots are too large, so force update their parent width 
			upgradesParent.GetComponent<RectTransform>().ForceUpdateRectTransforms();
			LayoutRebuilder.MarkLayoutForRebuild(additionalInfoParent.GetComponent<RectTransform>());
			LayoutRebuilder.MarkLayoutForRebuild(upgradesParent.GetComponent<RectTransform>());
			Debug.Log(additionalInfoParent.transform.GetChild(0).name);
			Debug.Log(upgradesParent.GetComponent<RectTransform>().name);
			var rect = additionalInfoParent.transform.GetChild(0).GetComponent<RectTransform>().rect;
			rect.width = upgradesParent.GetComponent<RectTransform>().rect.width;
			if (rect.width > 155f)
			{
				rect.width = 155f;
			}
			additionalInfoParent.transform.GetChild(0).GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rect.width);
		}

		/// <summary>
		/// The reset button is shown when the reset component allows a reset and is not blocked.
		/// For a rover row it stays hidden while the controller's current inside area is this
		/// rover's area and the player is in it.
		/// </summary>
		private void UpdateResetButton(BaseVehicleEnabler vehicleEnabler)
		{
			bool isActive;
			if (vehicleEnabler.VehicleReset.CanResetVehicle && 
			    vehicleEnabler.VehicleReset.Blocked == false)
			{
				//comprobar si el rover se puede resetear por visión. (cuando un player entra a la entidad)
				if (roverData != null && GameControllerSecond.Instance.InsideAreaController.CurrentArea == roverData.GetComponent<RoverInsideArea>() &&
				    GameControllerSecond.Instance.InsideAreaController.PlayerInArea())
				{
					isActive = false;
				}
				else
				{
					isActive = true;
				}
			}
			else
			{
				isActive = false;
			}
			resetButton.gameObject.SetActive(isActive);
			RefreshResetButtonNavigation(isActive);

		}

		/// <summary>
		/// With reset visible, the right chain runs focus, then reset, then up, or down when up is
		/// hidden, and both arrows point left back to reset. Without reset, focus links straight to
		/// up or down and both arrows point left to focus.
		/// </summary>
		private void RefreshResetButtonNavigation(bool isActive)
		{
			if (isActive)
			{
				focusButton.SetNavigationRight(resetButton);
				if (upButton.gameObject.activeSelf)
				{
					resetButton.SetNavigationRight(upButton);
				}
				else
				{
					resetButton.SetNavigationRight(downButton);
				}
				upButton.SetNavigationLeft(resetButton);
				downButton.SetNavigationLeft(resetButton);
			}
			else
			{
				if (upButton.gameObject.activeSelf)
				{
					focusButton.SetNavigationRight(upButton);
				}
				else
				{
					focusButton.SetNavigationRight(downButton);
				}
				upButton.SetNavigationLeft(focusButton);
				downButton.SetNavigationLeft(focusButton);
			}
		}
		
		/// <summary>
		/// Clearing focus's left link when storage is hidden keeps navigation from landing on an
		/// inactive button.
		/// </summary>
		public void UpdateStorageButton(bool isActive)
		{
			storageButton.gameObject.SetActive(isActive);
			if (isActive)
			{
				storageButton.SetNavigationRight(focusButton);
				focusButton.SetNavigationLeft(storageButton);
			}
			else
			{
				focusButton.SetNavigationLeft(null);
			}
		}
		
		
		public void GetCointainerDataRover()
		{
			storageManager.GetSingleContainerStorageData(roverData.GetComponent<ContainerData>());
			// The grid constraint count is fixed at 8 for the rover container and at 5 for the
			// truck and quad.
			storageManager.InfoPanelAttacher.GridLayoutGroup.constraintCount = 8;
		}

		public void GetCointainerDataTruck()
		{
			if (GetTruckData() == null)
			{
				return;
			}
			storageManager.GetSingleContainerStorageData(GetTruckData().ContainerData);
			storageManager.InfoPanelAttacher.GridLayoutGroup.constraintCount = 5;
		}
		
		public void GetCointainerDataQuad()
		{
			if (GetQuadData() == null)
			{
				return;
			}
			storageManager.GetQuadStorageData(GetQuadData().ContainerDatasList, GetQuadData().CrateUIObjectsAddedPublic);
			storageManager.InfoPanelAttacher.GridLayoutGroup.constraintCount = 5;
		}

		/// <summary>
		/// The loop breaks after its first pass, so only reference 0 is tried, and only when the
		/// list holds at least two entries; otherwise the result is null.
		/// </summary>
		public QuadData GetQuadData()
		{
			QuadData returnedQuadData = null;
			for (int i = 0; i < vehicleHolder.internalVehicleReferences.Count - 1; i++)
			{
				vehicleHolder.internalVehicleReferences[i].TryGetComponent(out returnedQuadData);
				break;
			}
			return returnedQuadData;
		}
		
		public MarsTruckData GetTruckData()
		{
			MarsTruckData returnedTruckData = null;
			for (int i = 0; i < vehicleHolder.internalVehicleReferences.Count - 1; i++)
			{
				vehicleHolder.internalVehicleReferences[i].TryGetComponent(out returnedTruckData);
				break;
			}
			return returnedTruckData;
		}
		
		/// <summary>
		/// True if any flag in the quad's crate list is set; false when the quad data or its list
		/// is null.
		/// </summary>
		public bool CheckIfCratesAreAboard()
		{
			if (GetQuadData() == null || GetQuadData().CrateUIObjectsAddedPublic == null)
			{
				return false;
			}
			foreach (var bool_loaded in GetQuadData().CrateUIObjectsAddedPublic)
			{
				if (bool_loaded == true)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Each attached vehicle gets a cloned slot with its localized name and icon, and the title
		/// gains a suffix. For example, an attached quad turns "Mars Truck" into "Mars Truck [
		/// +Quad ]".
		/// </summary>
		public void UpdateMarsTruckAttachedVehicles()
		{
			if (!vehicleHolder.GetComponent<LightVehicleAttachmentHolder>().HasAttachedVehicle())
			{
				return;
			}
			
			foreach (var attachedVehicle in vehicleHolder.GetComponent<LightVehicleAttachmentHolder>().AttachedVehiclesReferenesHolders)
			{
				var instantiatedVehiclePrefab = Instantiate(upgradeSlotPrefab, upgradesParent);
				instantiatedVehiclePrefab.gameObject.SetActive(true);
				instantiatedVehiclePrefab.GetComponent<VehiclesUpgradeSlot>().UpgradeInfoText.text
					= Language.Get(attachedVehicle.GetComponent<VehicleUnitVitals>().translateKey);
				vehicleNameText.text = vehicleNameText.text + " [ +" + Language.Get(attachedVehicle.GetComponent<VehicleUnitVitals>().translateKey) + " ]";
				instantiatedVehiclePrefab.GetComponent<VehiclesUpgradeSlot>().UpgradeIcon.sprite =
					attachedVehicle.GetComponent<VehicleUnitVitals>().tabletIcon;
			}
		}

		/// <summary>
		/// An installed jet adds a slot and a title suffix. Storage visibility is then decided by
		/// whether any crate is aboard, overriding the caller's earlier UpdateStorageButton(true)
		/// while keeping the navigation that call set.
		/// </summary>
		public void UpdateQuadUpgrades()
		{
			if (vehicleEnabler.GetComponent<QuadEnabler>().jetController.isJetInstalled)
			{
				var instantiatedVehiclePrefab = Instantiate(upgradeSlotPrefab, upgradesParent);
				instantiatedVehiclePrefab.gameObject.SetActive(true);
				instantiatedVehiclePrefab.GetComponent<VehiclesUpgradeSlot>().UpdateUpgradeSlot(VehiclesPanel.QuadJetSprite);
				vehicleNameText.text = vehicleNameText.text + " [ +" + Language.Get(KeyTranslation.JetEngineQuad) + " ]";
			}

			if (CheckIfCratesAreAboard())
			{
				storageButton.gameObject.SetActive(true);
			}
			else
			{
				storageButton.gameObject.SetActive(false);
			}
		}

		public void CheckForRoverUpgrades()
		{
			// A non-zero connection value has its ToString text appended to the title in the same
			// bracket form.
			if (roverEnabler.CurrentTrailer.WhatIsConnected != 0)
			{
				string str = roverEnabler.CurrentTrailer.WhatIsConnected.ToString();
				vehicleNameText.text = vehicleNameText.text + " [ +" + str + " ]";
			}

			UpdateRoverBaterriesInside();
			UpdateRoverAllTrailers();
		}

		/// <summary>
		/// Empty battery slots record -1 for both values and get no UI slot. Filled ones show
		/// current over default durability, for example 45.5/100. The arrays are local and are used
		/// only to build that text.
		/// </summary>
		public void UpdateRoverBaterriesInside()
		{
			DragBuilderPart[] arrBat = roverEnabler.batteryController.BatteriesInside;
			float[] actualDur = new float[arrBat.Length];
			float[] maxDur = new float[arrBat.Length];

			for (int i = 0; i < arrBat.Length; i++)
			{
				if (arrBat[i] == null)
				{
					actualDur[i] = -1f;
					maxDur[i] = -1f;
				}
				else
				{
					ItemProperty.Float durability = arrBat[i].ItemToAdd.GetPropertyValue("Durability").Float;
					actualDur[i] = durability.Current;
					maxDur[i] = durability.Default;
					
					var instantiatedBatteryPrefab = Instantiate(upgradeSlotPrefab, upgradesParent);
					instantiatedBatteryPrefab.gameObject.SetActive(true);
					instantiatedBatteryPrefab.GetComponent<VehiclesUpgradeSlot>().UpgradeInfoText.text
						= actualDur[i].ToString() + "/" + maxDur[i].ToString();
					
					instantiatedBatteryPrefab.GetComponent<VehiclesUpgradeSlot>().UpgradeIcon.sprite = VehiclesPanel.RoverBatterySprite;
				}
			}
		}

		/// <summary>
		/// One slot is cloned per entry in the static SemiTrailerData.trailersList, not only per
		/// trailer on this rover. Afterwards the info block's visibility and width are decided as
		/// in UpdateVehiclesAdditionalData.
		/// </summary>
		public void UpdateRoverAllTrailers()
		{
			foreach (SemiTrailerData t in SemiTrailerData.trailersList)
			{
				var instantiatedTrailerlotPrefab = Instantiate(trailerlotPrefab, upgradesParent);
				instantiatedTrailerlotPrefab.gameObject.SetActive(true);
				instantiatedTrailerlotPrefab.GetComponent<VehiclesTrailerSlot>().UpdateTrailerSlot(t);
			}
			
			trailerlotPrefab.SetActive(false);
			
			if ((from Transform child in upgradesParent
				    where child.gameObject.activeSelf select child).Any())
			{
				additionalInfoParent.SetActive(true);
			}
			else
			{
				additionalInfoParent.SetActive(false);
			}
			ResizeAdditionalInfoParent();
		}

		/// <summary>
		/// Shows both arrows, then hides up on the first row and down on the last row. It moves the
		/// selection to a visible button and points firstSelectedButton right at a visible arrow.
		/// The first and last cases return early, so only middle rows reach the reset-navigation
		/// refresh at the end.
		/// </summary>
		public void UpdateHierarchyButtonsVisibility()
		{
			upButton.gameObject.SetActive(true);
			downButton.gameObject.SetActive(true);
			
			if (vehiclesPanel.VehiclesButtons[0] == this)
			{
				upButton.gameObject.SetActive(false);
				if (vehiclesPanel.VehiclesButtons.Count == 1)
				{
					downButton.gameObject.SetActive(false);
					vehiclesPanel.ChangePanel.setSelected
						(vehiclesPanel.VehiclesButtons[0].firstSelectedButton.gameObject);
					firstSelectedButton.SetNavigationRight (null);
					return;
				}
				else
				{
					// Here this row is at index 0, so the lookup selects this row's own down
					// button.
					var index = vehiclesPanel.VehiclesButtons.IndexOf(this);
					vehiclesPanel.ChangePanel.setSelected
						(vehiclesPanel.VehiclesButtons[index].downButton.gameObject);
					firstSelectedButton.SetNavigationRight (downButton);
					return;
				}
			}
			else if (vehiclesPanel.VehiclesButtons[vehiclesPanel.VehiclesButtons.Count - 1] == this)
			{
				downButton.gameObject.SetActive(false);
				var index = vehiclesPanel.VehiclesButtons.IndexOf(this);
				vehiclesPanel.ChangePanel.setSelected
					(vehiclesPanel.VehiclesButtons[index].upButton.gameObject);
				firstSelectedButton.SetNavigationRight (upButton);
				return;
			}
			else
			{
				firstSelectedButton.SetNavigationRight (upButton);
			}
			
			RefreshResetButtonNavigation(resetButton.gameObject.activeSelf);
		}

		/// <summary>
		/// Registers this row at its queue level only if it is not already queued, then selects its
		/// first button.
		/// </summary>
		public void OnButtonClicked()
		{
			GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, quequeLevel);
			GameControllerSecond.MasterChangePanel.setSelected(GetFirstSelected());
		}

		/// <summary>
		/// Example: at index 3, the row takes sibling index 2 and Reverse(2, 2) swaps list entries
		/// 2 and 3. This requires sibling order under the parent to match list order. Clamp keeps
		/// index 0 at 0.
		/// </summary>
		public void SetButtonHigherInHierarchy()
		{
			storageManager.InfoPanelAttacher.TurnOffInfo();
			var initialIndex = vehiclesPanel.VehiclesButtons.IndexOf(this);
			var finalIndex = Mathf.Clamp(initialIndex - 1, 0, VehiclesPanel.VehiclesButtons.Count - 1);
			transform.SetSiblingIndex(finalIndex);
			vehiclesPanel.VehiclesButtons.Reverse(finalIndex, 2);
			
			vehiclesPanel.UpdateHierarchyButtonsVisibilityForOnlyChangedButtons(initialIndex, finalIndex);
			vehiclesPanel.UpdateVehiclesInfoButtonsNavigation();
		}
		
		/// <summary>
		/// Example: at index 3, the row takes sibling index 4 and Reverse(3, 2) swaps entries 3 and
		/// 4, keeping the list in step with the transform order.
		/// </summary>
		public void SetButtonLowerInHierarchy()
		{
			storageManager.InfoPanelAttacher.TurnOffInfo();
			var initialIndex = vehiclesPanel.VehiclesButtons.IndexOf(this);
			var finalIndex = Mathf.Clamp(initialIndex + 1, 0, vehiclesPanel.VehiclesButtons.Count - 1);
			transform.SetSiblingIndex(finalIndex);
			vehiclesPanel.VehiclesButtons.Reverse(initialIndex, 2);

			vehiclesPanel.UpdateHierarchyButtonsVisibilityForOnlyChangedButtons(initialIndex, finalIndex);
			vehiclesPanel.UpdateVehiclesInfoButtonsNavigation();
		}

		public void VehicleOpenStorage()
		{
			storageManager.OpenVehicleStorage(this);
		}

		/// <summary>
		/// The light-vehicle path resets with whatever position is found, while the rover path
		/// skips the reset when the position is negative.
		/// </summary>
		public void VehicleReset()
		{
			if (vehicleHolder != null)
			{
				var vehPosition = vehicleEnabler.VehicleReset.FindPositionVehicle();
				vehicleEnabler.VehicleReset.ResetTrailer(vehPosition);
			}
			else if(roverData != null)
			{
				var roverpos = roverEnabler.VehicleReset.FindPositionVehicle();
				if (roverpos >= 0)
				{
					roverEnabler.VehicleReset.ResetTrailer(roverpos);
				}
			}
		}

		/// <summary>
		/// Pops this row's queue level and records this row as the last selection before switching
		/// the Pipboy to its Map group. The camera target is the quad status transform or the rover
		/// status transform, and null when neither holder nor rover data is set.
		/// </summary>
		public void FocusMapOnVehicle()
		{
			GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(quequeLevel);
			GameControllerSecond.MasterChangePanel.SetLastSelected(gameObject);

			//go to Map page of Pipboy
			PlayerTouchscreen.Instance.PipboyChangePanelGroup.EnableGroup("Map");
			GameControllerSecond.MasterChangePanel.GetComponent<BasePanel>().IsFromVehiclePanel = true;
			Transform quadOrTruckTransform = null;
			if (vehicleHolder != null)
			{
				quadOrTruckTransform = vehicleEnabler.quadStatus.GetComponent<Transform>();
			}
			else if(roverData != null)
			{
				quadOrTruckTransform = roverEnabler.roverStatus.GetComponent<Transform>();
			}
			GameControllerSecond.Instance.PipboyGUI.BasePanel.BaseMap.FocusCameraOnTarget(quadOrTruckTransform);
		}

		#endregion

		#region IUICancelElement methods

		/// <summary>
		/// Handles cancel by popping its queue level and restoring the last selection. It keeps
		/// itself registered through removeElement false and returns true.
		/// </summary>
		public bool OnCancel(out bool removeElement)
		{
			removeElement = false;
			GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(quequeLevel);
			GameControllerSecond.MasterChangePanel.SelectLastSelected();
			return true;
		}

		public void OnCancelForce()
		{
		}

		/// <summary>
		/// Both scroll handlers always return false; this row does nothing with scroll input.
		/// </summary>
		public bool OnScrollVertical(float value)
		{
			return false;
		}

		public bool OnScrollHorizontal(float value)
		{
			return false;
		}

		public GameObject GetFirstSelected()
		{
			return firstSelectedButton.gameObject;
		}

		#endregion
	}
}
