/*
 * Stores a GameMode enum as its integer value and restores it by casting the raw 32-bit integer
 * that is read back.
 */
using System;

public class ES2UserType_GameMode : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		GameMode gameMode = (GameMode)obj;
		writer.Write<int>((int)gameMode);
	}

	public override object Read(ES2Reader reader)
	{
		return (GameMode)reader.reader.ReadInt32();
	}

	public ES2UserType_GameMode()
		: base(typeof(GameMode))
	{
	}
}
