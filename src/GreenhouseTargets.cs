/*
 * Positions greenhouse quest markers: IDs 1 and 2 on the greenhouse's power and water plugs, and
 * IDs 3-5 on build spots or fields. The greenhouse must be handed over through SetTargetPosition
 * before markers 1 and 2 can be placed. SetGreenhouseStep advances only from step 0, so repeated
 * calls do not skip ahead.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.QuestSystem;
using UnityEngine;

public class GreenhouseTargets : MultiTarget
{
	protected override void Init()
	{
		base.Init();
	}

	private void RefreshTargets()
	{
		this.GetTransformByID(1).position = this.campaignGreenhouse.GetPowerPlug().position;
		this.GetTransformByID(2).position = this.campaignGreenhouse.GetWaterPlug().position;
	}

	public void SetTargetPosition(GreenhouseInCampaign value)
	{
		this.campaignGreenhouse = value;
		this.RefreshTargets();
	}

	public void SetGreenhouseStep()
	{
		if (this.GetStep() == 0)
		{
			base.NextStep();
		}
	}

	/// <summary>
	/// Only moves markers and never reactivates one that SetTargetsForFields has hidden.
	/// </summary>
	public void SetBuildFields(Transform t1, Transform t2, Transform t3)
	{
		this.GetTransformByID(3).position = t1.position;
		this.GetTransformByID(4).position = t2.position;
		this.GetTransformByID(5).position = t3.position;
	}

	public void SetTargetsForFields(Field field1, Field field2, Field field3)
	{
		// Uses Unity's object truth test, so a destroyed field counts as missing and its marker is
		// hidden rather than moved.
		if (field1)
		{
			this.GetTransformByID(3).position = field1.transform.position;
		}
		else
		{
			this.GetTransformByID(3).gameObject.SetActive(false);
		}
		if (field2)
		{
			this.GetTransformByID(4).position = field2.transform.position;
		}
		else
		{
			this.GetTransformByID(4).gameObject.SetActive(false);
		}
		if (field3)
		{
			this.GetTransformByID(5).position = field3.transform.position;
			return;
		}
		this.GetTransformByID(5).gameObject.SetActive(false);
	}

	private GreenhouseInCampaign campaignGreenhouse;
}
