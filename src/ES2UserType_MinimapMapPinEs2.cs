/*
 * Saves a minimap MapPinEs2 as seven positional values: id, name, a CordsES2 position and four
 * ints. Write and the two-argument Read use the same order, and the parameterless Read allocates a
 * new pin and delegates to it.
 */
using UnityEngine;

public class ES2UserType_MinimapMapPinEs2 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		Evlemex.OccupyMars.Minimap.MapPinEs2 instance = (Evlemex.OccupyMars.Minimap.MapPinEs2)obj;
		writer.Write(instance.id);
		writer.Write(instance.name);
		writer.Write(instance.position);
		writer.Write(instance.iconId);
		writer.Write(instance.trackColor);
		writer.Write(instance.specialConditionTracking);
		writer.Write(instance.positionInList);
	}
	
	public override System.Object Read(ES2Reader reader)
	{
		Evlemex.OccupyMars.Minimap.MapPinEs2 instance = new Evlemex.OccupyMars.Minimap.MapPinEs2();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		Evlemex.OccupyMars.Minimap.MapPinEs2 instance = (Evlemex.OccupyMars.Minimap.MapPinEs2)c;
		instance.id = reader.Read<int>();
		instance.name = reader.Read<string>();
		// position is a nested CordsES2 read through reader.Read<T>, so its own serialized layout
		// sits inside this record between name and iconId.
		instance.position = reader.Read<CordsES2>();
		instance.iconId = reader.Read<int>();
		instance.trackColor = reader.Read<int>();
		// trackColor, specialConditionTracking and positionInList are all ints, so only their
		// order keeps each value in its own field.
		instance.specialConditionTracking = reader.Read<int>();
		instance.positionInList = reader.Read<int>();
	}

	public ES2UserType_MinimapMapPinEs2() : base(typeof(Evlemex.OccupyMars.Minimap.MapPinEs2)){}
}
