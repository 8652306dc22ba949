/*
 * Keeps three stored amounts for a three-compartment tank trailer: slot 0 is water, 1 is oxygen
 * and 2 is methane. The amounts come either from three devices, matched by each device's substance
 * type, or from one row of a two-dimensional float array. setToDeploying writes them back to
 * devices through the same mapping, and every constructor passes Tank3in1 to the base.
 */
using Evlemex.OccupyMars.Checkpoints;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using static Trailer;
using UnityEngine;

public class ShredderSemiTank3In1 : ShredderSemiTrailer
{
	public float[] value = new float[3];

	public ShredderSemiTank3In1()
		: base(SemiTruckType.Tank3in1)
	{
	}

	public ShredderSemiTank3In1(SingleWaterDevice[] waterDevices)
		: base(SemiTruckType.Tank3in1)
	{
		// Expects at least three devices. A device with any other substance type leaves its slot
		// unchanged, and if two devices share a type the later one wins.
		for (int i = 0; i < 3; i++)
		{
			if (waterDevices[i].substanceType == SubstanceType.Water)
			{
				value[0] = waterDevices[i].getActualStore();
				continue;
			}
			if (waterDevices[i].substanceType == SubstanceType.Oxygen)
			{
				value[1] = waterDevices[i].getActualStore();
				continue;
			}
			if (waterDevices[i].substanceType == SubstanceType.Methane)
			{
				value[2] = waterDevices[i].getActualStore();
			}
		}
	}

	public void setToDeploying(SingleWaterDevice[] waterDevices)
	{
		for (int i = 0; i < 3; i++)
		{
			if (waterDevices[i].substanceType == SubstanceType.Water)
			{
				waterDevices[i].setActualStore(value[0]);
				continue;
			}
			if (waterDevices[i].substanceType == SubstanceType.Oxygen)
			{
				waterDevices[i].setActualStore(value[1]);
				continue;
			}
			if (waterDevices[i].substanceType == SubstanceType.Methane)
			{
				waterDevices[i].setActualStore(value[2]);
			}
		}
	}

	/// <summary>
	/// Copies columns 0 to 2 of the given row, so index must be a valid row and the array needs at
	/// least three columns.
	/// </summary>
	public ShredderSemiTank3In1(float[,] fromES2, int index)
		: base(SemiTruckType.Tank3in1)
	{
		value[0] = fromES2[index, 0];
		value[1] = fromES2[index, 1];
		value[2] = fromES2[index, 2];
	}
}
