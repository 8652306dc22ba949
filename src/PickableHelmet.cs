/*
 * Shows the one helmet model that matches the current suit profile, and keeps it matching through
 * the suit system's helmet-change event until the object is destroyed.
 */
using Evlemex.OccupyMars.Core;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class PickableHelmet : ItemPickup
{
	[SerializeField]
	private List<RockPickup.ModelData> modelsData;
	private int currentProfile;

	public override void Awake()
	{
		MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged += ChangeSuit;
		base.Awake();
		ChangeSuit(MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile);
	}

	public void ChangeSuit(SuitProfile profile)
	{
		DisableAllModels();
		// The profile's integer value indexes modelsData, so the list order must follow the
		// SuitProfile values.
		modelsData[(int)profile].Model.SetActive(true);
	}

	private void DisableAllModels()
	{
		foreach (var modelData in modelsData)
		{
			modelData.Model.SetActive(false);
		}
	}

	protected override void OnDestroy()
	{
		MonoSingleton<ChangeSuitSystem>.Instance.OnHelmetChanged -= ChangeSuit;
		base.OnDestroy();
	}
}
