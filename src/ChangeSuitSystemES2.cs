/*
 * Stores a ChangeSuitSystemES2 as a single integer suit profile. The one-argument Read creates an
 * empty record and hands it to the two-argument overload, which overwrites suitProfile from the
 * next int in the stream.
 */
using System;

public class ES2UserType_ChangeSuitSystemES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		ChangeSuitSystemES2 changeSuitSystemES = (ChangeSuitSystemES2)obj;
		writer.Write<int>(changeSuitSystemES.suitProfile);
	}

	public override object Read(ES2Reader reader)
	{
		ChangeSuitSystemES2 changeSuitSystemES2_V = new ChangeSuitSystemES2();
		this.Read(reader, changeSuitSystemES2_V);
		return changeSuitSystemES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		((ChangeSuitSystemES2)c).suitProfile = reader.Read<int>();
	}

	public ES2UserType_ChangeSuitSystemES2()
		: base(typeof(ChangeSuitSystemES2))
	{
	}
}
