/*
 * Defines a record holding a grid cell and a world position, plus its Easy Save 2 serializer. The
 * serializer writes X, Y and the Vector3 in that order and reads them back the same way into a
 * fresh or supplied instance.
 */
using System;
using UnityEngine;

[Serializable]
public class CordsES2
{
	public int X;

	public int Y;

	public Vector3 position;

	public CordsES2()
	{
	}

	/// <summary>
	/// Copies the grid x and y and the world position from a live cords value so they can be saved.
	/// </summary>
	public CordsES2(StandardCords.Cords cords)
	{
		X = cords.x;
		Y = cords.y;
		position = cords.position;
	}
}

public class ES2UserType_CordsES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		CordsES2 cordsES = (CordsES2)obj;
		writer.Write<int>(cordsES.X);
		writer.Write<int>(cordsES.Y);
		writer.Write<Vector3>(cordsES.position);
	}

	public override object Read(ES2Reader reader)
	{
		CordsES2 cordsES2_V = new CordsES2();
		this.Read(reader, cordsES2_V);
		return cordsES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		CordsES2 cordsES = (CordsES2)c;
		cordsES.X = reader.Read<int>();
		cordsES.Y = reader.Read<int>();
		cordsES.position = reader.Read<Vector3>();
	}

	public ES2UserType_CordsES2()
		: base(typeof(CordsES2))
	{
	}
}
