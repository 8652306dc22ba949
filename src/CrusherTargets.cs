/*
 * Tracks a power-wiring quest stage. SetTargets places markers on the plugs of a power switch, a
 * medium solar panel or the shredder. RemoveSingleTarget records which marker IDs were reached,
 * and the stage advances once both the crusher pair and the solar pair are recorded. A second path
 * advances when the shredder reports a substance supply, through the event that InitEvents
 * subscribes, so that path needs InitEvents to be called first.
 */
using System;
using System.Collections.Generic;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UltimateSurivival;
using UnityEngine;
using UnityEngine.Events;

public class CrusherTargets : MultiTarget
{
	public override void RemoveSingleTarget(int id)
	{
		// Does not call the base removal; IDs are only collected here. Duplicates are harmless
		// because checkConnection only tests whether an ID exists.
		this.IDHolder.Add(id);
		this.checkConnection();
	}

	public void InitEvents()
	{
		GameEvents instance = MonoSingleton<GameEvents>.Instance;
		instance.OnBuildingSubstanceSupply = (UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>)Delegate.Combine(instance.OnBuildingSubstanceSupply, new UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>(this.OnBuildSupply));
	}

	private void OnDestroy()
	{
		GameEvents instance = MonoSingleton<GameEvents>.Instance;
		instance.OnBuildingSubstanceSupply = (UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>)Delegate.Remove(instance.OnBuildingSubstanceSupply, new UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>(this.OnBuildSupply));
	}

	public void SetTargets(UltimateSurvival.Building.BuildingPiece piece)
	{
		// Matching is by substring of the piece name, so a piece whose name contains none of the
		// three strings sets no markers.
		if (piece.Name.Contains("Power Switch"))
		{
			PowerContainer component = piece.transform.GetComponent<PowerContainer>();
			PowerHubManager plugs = component.inHub;
			PowerHubManager outHub = component.outHub;
			// The switch's four input plugs map to IDs 2-5 and its four output plugs to IDs 6-9.
			// Each hub needs at least four plugs or the indexing throws.
			this.GetTransformByID(2).position = plugs.plugs[0].transform.position;
			this.GetTransformByID(3).position = plugs.plugs[1].transform.position;
			this.GetTransformByID(4).position = plugs.plugs[2].transform.position;
			this.GetTransformByID(5).position = plugs.plugs[3].transform.position;
			this.GetTransformByID(6).position = outHub.plugs[0].transform.position;
			this.GetTransformByID(7).position = outHub.plugs[1].transform.position;
			this.GetTransformByID(8).position = outHub.plugs[2].transform.position;
			this.GetTransformByID(9).position = outHub.plugs[3].transform.position;
			// Passing true includes inactive children, so the panel canvas is found even while the
			// panel is hidden.
			this.GetTransformByID(11).position = component.panelObj.GetComponentInChildren<Canvas>(true).transform.position;
			return;
		}
		if (piece.Name.Contains("SolarPanelMedium"))
		{
			this.GetTransformByID(10).position = piece.GetComponent<SinglePowerDevice>().outHub.plugs[0].transform.position;
			return;
		}
		if (piece.Name.Contains("BigShredder"))
		{
			this.GetTransformByID(1).position = piece.GetComponent<SinglePowerDevice>().inHub.plugs[0].transform.position;
		}
	}

	private void OnBuildSupply(UltimateSurvival.Building.BuildingPiece supplyBuild, SubstanceType supplySubstance)
	{
		UltimateSurvival.Building.BuildingPiece buildingPiece = supplyBuild;
		Debug.Log("supply " + (((object)buildingPiece != null) ? buildingPiece.ToString() : null));
		if (supplyBuild.Name.Contains("BigShredder"))
		{
			GameEvents instance = MonoSingleton<GameEvents>.Instance;
			// Unsubscribes itself first so that later supply events from any shredder do not
			// advance the quest again.
			instance.OnBuildingSubstanceSupply = (UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>)Delegate.Remove(instance.OnBuildingSubstanceSupply, new UnityAction<UltimateSurvival.Building.BuildingPiece, SubstanceType>(this.OnBuildSupply));
			this.NextStep();
		}
	}

	private void checkConnection()
	{
		// Once both links are done, further removals change nothing.
		if (this.connectionWithCrusher && this.connectionWithSolars)
		{
			return;
		}
		// Example: IDs 1 and 2, received in any order, set the crusher flag, and IDs 3 and 4 set
		// the solar flag. The step advances on the call where the second flag becomes true.
		if (this.IDHolder.Exists((int s) => s == 1) && this.IDHolder.Exists((int s) => s == 2))
		{
			this.connectionWithCrusher = true;
		}
		if (this.IDHolder.Exists((int s) => s == 3) && this.IDHolder.Exists((int s) => s == 4))
		{
			this.connectionWithSolars = true;
		}
		if (this.connectionWithCrusher && this.connectionWithSolars)
		{
			this.NextStep();
		}
	}

	/// <summary>
	/// IDs passed to RemoveSingleTarget, kept in arrival order and possibly repeated.
	/// </summary>
	private List<int> IDHolder = new List<int>();

	private bool connectionWithSolars;

	private bool connectionWithCrusher;
}
