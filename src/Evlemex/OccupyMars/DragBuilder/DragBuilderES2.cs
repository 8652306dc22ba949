/*
 * Holds the drag builder's save records and their Easy Save 2 serializers. DragBuilderStaticES2
 * keeps arrays of socket and element ids. DragBuilderES2 is an item pickup record with per-socket
 * flags, and DragBuilderES2_V20 carries the same flags on the newer pickup base. A V20 record is
 * built either from a live DragBuilder or by converting a loaded DragBuilderES2. Each serializer's
 * Read fills fields in the exact order its Write emits them.
 */
using System;
using Evlemex.OccupyMars.DragBuilder;
using UnityEngine;
using UltimateSurvival;

public class ES2UserType_DragBuilderStaticES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		DragBuilderStaticES2 dragBuilderStaticES = (DragBuilderStaticES2)obj;
		writer.Write<int>(dragBuilderStaticES.socketsId);
		writer.Write<int>(dragBuilderStaticES.elementsId);
	}

	public override object Read(ES2Reader reader)
	{
		DragBuilderStaticES2 dragBuilderStaticES2_V = new DragBuilderStaticES2();
		this.Read(reader, dragBuilderStaticES2_V);
		return dragBuilderStaticES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DragBuilderStaticES2 dragBuilderStaticES = (DragBuilderStaticES2)c;
		// Both id arrays are read back with whatever length was written, replacing any arrays the
		// instance already held.
		dragBuilderStaticES.socketsId = reader.ReadArray<int>();
		dragBuilderStaticES.elementsId = reader.ReadArray<int>();
	}

	public ES2UserType_DragBuilderStaticES2()
		: base(typeof(DragBuilderStaticES2))
	{
	}
}

namespace Evlemex.OccupyMars.DragBuilder
{
	[Serializable]
	public class DragBuilderES2 : ItemPickupES2
	{
		//Logic
		public bool[] addedParts;

		public bool[] socketNotSnap;
	}

	public class DragBuilderES2_V20 : ItemPickupES2_V28
	{
		//Logic
		public bool[] addedParts;
		public bool[] socketNotSnap;

		public DragBuilderES2_V20() : base()
		{

		}

		public DragBuilderES2_V20(DragBuilder DB) : base(DB)
		{
			// Both arrays are sized by the socket count, so index i in each array describes socket
			// i.
			addedParts = new bool[DB.GetSockets().Length];
			socketNotSnap = new bool[DB.GetSockets().Length];


			for (int i = 0; i < DB.GetSockets().Length; i++)
			{
				addedParts[i] = DB.GetSockets()[i].AddedPart;
				// notSnap is taken from the socket's Socket object, while AddedPart comes from the
				// socket entry itself.
				socketNotSnap[i] = DB.GetSockets()[i].Socket.notSnap;
			}
		}

		/// <summary>
		/// Converts an older DragBuilderES2 into this form. The flag arrays are shared by
		/// reference, not copied, and questItem is set to false.
		/// </summary>
		public DragBuilderES2_V20(DragBuilderES2 oldData)
		{
			addedParts = oldData.addedParts;
			socketNotSnap = oldData.socketNotSnap;
			questItem = false;
			itemID = oldData.itemID;
			stackValue = oldData.stackValue;
			position = oldData.position;
			euler = oldData.euler;
			connectedBuildingId = oldData.connectedBuildingId;
		}
	}
}

public class ES2UserType_DragBuilderES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		DragBuilderES2 dragBuilderES = (DragBuilderES2)obj;
		// The per-socket flag arrays come first, then the pickup fields; connectedBuildingId is
		// not part of this layout.
		writer.Write<bool>(dragBuilderES.addedParts);
		writer.Write<bool>(dragBuilderES.socketNotSnap);
		writer.Write<int>(dragBuilderES.itemID);
		writer.Write<int>(dragBuilderES.stackValue);
		writer.Write<CordsES2>(dragBuilderES.position);
		writer.Write<Vector3>(dragBuilderES.euler);
	}

	public override object Read(ES2Reader reader)
	{
		DragBuilderES2 dragBuilderES2_V = new DragBuilderES2();
		this.Read(reader, dragBuilderES2_V);
		return dragBuilderES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		DragBuilderES2 dragBuilderES = (DragBuilderES2)c;
		dragBuilderES.addedParts = reader.ReadArray<bool>();
		dragBuilderES.socketNotSnap = reader.ReadArray<bool>();
		dragBuilderES.itemID = reader.Read<int>();
		dragBuilderES.stackValue = reader.Read<int>();
		dragBuilderES.position = reader.Read<CordsES2>();
		dragBuilderES.euler = reader.Read<Vector3>();
	}

	public ES2UserType_DragBuilderES2()
		: base(typeof(DragBuilderES2))
	{
	}
}
