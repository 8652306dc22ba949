/*
 * Stores LoadTutorialsES2 as two lists read back in write order: tutorial as ints, then value as
 * bools. Each list is restored with its own written length.
 */
using UnityEngine;

public class ES2UserType_LoadTutorialsES2 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		LoadTutorialsES2 instance = (LoadTutorialsES2)obj;
		writer.Write(instance.tutorial);
		writer.Write(instance.value);
	}
	
	public override System.Object Read(ES2Reader reader)
	{
		LoadTutorialsES2 instance = new LoadTutorialsES2();
		Read(reader, instance);
		return instance;
	}

	public override void Read(ES2Reader reader, System.Object c)
	{
		LoadTutorialsES2 instance = (LoadTutorialsES2)c;
		instance.tutorial = reader.ReadList<int>();
		instance.value = reader.ReadList<bool>();
	}

	public ES2UserType_LoadTutorialsES2() : base(typeof(LoadTutorialsES2)){}
}
