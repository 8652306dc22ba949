/*
 * Status panel for a HubBuilding. Actions on the selected segment are applied to the container in
 * hubBuilding.incubatorsAndShelfs at activeSegmentIndex, and power and water text is drawn per
 * filled slot. HubBuilding sets hubBuilding during its Setup and calls EnableSegment and
 * DisableSegment as containers are built or removed, so segment index and slot index are the same
 * number.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UltimateSurvival.Building;
using Rewired;
using UltimateSurvival.Management;
using UltimateSurvival.GUISystem;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class HubBuildingPanel : StatusPanel
	{
		public enum SegmentTypes
		{
			Incubator,
			Hydroponic
		}

		public HubBuilding hubBuilding;

		/// <summary>
		/// The base field is filled from hubBuilding on first request and reused afterwards.
		/// </summary>
		public override IBuildingWithPlants GetBuildingWithPlants()
		{
			if (buildingWithPlants == null)
			{
				buildingWithPlants = hubBuilding;
			}

			return buildingWithPlants;
		}

		public override void modifyToTargetValue(string value)
		{
			// Input that is empty or only a point or minus sign leaves the target alone and
			// redraws the segment's current text.
			if (value == "" || value == "." || value == "-")
			{
				UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex],
					selectedParam);
				return;
			}

			// A comma or a point is read as the decimal separator, and other non-numeric text
			// redraws the segment's text. The value is rounded to two decimals, e.g. 12.346
			// becomes 12.35, then clamped to 0 to 1000.
			float parsed;
			if (!float.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
			{
				UpdateTextByContainer(activeSegmentIndex, hubBuilding.incubatorsAndShelfs[activeSegmentIndex],
					selectedParam);
				return;
			}

			float parseValue = Mathf.Round(parsed * 100.0f) /
			                   100.0f;
			if (parseValue < 0.0f)
			{
				parseValue = 0.0f;
			}

			if (selectedParam == SelectedParam.Water && parseValue > 1000.0f)
				parseValue = 1000.0f;
			else if (selectedParam == SelectedParam.Power &&
			         parseValue > 1000.0f)
				parseValue = 1000.0f;
			else if (selectedParam == SelectedParam.Nitrogen &&
			         parseValue > 1000.0f)
				parseValue = 1000.0f;

			// The cleaned value becomes the target of the container in the active segment.
			modifyTargetValue(parseValue, hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
		}

		public override void modifyToNeedValue()
		{
			modifyToNeedValue(hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
		}

		public override void modifyTargetValue(float value)
		{
			modifyTargetValue(value, hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
		}

		public override void modifyPlusMinus(float value)
		{
			modifyPlusMinus(value, hubBuilding.incubatorsAndShelfs[activeSegmentIndex]);
		}

		/// <summary>
		/// Redraws one parameter for every filled slot; empty slots keep whatever their segment
		/// shows.
		/// </summary>
		public void UpdateContainerTextByParameter(SelectedParam selectedParam)
		{
			for (int i = 0; i < hubBuilding.incubatorsAndShelfs.Length; i++)
			{
				if (hubBuilding.incubatorsAndShelfs[i] != null)
				{
					UpdateTextByContainer(i, hubBuilding.incubatorsAndShelfs[i], selectedParam);
				}
			}
		}

		public void EnableSegment(int index, SegmentTypes type)
		{
			// Showing a built container hides the container object and turns on exactly one of the
			// ShelfImg and IncubatorImg pictures; DisableSegment reverses this and turns both
			// pictures off.
			plantsContainerUiSegment[index].SetActiveContainerGameobject(false);
			switch (type)
			{
				case SegmentTypes.Incubator:
					plantsContainerUiSegment[index].SetActiveGameObjectInParent("ShelfImg", false);
					plantsContainerUiSegment[index].SetActiveGameObjectInParent("IncubatorImg", true);
					break;

				case SegmentTypes.Hydroponic:
					plantsContainerUiSegment[index].SetActiveGameObjectInParent("ShelfImg", true);
					plantsContainerUiSegment[index].SetActiveGameObjectInParent("IncubatorImg", false);
					break;
			}
		}

		public void DisableSegment(int index)
		{
			plantsContainerUiSegment[index].SetActiveContainerGameobject(true);
			plantsContainerUiSegment[index].SetActiveGameObjectInParent("ShelfImg", false);
			plantsContainerUiSegment[index].SetActiveGameObjectInParent("IncubatorImg", false);
		}

		public override void updateAllPanel()
		{
			// Only power and water balance text is refreshed here, plus the temperature.
			SetBalanceAmountText(SelectedParam.Power);
			SetBalanceAmountText(SelectedParam.Water);
			onChangeTemperatur();
		}

		public override void onScreenLook()
		{
			UpdateContainerTextByParameter(SelectedParam.Power);
			UpdateContainerTextByParameter(SelectedParam.Water);
		}

		public override void UpdateTextByContainerId(int index, BasePlantsContainer container)
		{
			UpdateTextByContainer(index, container, SelectedParam.Water);
			UpdateTextByContainer(index, container, SelectedParam.Power);
		}

		public override void SetToZeroTextByContainerId(int index, BasePlantsContainer container)
		{
			SetToZeroTextByContainer(index, container, SelectedParam.Water);
			SetToZeroTextByContainer(index, container, SelectedParam.Power);
		}

		public override bool chceckIsExist(int index)
		{
			// False for an index past the end of the slot array or for an empty slot.
			if (index >= hubBuilding.incubatorsAndShelfs.Length || hubBuilding.incubatorsAndShelfs[index] == null)
			{
				return false;
			}

			return true;
		}

		public virtual void AddToPowerSectionTargetValuePower(float value, BasePlantsContainer container)
		{
			// Recomputes the container's power share as a sixth of its power and reports value to
			// the building's power device as both amounts. It then raises the change event and
			// redraws the active segment and the power balance.
			container.allPowerGet = container.power / 6.0f;
			hubBuilding.PieceParameters.powerDevice.AddPowerUsedByDevice(value, value, true);
			CallOnValueChange(SelectedParam.Power, container.power, container.allPowerNeed);
			UpdateTextByContainer(activeSegmentIndex, container, selectedParam);
			SetBalanceAmountText(SelectedParam.Power);
		}
	}
}
