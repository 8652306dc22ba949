/*
 * Save snapshot of a food processing unit's three output slots, stored as parallel arrays indexed
 * 0 for left, 1 for center and 2 for right, plus the ES2 type that writes and reads those arrays.
 * The constructor taking a unit copies each active slot's item name, hunger range and stack count;
 * the parameterless one leaves the arrays null for the serializer to fill.
 */
using static UltimateSurvival.ItemProperty;
using System;
using UnityEngine;

[Serializable]
public class FoodProcessingUnitES2
{
    //zasobnik A,B,C,
    public bool[] activedMagazines;
    //create names
    public string[] itemNames;
    //create hungerMin
    public float[] hungerMin;
    //create hungerMax
    public float[] hungerMax;
    //stack
    public int[] stack;

    public FoodProcessingUnitES2()
    {

    }

    /// <summary>
    /// Arrays are sized for exactly three slots, matching the left, center and right checks below.
    /// </summary>
    public FoodProcessingUnitES2(FoodProcessingUnit foodProcessing)
    {
        this.activedMagazines = new bool[3];
        this.itemNames = new string[3];
        this.hungerMin = new float[3];
        this.hungerMax = new float[3];
        this.stack = new int[3];

        // Left
        if (foodProcessing.leftCreatedItem.gameObject.activeSelf)
        {
            this.activedMagazines[0] = true;
            this.itemNames[0] = foodProcessing.leftCreatedItem.ItemToAdd.Name;
            // Only the minimum and maximum of the item's Hunger Change property are kept, not the
            // item itself.
            RandomFloat rfloat = foodProcessing.leftCreatedItem.ItemToAdd.GetPropertyValue("Hunger Change").RandomFloat;
            this.hungerMin[0] = rfloat.getMin();
            this.hungerMax[0] = rfloat.getMax();
            this.stack[0] = foodProcessing.leftCreatedItem.ItemToAdd.CurrentInStack;
        }
        else
        {
            // An inactive slot gets an empty name and false, while its hunger and stack entries
            // keep the array default of 0.
            this.itemNames[0] = "";
            this.activedMagazines[0] = false;
        }

        // Center
        if (foodProcessing.centerCreatedItem.gameObject.activeSelf)
        {
            this.activedMagazines[1] = true;
            this.itemNames[1] = foodProcessing.centerCreatedItem.ItemToAdd.Name;
            RandomFloat rfloat = foodProcessing.centerCreatedItem.ItemToAdd.GetPropertyValue("Hunger Change").RandomFloat;
            this.hungerMin[1] = rfloat.getMin();
            this.hungerMax[1] = rfloat.getMax();
            this.stack[1] = foodProcessing.centerCreatedItem.ItemToAdd.CurrentInStack;
        }
        else
        {
            this.itemNames[1] = "";
            this.activedMagazines[1] = false;
        }

        // Right
        if (foodProcessing.rightCreatedItem.gameObject.activeSelf)
        {
            this.activedMagazines[2] = true;
            this.itemNames[2] = foodProcessing.rightCreatedItem.ItemToAdd.Name;
            RandomFloat rfloat = foodProcessing.rightCreatedItem.ItemToAdd.GetPropertyValue("Hunger Change").RandomFloat;
            this.hungerMin[2] = rfloat.getMin();
            this.hungerMax[2] = rfloat.getMax();
            this.stack[2] = foodProcessing.rightCreatedItem.ItemToAdd.CurrentInStack;
        }
        else
        {
            this.itemNames[2] = "";
            this.activedMagazines[2] = false;
        }
    }
}

/// <summary>
/// Write and Read must handle the five arrays in the same order; changing one side without the
/// other misreads saved data.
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
		// Uses the empty constructor and fills it through the two-argument Read, so both read
		// paths share one field order.
		FoodProcessingUnitES2 foodProcessingUnitES2_V = new FoodProcessingUnitES2();
		this.Read(reader, foodProcessingUnitES2_V);
		return foodProcessingUnitES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		FoodProcessingUnitES2 foodProcessingUnitES = (FoodProcessingUnitES2)c;
		foodProcessingUnitES.activedMagazines = reader.ReadArray<bool>();
		foodProcessingUnitES.itemNames = reader.ReadArray<string>();
		foodProcessingUnitES.hungerMin = reader.ReadArray<float>();
		foodProcessingUnitES.hungerMax = reader.ReadArray<float>();
		foodProcessingUnitES.stack = reader.ReadArray<int>();
	}

	/// <summary>
	/// Registers FoodProcessingUnitES2 as the type this serializer handles.
	/// </summary>
	public ES2UserType_FoodProcessingUnitES2()
		: base(typeof(FoodProcessingUnitES2))
	{
	}
}
