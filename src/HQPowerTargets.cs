/*
 * Places markers for the HQ power quest steps. Solar plugs use ID blocks of five: a solar with
 * order number n gets IDs n+1, n+6, n+11 and n+16. IDs 5, 10, 15 and 20 close each block with a
 * transformer input plug, and IDs 21-26 cover the transformer output, the battery, the HQ plug and
 * the panels. HideSolarsTargets removes, from the current step, the markers sitting on a given
 * plug.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.QuestSystem;
using UnityEngine;

public class HQPowerTargets : MultiTarget
{
	public void SetNextStep()
	{
		base.NextStep();
	}

	public void SetSolarPlug(Vector3 position, int orderNo)
	{
		// Example: orderNo 0 fills IDs 1, 6, 11 and 16, and orderNo 3 fills IDs 4, 9, 14 and 19.
		// Order numbers 0-3 stay below the transformer IDs that close each block.
		this.GetTransformByID(orderNo + 1).position = position;
		this.GetTransformByID(orderNo + 6).position = position;
		this.GetTransformByID(orderNo + 11).position = position;
		this.GetTransformByID(orderNo + 16).position = position;
	}

	public void HideSolarsTargets(Transform solarPlug)
	{
		int step = this.GetStep();
		for (int i = 0; i < this.targets[step].singleTarget.Count; i++)
		{
			// Compares squared distance against 0.0001, which is a match within 0.01 units; this
			// avoids both a square root and exact float equality.
			if (Vector3.SqrMagnitude(this.targets[step].singleTarget[i].transform.position - solarPlug.position) < 0.0001)
			{
				this.RemoveSingleTarget(this.targets[step].targetIndex[i]);
			}
		}
	}

	public void SetTransformatorTargets(PowerContainer container)
	{
		PowerHubManager inHub = container.inHub;
		PowerHubManager outHub = container.outHub;
		this.GetTransformByID(5).position = inHub.plugs[0].transform.position;
		this.GetTransformByID(10).position = inHub.plugs[1].transform.position;
		this.GetTransformByID(15).position = inHub.plugs[2].transform.position;
		this.GetTransformByID(20).position = inHub.plugs[3].transform.position;
		this.GetTransformByID(21).position = outHub.plugs[3].transform.position;
		this.GetTransformByID(25).position = container.panelObj.GetComponentInChildren<Canvas>(true).transform.position;
	}

	public void SetBatteryTargets(PowerContainer container)
	{
		PowerHubManager inHub = container.inHub;
		PowerHubManager outHub = container.outHub;
		this.GetTransformByID(22).position = inHub.plugs[0].transform.position;
		this.GetTransformByID(23).position = outHub.plugs[0].transform.position;
		this.GetTransformByID(26).position = container.panelObj.GetComponentInChildren<Canvas>(true).transform.position;
	}

	public void SetHQPowerPlug(Vector3 position)
	{
		this.GetTransformByID(24).position = position;
	}

	public void ClearPowerTargets()
	{
		this.RemoveTargets();
	}
}
