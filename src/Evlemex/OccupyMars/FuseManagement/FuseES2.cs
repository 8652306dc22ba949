/*
 * Describes the state of a set of fuses and how Easy Save 2 writes it. FuseSaveES2 holds an array
 * of FuseData, and its serializer writes that array as one unit. Each element is left to the
 * FuseData serializer, which stores three flags and an int power direction.
 */
using System;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.FuseManagement;
using UnityEngine;

namespace Evlemex.OccupyMars.FuseManagement
{
	[Serializable]
	public struct FuseData
	{
		public bool isEnable;

		public bool isOn;

		public bool isDamaged;

		public int powerDirection;
	}

	/// <summary>
	/// Class specifying what data will be stored in the ES2 file.
	/// </summary>
	[Serializable]
	public class FuseSaveES2
	{
		/// <summary>
		/// Field containing fuse data for saving.
		/// </summary>
		public FuseData[] fuses = new FuseData[6];
	}
}

public class ES2UserType_FuseData : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		FuseData fuseData = (FuseData)obj;
		writer.Write<bool>(fuseData.isEnable);
		writer.Write<bool>(fuseData.isOn);
		writer.Write<bool>(fuseData.isDamaged);
		writer.Write<int>(fuseData.powerDirection);
	}

	public override object Read(ES2Reader reader)
	{
		// The struct is built in one expression, and C# evaluates object initializer members left
		// to right, so the four reads follow Write's order.
		return new FuseData
		{
			isEnable = reader.Read<bool>(),
			isOn = reader.Read<bool>(),
			isDamaged = reader.Read<bool>(),
			powerDirection = reader.Read<int>()
		};
	}

	public ES2UserType_FuseData()
		: base(typeof(FuseData))
	{
	}
}

public class ES2UserType_FuseSaveES2 : ES2Type
{
	public override void Write(object obj, ES2Writer writer)
	{
		writer.Write<FuseData>(((FuseSaveES2)obj).fuses);
	}

	public override object Read(ES2Reader reader)
	{
		FuseSaveES2 fuseSaveES2_V = new FuseSaveES2();
		this.Read(reader, fuseSaveES2_V);
		return fuseSaveES2_V;
	}

	public override void Read(ES2Reader reader, object c)
	{
		((FuseSaveES2)c).fuses = reader.ReadArray<FuseData>();
	}

	public ES2UserType_FuseSaveES2()
		: base(typeof(FuseSaveES2))
	{
	}
}
