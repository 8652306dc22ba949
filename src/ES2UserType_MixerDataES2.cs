/*
 * Saves MixerDataES2 as a single float, volume. The parameterless Read builds a new instance and
 * fills it through the two-argument Read.
 */
using UnityEngine;

public class ES2UserType_MixerDataES2 : ES2Type
{
	public override void Write(System.Object obj, ES2Writer writer)
	{
		MixerDataES2 instance = (MixerDataES2)obj;
		writer.Write(instance.volume);
	}
	
	public override System.Object Read(ES2Reader reader)
	{
		MixerDataES2 instance = new MixerDataES2();
		Read(reader, instance);
		return instance;
	}
	public override void Read(ES2Reader reader, System.Object c)
	{
		MixerDataES2 instance = (MixerDataES2)c;
		instance.volume = reader.Read<float>();
	}
	public ES2UserType_MixerDataES2() : base(typeof(MixerDataES2)){}
}
