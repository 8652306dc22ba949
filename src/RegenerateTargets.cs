/*
 * Removes the regenerate quest markers as the player clears the inventory, bottle, helmet and bed,
 * IDs 1 to 4. The bottle marker goes only once both "1 Regenerate Oxygen" and "3 Fill in fluids"
 * have ended.
 */
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;

public class RegenerateTargets : MultiTarget
{
	public void ClearInventory()
	{
		this.RemoveSingleTarget(1);
	}

	public void CheckClearBottle()
	{
		if (MonoSingleton<QuestController>.Instance.CheckIsEnd("1 Regenerate Oxygen") && MonoSingleton<QuestController>.Instance.CheckIsEnd("3 Fill in fluids"))
		{
			this.RemoveSingleTarget(2);
		}
	}

	public void ClearHelmet()
	{
		this.RemoveSingleTarget(3);
	}

	public void ClearBed()
	{
		this.RemoveSingleTarget(4);
	}
}
