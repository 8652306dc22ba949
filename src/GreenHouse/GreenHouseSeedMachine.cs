/*
 * Saves a greenhouse seed machine record for Easy Save 2 as six arrays: magazine flags, item
 * names, speed bonuses, seed bonuses, volumes and stack counts. Read replaces each array with the
 * loaded one in the same order, so every array keeps the length it was saved with.
 */
using System;
using Evlemex.OccupyMars.Greenhouses;
using Evlemex.OccupyMars;
using UnityEngine;

public class ES2UserType_GreenHouseSeedMachineES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		SeedMachineES2 seedMachineES = (SeedMachineES2)obj;
		writer.Write<bool>(seedMachineES.activedMagazines);
		writer.Write<string>(seedMachineES.itemNames);
		writer.Write<float>(seedMachineES.speedBonus);
		writer.Write<float>(seedMachineES.seedsBonus);
		writer.Write<float>(seedMachineES.volume);
		writer.Write<int>(seedMachineES.stack);
	}

	public override object Read(ES2Reader reader)
	{
		SeedMachineES2 seedMachineES2_V = new SeedMachineES2();
		this.Read(reader, seedMachineES2_V);
		return seedMachineES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		SeedMachineES2 seedMachineES = (SeedMachineES2)c;
		seedMachineES.activedMagazines = reader.ReadArray<bool>();
		seedMachineES.itemNames = reader.ReadArray<string>();
		// The three float arrays look alike in the stream, and only their position tells speed,
		// seeds and volume apart.
		seedMachineES.speedBonus = reader.ReadArray<float>();
		seedMachineES.seedsBonus = reader.ReadArray<float>();
		seedMachineES.volume = reader.ReadArray<float>();
		seedMachineES.stack = reader.ReadArray<int>();
	}

	public ES2UserType_GreenHouseSeedMachineES2()
		: base(typeof(SeedMachineES2))
	{
	}
}
