/*
 * Keeps one stored-food total. At Start it registers itself with GameControllerSecond, loads any
 * saved total, and subscribes to DataManager's save event, which writes the total back under the
 * same ES2 key. Every add or remove raises OnSorageChange.
 */
using System;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class FoodManager : MonoBehaviour
{
	public delegate void EventHandler();

	public EventHandler OnSorageChange;

	private float storagedFood;

	private void Start()
	{
		GameControllerSecond.Instance.foodManager = this;
		DataManager.OnSaveData += Save;
		if (ES2.Exists("GameData?tag=StoragedFood"))
		{
			storagedFood = ES2.Load<float>("GameData?tag=StoragedFood");
		}
	}

	private void Save()
	{
		try
		{
			ES2.Save(storagedFood, "GameData?tag=StoragedFood");
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps save events from calling a destroyed instance.
		DataManager.OnSaveData -= Save;
	}

	public void AddFoodToStorege(float value)
	{
		storagedFood += value;
		CallChangeStorage();
	}

	public void RemoveFoodToStorege(float value)
	{
		// Removal clamps at zero: a total of 3 minus 5 gives 0, not -2.
		storagedFood -= value;
		if (storagedFood < 0f)
		{
			storagedFood = 0f;
		}
		CallChangeStorage();
	}

	public float GetStorageFoods()
	{
		return storagedFood;
	}

	private void CallChangeStorage()
	{
		if (OnSorageChange != null)
		{
			OnSorageChange();
		}
	}
}
