/*
 * Holds a saved snapshot of a dragged object (position in the game's coordinate format, world
 * Euler rotation and a connected building id) and the ES2 serializer that writes and reads those
 * three fields in that fixed order.
 */
using UnityEngine;
using System;

[Serializable]
public class DragableObjectES2
{
    public CordsES2 position;
    public Vector3 euler;
    public int connectedBuildingId;

    public DragableObjectES2()
    {
    }

    /// <summary>
    /// Converts the world position through StandardCords before wrapping it in CordsES2, and stores
    /// the world rotation as Euler angles.
    /// </summary>
    public DragableObjectES2(Transform transform, int connectedBuildingId)
    {
        position = new CordsES2(StandardCords.GetCordsPosition(transform.position));
        euler = transform.rotation.eulerAngles;
        this.connectedBuildingId = connectedBuildingId;
    }
}

public class ES2UserType_DragableObjectES2 : ES2Type
{
	/// <summary>
	/// Write order must match both Read overloads: position, euler, connectedBuildingId.
	/// </summary>
	public override void Write(object obj, ES2Writer writer)
	{
		DragableObjectES2 dragableObjectES = (DragableObjectES2)obj;
		writer.Write<CordsES2>(dragableObjectES.position);
		writer.Write<Vector3>(dragableObjectES.euler);
		writer.Write<int>(dragableObjectES.connectedBuildingId);
	}

	public override object Read(ES2Reader reader)
	{
		// Builds an empty instance and fills it through the overload below.
		DragableObjectES2 dragableObjectES2_V = new DragableObjectES2();
		this.Read(reader, dragableObjectES2_V);
		return dragableObjectES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DragableObjectES2 dragableObjectES = (DragableObjectES2)c;
		dragableObjectES.position = reader.Read<CordsES2>();
		dragableObjectES.euler = reader.Read<Vector3>();
		dragableObjectES.connectedBuildingId = reader.Read<int>();
	}

	/// <summary>
	/// Registers DragableObjectES2 as the type this serializer handles.
	/// </summary>
	public ES2UserType_DragableObjectES2()
		: base(typeof(DragableObjectES2))
	{
	}
}
