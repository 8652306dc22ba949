/*
 * A shredder that gets its inventory from its panel and its power check from a serialized power
 * device. Start runs the base setup and then initializes the panel. On death it runs the base
 * handling, has the panel drop the stored items, snaps the rover and calls the piece vitals' death
 * method.
 */
using Checkpoint_;
using Mirror;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.Checkpoints;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Pyramid.States;
using ObveNor.GUISystemAddition;
using static Trailer;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

public class SmallShredder : ShredderBase
{
	[SerializeField]
	protected SinglePowerDevice powerDevice;

	[SerializeField]
	protected SmallShredderPanel smallShredderPanel;

	protected override void Start()
	{
		base.Start();
		smallShredderPanel.Init();
	}

	protected override ItemContainer GetShredderInventory()
	{
		return smallShredderPanel.CrusherInventory;
	}

	public override bool HasEnoughPower()
	{
		return powerDevice.isEnoughValue();
	}

	public override SinglePowerDevice GetPowerDevice()
	{
		return powerDevice;
	}

	public override void BasicDeathMethod()
	{
		base.BasicDeathMethod();
		smallShredderPanel.BasicDeathMethod();
		SnapRoverAfterDestroy();
		GetComponent<PieceVitals>().basicDeathMethod();
	}
}
