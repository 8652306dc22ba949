/*
 * Waits for the player to plant at least plantsCount plants of a named species in any greenhouse
 * incubator. Init targets the configured incubator, or the first empty one if that incubator
 * already holds plants. It also selects a hotbar slot, sets every room to the target temperature,
 * and can open the greenhouse doors. Finishing can close them again.
 */
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.Utils.Keys;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

[CreateAssetMenu(fileName = "IncubatorPlantStep", menuName = "NewTutorials/GrowingPlants/IncubatorPlantStep", order = 9)]
public class IncubatorPlantStep : TutorialBaseStep
{
	[SerializeField] string toolName;
	[SerializeField] string plantSpecialName;
	[SerializeField] int plantsCount;
	[SerializeField] int incubatorIndex;
	[SerializeField] bool allDoorsInteractInit;
	[SerializeField] bool allDoorsInteractEnd;
	GreenHouse greenHouse;

	List<Incubator> incubators = new List<Incubator>();

	public override void Init(GameObject tutorialObject, NewTutorialController listener)
	{
		greenHouse = tutorialObject.GetComponent<TutorialPlantsReferenceHelper>().GreenHouse;

		tutorialObject = greenHouse.incubators[incubatorIndex].gameObject;
		// If no incubator is empty, the configured one stays the target.
		if (greenHouse.incubators[incubatorIndex].plantsCount > 0)
		{
			foreach (var incubator in greenHouse.incubators)
			{
				if (incubator.plantsCount == 0)
				{
					tutorialObject = incubator.gameObject;
					break;
				}
			}
		}

		incubators = FindObjectsOfType<Incubator>().ToList();

		string hotbarSlot = ItemHotbarNumber(toolName);
		if (hotbarSlot != "")
		{
			// The hotbar number is one-based while IndexOf is zero-based, so "3" is compared with
			// index 2, and the slot is only reselected when they differ.
			if ((MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarSlots.IndexOf(MonoSingleton<InventoryController>.Instance.hotbar.GetSelectedSlot())) != (int.Parse(hotbarSlot)-1))
				MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(int.Parse(hotbarSlot));
		}
		else
		{
			// Without a hotbar number for the tool, the incubator index is used directly as the
			// slot number.
			MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(incubatorIndex);
		}
		
		base.Init(tutorialObject, listener);
		
		foreach (var room in FindObjectOfType<BuildingHolder>().Rooms)
		{
			room.setTemperature(Values.BuildSystemValue.TARGET_TEMPERATURE);
		}

		if (allDoorsInteractInit)
		{
			foreach (var item in greenHouse.transform.GetComponentsInChildren<DoorOpener>())
			{
				// Only closed drawers are toggled, so interacting never shuts one that is already
				// open.
				if (item.drawerToOpen.Open == false)
				{
					item.OnInteract(FindObjectOfType<PlayerEventHandler>());
				}
			}
		}
	}

	public override void UpdateStep()
	{
		base.UpdateStep();
		if (CheckFinishCondition())
		{
			OnStepFinished();
		}
	}

	public override bool CheckFinishCondition()
	{
		foreach (var incubator in greenHouse.incubators)
		{
			// Any greenhouse incubator counts, not only the target. For example, a plantsCount of
			// 3 is met by 3 or more plants of that species in one incubator.
			if (incubator.mySpecieName == plantSpecialName && incubator.plantsCount >= plantsCount)
			{
				return true;
			}
		}

		return false;
	}

	public override void OnStepFinished()
	{
		// The base completion runs first, and only then are the open doors toggled shut.
		base.OnStepFinished();
		if (allDoorsInteractEnd)
		{
			foreach (var item in greenHouse.transform.GetComponentsInChildren<DoorOpener>())
			{
				if (item.drawerToOpen.Open)
				{
					item.OnInteract(GameController.LocalPlayer);
				}
			}
		}
	}
}
