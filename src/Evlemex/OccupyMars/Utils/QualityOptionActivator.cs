/*
 * Shows either a quality or a performance child set according to the always-render-environment
 * graphics setting. On enable, it applies the current value and subscribes to the setting's change
 * event. On disable, it hides both variants and unsubscribes, so changes apply only while this
 * component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.GameSettings;
using UnityEngine;

namespace Evlemex.OccupyMars.Utils
{
public class QualityOptionActivator : MonoBehaviour
{
	public GameObject qualityVariant;
	public GameObject performanceVariant;

	public void Init(bool value)
	{
		// After each call exactly one variant is active: true selects qualityVariant and false
		// selects performanceVariant.
		if (value)
		{
			qualityVariant.SetActive(true);
			performanceVariant.SetActive(false);
		}
		else
		{
			qualityVariant.SetActive(false);
			performanceVariant.SetActive(true);
		}
	}

	public void OnQualityChange(bool value)
	{
		Init(value);
	}

	private void OnEnable()
	{
		Init(Values.Graphics.ALWAYS_RENDER_ENVIROMENT);
		GameSettings.Graphics.OnAlwaysRenderEnviromentChanged += OnQualityChange;
	}

	/// <summary>
	/// Each direct child is activated one frame later than the one before, so a group of 3 takes 3
	/// frames.
	/// </summary>
	private IEnumerator PostponeLights(Transform lightGroup)
	{
		foreach (Transform trans in lightGroup)
		{	
			yield return null;
			trans.gameObject.SetActive(true);
		}
		
	}

	private void SetLightsState(bool activate)
	{
		// This affects only direct children of qualityVariant, not deeper descendants.
		foreach (Transform light in qualityVariant.transform)
		{
			light.gameObject.SetActive(activate);
		}
	}

	private void OnDisable()
	{
		qualityVariant.SetActive(false);
		performanceVariant.SetActive(false);
		GameSettings.Graphics.OnAlwaysRenderEnviromentChanged -= OnQualityChange;
	}
}
}
