/*
 * Advances a find-the-tools quest stage. SetNext lets outside code step forward. When the campaign
 * initialises and "4 FindTools" may end, the stage steps once for each tool mission already ended,
 * which restores progress.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UnityEngine;

public class FindToolsTargets : MultiTarget
{
	public void SetNext()
	{
		base.NextStep();
	}

	private void Start()
	{
		MonoSingleton<QuestController>.Instance.OnCampaignInit += new QuestController.QuestEvent(this.Prepare);
	}

	private void Prepare()
	{
		if (MonoSingleton<QuestController>.Instance.CheckCanSetEnd("4 FindTools"))
		{
			for (int i = 0; i < this.tools.Count; i++)
			{
				if (this.tools[i].MissionIsEnded)
				{
					// Steps once per finished tool, so three finished missions advance three
					// steps.
					base.NextStep();
				}
			}
		}
	}

	private void OnDestroy()
	{
		if (MonoSingleton<QuestController>.Instance)
		{
			MonoSingleton<QuestController>.Instance.OnCampaignInit -= new QuestController.QuestEvent(this.Prepare);
		}
	}

	public override void Deinit()
	{
		base.Deinit();
		this.RemoveTargets();
	}

	[SerializeField]
	private List<Mission> tools = new List<Mission>();
}
