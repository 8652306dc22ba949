/*
 * Save snapshot holding only a fridge's count of ticks without electricity, with an ES2 type that
 * writes and reads that single int.
 */
using System;
using UnityEngine;

[Serializable]
public class FridgeES2
{
    public int howManyUpdatesWithoutElectricity;

    public FridgeES2()
    {

    }

    public FridgeES2(Fridge fridge)
    {
        this.howManyUpdatesWithoutElectricity = fridge.HowManyUpdatesWithoutElectricity;
    }
}

public class ES2UserType_FridgeES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		FridgeES2 fridgeES = (FridgeES2)obj;
		writer.Write<int>(fridgeES.howManyUpdatesWithoutElectricity);
	}

	public override object Read(ES2Reader reader)
	{
		// The empty constructor exists so Read can create an instance and fill it through the
		// two-argument overload.
		FridgeES2 fridgeES2_V = new FridgeES2();
		this.Read(reader, fridgeES2_V);
		return fridgeES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		((FridgeES2)c).howManyUpdatesWithoutElectricity = reader.Read<int>();
	}

	public ES2UserType_FridgeES2()
		: base(typeof(FridgeES2))
	{
	}
}
