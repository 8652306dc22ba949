using System;
using UnityEngine;

[Serializable]
public class FoodProcessingUnitES2
{
	public bool[] activedMagazines;

	public string[] itemNames;

	public float[] hungerMin;

	public float[] hungerMax;

	public int[] stack;
}

/// <summary>
/// Five arrays are written one after another. Each keeps its own saved length on reload, and
/// nothing checks that their lengths match.
/// </summary>
public class ES2UserType_FoodProcessingUnitES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		FoodProcessingUnitES2 foodProcessingUnitES = (FoodProcessingUnitES2)obj;
		writer.Write<bool>(foodProcessingUnitES.activedMagazines);
		writer.Write<string>(foodProcessingUnitES.itemNames);
		writer.Write<float>(foodProcessingUnitES.hungerMin);
		writer.Write<float>(foodProcessingUnitES.hungerMax);
		writer.Write<int>(foodProcessingUnitES.stack);
	}

	public override object Read(ES2Reader reader)
	{
		FoodProcessingUnitES2 foodProcessingUnitES2_V = new FoodProcessingUnitES2();
		this.Read(reader, foodProcessingUnitES2_V);
		return foodProcessingUnitES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		FoodProcessingUnitES2 foodProcessingUnitES = (FoodProcessingUnitES2)c;
		// Read order must match Write exactly: bool, string, float, float, then int arrays.
		foodProcessingUnitES.activedMagazines = reader.ReadArray<bool>();
		foodProcessingUnitES.itemNames = reader.ReadArray<string>();
		foodProcessingUnitES.hungerMin = reader.ReadArray<float>();
		foodProcessingUnitES.hungerMax = reader.ReadArray<float>();
		foodProcessingUnitES.stack = reader.ReadArray<int>();
	}

	public ES2UserType_FoodProcessingUnitES2()
		: base(typeof(FoodProcessingUnitES2))
	{
	}
}
